/*
 * Base record of the fixed lookup lists: an id, a display name, a short code and the owning org
 * control code. It is not positional, so each lookup declares its own Deconstruct where it wants
 * one. The lists are public static fields of each lookup record, which GetAllStatic and
 * FromStaticValue read by reflection. Lookups are audited under their record type's name.
 */
using System.Reflection;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Base;

public abstract record LookupEntityBase : IAuditableEntity
{
    protected LookupEntityBase(int id, string name, string code = DefaultCode, string orgControlCode = Const.SYS)
    {
        Id = id;
        Name = name;
        Code = code;
        OrgControlCode = orgControlCode;
    }

    public int Id { get; init; }
    public string Name { get; init; }
    public string Code { get; init; }
    public string OrgControlCode { get; init; }

    /// <summary>
    /// Code of the lookups that have no code of their own.
    /// </summary>
    public const string DefaultCode = "-";

    public static class Const
    {
        /// <summary>
        /// Org control code of the system-owned lookups.
        /// </summary>
        public const string SYS = "SYS";
    }

    /// <summary>
    /// The static instances T declares, in declaration order.
    /// </summary>
    public static IReadOnlyList<T> GetAllStatic<T>() where T : LookupEntityBase
        => typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(T))
            .Select(f => (T)f.GetValue(null))
            .ToList();

    /// <summary>
    /// The static instance of T with this id, or null when T declares none.
    /// </summary>
    public static T? FromStaticValue<T>(int id) where T : LookupEntityBase
        => GetAllStatic<T>().FirstOrDefault(x => x.Id == id);

    string IAuditableEntity.Name => GetType().Name;
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.GLAccountId => null;
    string IAuditableEntity.EntityName => Name;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    ICollection<string> IAuditableEntity.AdditionalTrackedProperties => null;
}

/// <summary>
/// A lookup that can be switched off, so it is kept for existing rows but no longer offered.
/// </summary>
public abstract record LookupEntityWithEnable : LookupEntityBase
{
    protected LookupEntityWithEnable(int id, string name, bool enabled = true, string code = DefaultCode, string orgControlCode = Const.SYS)
        : base(id, name, code, orgControlCode) => Enabled = enabled;

    public bool Enabled { get; init; }
}

/// <summary>
/// Marks lookups whose whole list is the static instances of their record.
/// </summary>
public interface IStaticLookup { }

/// <summary>
/// Marks static lookups that are also stored as rows and referenced by id from entities.
/// </summary>
public interface IStaticLookupEntity : IStaticLookup { }
