using System.Linq.Expressions;

namespace LorvoVel.Shared.Utilities;

/// <summary>
/// Names members from lambda expressions, e.g. x => x.Dto.Name gives "Dto.Name" (the dotted path grids bind to).
/// </summary>
public static class ClassMembers
{
    public static string? GetMemberName<T>(Expression<Func<T, object?>> expression)
    {
        var body = expression.Body is UnaryExpression { NodeType: ExpressionType.Convert } u ? u.Operand : expression.Body;
        var names = new List<string>();
        for (var m = body as MemberExpression; m != null; m = m.Expression as MemberExpression)
            names.Insert(0, m.Member.Name);
        return names.Count == 0 ? null : string.Join(".", names);
    }
}
