/*
 * Outbound tickler for an account and farm, with internal users, user groups and external parties
 * as recipients, plus report types and an account officer flag. It also holds an effective date,
 * an optional renewal term with its frequency, a type, a description and a pending debit or credit
 * transaction. Recipients and report types also come as ready-made strings.
 */
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.UserGroup;
using LorvoVel.Shared.Dtos.TransactionDtos;
using System;
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.Tickler;

public class TicklerOutDto
{
    public int Id { get; set; }
    public AccountOutDto Account { get; set; }
    public FarmOutDto Farm { get; set; }
    public List<UserOutDto> Recipients { get; set; }
    public string RecipientsString { get; set; }
    public List<UserGroupDto> RecipientGroups { get; set; }
    public List<LookupDto> ReportTypes { get; set; }
    public string ReportTypesString { get; set; }
    public List<PartyOutDto> ExternalRecipients { get; set; }
    public bool SendToAccountOfficer { get; set; }
    public DateTime EffectiveDate { get; set; }
    public int? RenewalTerm { get; set; }
    public LookupDto TermFrequencyLookupDto { get; set; }
    public LookupDto TicklerType { get; set; }
    public string Description { get; set; }
    public DebitCreditTransactionDto TicklerPendingTransactionDto { get; set; }
}
