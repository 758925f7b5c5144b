/*
 * Groups settlement lines into one transaction for a department, security, account and farm, with
 * an effective date and an optional post date and status. Each deduction (check-off, storage,
 * shelling, marketing, drying, trucking and in-fund) is a decimal amount paired with its own
 * description. The transaction also holds a check amount, a fee suppression flag, a reversal flag
 * id and a sequence.
 */
using System;
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.SettlementDtos;

public class SettlementTransactionDto
{
    /// <summary>
    /// Starts empty, so callers can add settlements without a null check.
    /// </summary>
    public List<SettlementDto> Settlements { get; set; } = new List<SettlementDto>();
    public int DepartmentId { get; set; }
    public int SecurityId { get; set; }
    public int AccountId { get; set; }
    public int FarmId { get; set; }
    public string FarmName { get; set; }
    public DateTime? PostDate { get; set; }
    public DateTime EffectiveDate { get; set; }
    public int? TransactionStatusId { get; set; }
    public decimal CheckOff { get; set; }
    public string CheckOffDescription { get; set; }
    public decimal Storage { get; set; }
    public string StorageDescription { get; set; }
    public decimal Shelling { get; set; }
    public string ShellingDescription { get; set; }
    public decimal Marketing { get; set; }
    public string MarketingDescription { get; set; }
    public decimal Drying { get; set; }
    public string DryingDescription { get; set; }
    public decimal Trucking { get; set; }
    public string TruckingDescription { get; set; }
    public decimal InFund { get; set; }
    public string InFundDescription { get; set; }
    public decimal CheckAmount { get; set; }
    public bool SuppressFee { get; set; }
    public int ReversalFlagId { get; set; }
    public int Sequence { get; set; }
}
