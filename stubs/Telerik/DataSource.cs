// Stand-in for Telerik UI for Blazor (Telerik.DataSource): request/filter/sort types and
// ToDataSourceResult, which filters, sorts and pages an in-memory sequence.
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;

namespace Telerik.DataSource
{
    public enum FilterOperator
    {
        IsLessThan, IsLessThanOrEqualTo, IsEqualTo, IsNotEqualTo, IsGreaterThanOrEqualTo, IsGreaterThan,
        StartsWith, EndsWith, Contains, IsContainedIn, DoesNotContain, IsNull, IsNotNull, IsEmpty, IsNotEmpty
    }

    public enum FilterCompositionLogicalOperator { And, Or }

    public enum ListSortDirection { Ascending, Descending }

    public interface IFilterDescriptor
    {
        bool Matches(object item);
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor() { }
        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            Member = member;
            Operator = filterOperator;
            Value = filterValue;
        }

        public string Member { get; set; }
        public Type MemberType { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }

        public bool Matches(object item)
        {
            var v = MemberPath.Get(item, Member);
            if (Operator == FilterOperator.IsNull) return v == null;
            if (Operator == FilterOperator.IsNotNull) return v != null;
            if (Operator == FilterOperator.IsEmpty) return string.IsNullOrEmpty(v?.ToString());
            if (Operator == FilterOperator.IsNotEmpty) return !string.IsNullOrEmpty(v?.ToString());
            if (Value == null) return true;
            string s = Convert.ToString(v, CultureInfo.InvariantCulture) ?? "", f = Convert.ToString(Value, CultureInfo.InvariantCulture);
            const StringComparison ic = StringComparison.OrdinalIgnoreCase;
            switch (Operator)
            {
                case FilterOperator.Contains: return s.Contains(f, ic);
                case FilterOperator.DoesNotContain: return !s.Contains(f, ic);
                case FilterOperator.StartsWith: return s.StartsWith(f, ic);
                case FilterOperator.EndsWith: return s.EndsWith(f, ic);
                case FilterOperator.IsContainedIn:
                    return Value is IEnumerable list && Value is not string
                        ? list.Cast<object>().Any(x => Equals(MemberPath.ChangeType(x, v?.GetType()), v))
                        : f.Contains(s, ic);
            }
            int c = MemberPath.Compare(v, MemberPath.ChangeType(Value, v?.GetType()));
            return Operator switch
            {
                FilterOperator.IsEqualTo => c == 0,
                FilterOperator.IsNotEqualTo => c != 0,
                FilterOperator.IsLessThan => c < 0,
                FilterOperator.IsLessThanOrEqualTo => c <= 0,
                FilterOperator.IsGreaterThan => c > 0,
                _ => c >= 0,
            };
        }
    }

    public class FilterDescriptorCollection : Collection<IFilterDescriptor> { }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
        public FilterDescriptorCollection FilterDescriptors { get; set; } = new();

        public bool Matches(object item) => FilterDescriptors.Count == 0 || (LogicalOperator == FilterCompositionLogicalOperator.And
            ? FilterDescriptors.All(f => f.Matches(item))
            : FilterDescriptors.Any(f => f.Matches(item)));
    }

    public class SortDescriptor
    {
        public SortDescriptor() { }
        public SortDescriptor(string member, ListSortDirection direction) { Member = member; SortDirection = direction; }
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class DataSourceRequest
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; }
        public int Skip { get; set; }
        public IList<IFilterDescriptor> Filters { get; set; } = new List<IFilterDescriptor>();
        public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    // Reads dotted property paths ("Account.ShortName") and compares the values found.
    public static class MemberPath
    {
        public static object Get(object item, string path)
        {
            if (string.IsNullOrEmpty(path)) return item;
            foreach (var name in path.Split('.'))
            {
                if (item == null) return null;
                item = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
            }
            return item;
        }

        public static Type GetType(Type type, string path)
        {
            foreach (var name in (path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
                type = type?.GetProperty(name)?.PropertyType;
            return type;
        }

        public static void Set(object item, string path, object value)
        {
            var i = path.LastIndexOf('.');
            var owner = i < 0 ? item : Get(item, path[..i]);
            var p = owner?.GetType().GetProperty(path[(i + 1)..]);
            p?.SetValue(owner, ChangeType(value, p.PropertyType));
        }

        public static object ChangeType(object value, Type type)
        {
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type == null || type.IsInstanceOfType(value)) return value;
            if (value is string s && string.IsNullOrWhiteSpace(s)) return null;
            try
            {
                return type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception) { return value; }
        }

        public static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is string || b is string || a.GetType() != b.GetType())
                return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
            return a is IComparable c ? c.CompareTo(b) : 0;
        }
    }
}

namespace Telerik.DataSource.Extensions
{
    public static class QueryableExtensions
    {
        public static DataSourceResult ToDataSourceResult(this IEnumerable source, DataSourceRequest request)
        {
            var items = source.Cast<object>().Where(x => request.Filters?.All(f => f.Matches(x)) ?? true);
            IOrderedEnumerable<object> sorted = null;
            foreach (var s in request.Sorts ?? new List<SortDescriptor>())
            {
                Func<object, object> key = x => MemberPath.Get(x, s.Member);
                var cmp = Comparer<object>.Create(MemberPath.Compare);
                sorted = s.SortDirection == ListSortDirection.Ascending
                    ? sorted == null ? items.OrderBy(key, cmp) : sorted.ThenBy(key, cmp)
                    : sorted == null ? items.OrderByDescending(key, cmp) : sorted.ThenByDescending(key, cmp);
            }
            var list = (sorted ?? items).ToList();
            IEnumerable<object> page = list;
            if (request.PageSize > 0)
                page = list.Skip(request.Skip > 0 ? request.Skip : (Math.Max(request.Page, 1) - 1) * request.PageSize).Take(request.PageSize);
            return new DataSourceResult { Data = page.ToList(), Total = list.Count };
        }

        public static DataSourceResult ToDataSourceResult(this IQueryable source, DataSourceRequest request)
            => ((IEnumerable)source).ToDataSourceResult(request);
    }

    public static class EnumerableExtensions
    {
        public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            foreach (var item in items)
                source.Add(item);
        }
    }
}
