/*
 * Base for entities that carry an internal id, a public id, an org control code and an ETL source
 * id on top of DomainEntityBase. The last two change only through the constructor or their Set
 * methods.
 */
using System;

namespace LorvoVel.Domain.Entities.Base;

public class DomainEtlEntityBase : DomainEntityBase, IInternalEntity, IPublicEntity, IOrgControlEntity, IEtlEntity
{
    public string? InternalId { get; set; }

    /// <summary>
    /// Defaults to a new GUID written as 32 hex digits without hyphens; the public constructor
    /// overwrites it with the given value.
    /// </summary>
    public string PublicId { get; set; } = Guid.NewGuid().ToString("N");

    public string? OrgControlCode { get; private set; }

    public string? EtlEntityId { get; private set; }

    protected DomainEtlEntityBase()
    {
    }

    public DomainEtlEntityBase(string? internalId, string publicId, string? orgControlCode, string? etlEntityId = null)
    {
        InternalId = internalId;
        PublicId = publicId;
        OrgControlCode = orgControlCode;
        EtlEntityId = etlEntityId;
    }

    public void SetOrgControlCode(string? orgControlCode)
        => OrgControlCode = orgControlCode;

    public void SetEtlEntityId(string? etlEntityId)
        => EtlEntityId = etlEntityId;
}
