/*
 * Shared owner shape whose party type T varies by direction, so the create, in and out variants
 * each embed their matching party DTO. It pairs lookup ids with expanded lookups for type,
 * management capacity and bank account type. It also holds the ownership share, the account, W-9
 * date, report and deposit flags, and bank details.
 */
using System;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.OwnerDtos;

public abstract class OwnerDtoBase<T> where T : PartyDtoBase
{
    public int Id { get; set; }
    public int TypeId { get; set; }
    public LookupWithEnableDto Type { get; set; }
    public int ManagementCapacityId { get; set; }
    public LookupWithEnableDto ManagementCapacity { get; set; }
    public decimal Ownership { get; set; }
    public int AccountId { get; set; }
    public AccountOutDto Account { get; set; }
    public int OwnerPartyId { get; set; }
    public T OwnerParty { get; set; }
    public DateTimeOffset? DateW9Recorded { get; set; }
    public bool GrainSaleReport { get; set; }
    public bool DepositDistributions { get; set; }
    public string BankVendorNumber { get; set; }
    public int? BankAccountTypeId { get; set; }
    public LookupWithEnableDto BankAccountType { get; set; }
    public string AccountNumber { get; set; }
}
