/*
 * Models a scheduled reminder tied to an account and optionally a farm, with internal users, user
 * groups, external parties and report types as recipients. The constructors and Update methods set
 * the schedule and the recipient sets, and read-only snapshots and display strings are rebuilt
 * from them on each access. CalculateNextEffectiveDate moves EffectiveDate forward by the
 * TermFrequency rule and clears Processed, so one entity serves every repeat. The IAuditableEntity
 * members expose ids and a property dictionary for auditing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Users;
using LorvoVel.Domain.Exceptions;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Ticklers
{
    public class Tickler : DomainEtlEntityBase, IHasAccountEntity, IHasFarmEntity, IAuditableEntity
    {
        /// <summary>
        /// Builds the tickler from loaded Account and Farm objects, and AccountId is not assigned
        /// here. Any null collection becomes an empty HashSet, so the read-only views never start
        /// from null.
        /// </summary>
        public Tickler(Accounts.Account account,
                       Farm farm,
                       ICollection<User> recipients,
                       ICollection<UserGroup> recipientGroups,
                       ICollection<ReportType> reportTypes,
                       ICollection<NamedParty> externalRecipients,
                       bool sendToAccountOfficer,
                       DateTime effectiveDate,
                       int? renewalTerm,
                       TermFrequency termFrequency,
                       TicklerType ticklerType,
                       string description,
                       int? sequence)
        {
            Account = account;
            Farm = farm;
            _recipients = recipients ?? new HashSet<User>();
            _recipientGroups = recipientGroups ?? new HashSet<UserGroup>();
            _reportTypes = reportTypes ?? new HashSet<ReportType>();
            _externalRecipients = externalRecipients ?? new HashSet<NamedParty>();
            SendToAccountOfficer = sendToAccountOfficer;
            EffectiveDate = effectiveDate;
            RenewalTerm = renewalTerm;
            TermFrequency = termFrequency;
            TicklerType = ticklerType;
            Description = description;
            Sequence = sequence;
        }

        /// <summary>
        /// Builds the tickler from an account id alone and leaves Account and Farm null, so the
        /// audit FarmId and DepartmentId read as null until they are set.
        /// </summary>
        public Tickler(int accountId,
                       ICollection<User> recipients,
                       ICollection<UserGroup> recipientGroups,
                       ICollection<ReportType> reportTypes,
                       ICollection<NamedParty> externalRecipients,
                       bool sendToAccountOfficer,
                       DateTime effectiveDate,
                       int? renewalTerm,
                       TermFrequency termFrequency,
                       TicklerType ticklerType,
                       string description,
                       int? sequence)
        {
            AccountId = accountId;
            _recipients = recipients ?? new HashSet<User>();
            _recipientGroups = recipientGroups ?? new HashSet<UserGroup>();
            _reportTypes = reportTypes ?? new HashSet<ReportType>();
            _externalRecipients = externalRecipients ?? new HashSet<NamedParty>();
            SendToAccountOfficer = sendToAccountOfficer;
            EffectiveDate = effectiveDate;
            RenewalTerm = renewalTerm;
            TermFrequency = termFrequency;
            TicklerType = ticklerType;
            Description = description;
            Sequence = sequence;
        }

        private Tickler() { } // EF

        public ICollection<string> AdditionalTrackedProperties { get; } = null;

        public int AccountId { get; private set; }

        public Accounts.Account Account { get; private set; }

        public Farm Farm { get; private set; }

        public DateTime EffectiveDate { get; private set; }

        public int? RenewalTerm { get; private set; }

        public TermFrequency TermFrequency { get; private set; }
        public Shared.Dtos.LookupDto TermFrequencyLookupDto => TermFrequency == null ? default : new Shared.Dtos.LookupDto(TermFrequency.Id, TermFrequency.Name, TermFrequency.Code);

        public TicklerType TicklerType { get; private set; }

        public string Description { get; private set; }

        public int? Sequence { get; private set; }

        public bool SendToAccountOfficer { get; private set; }

        public bool Processed { get; set; } = false;

        ICollection<User> _recipients = new HashSet<User>();
        /// <summary>
        /// Each read copies the set into a new list, so callers get a snapshot they cannot use to
        /// change the tickler.
        /// </summary>
        public IReadOnlyCollection<User> Recipients => _recipients.ToList().AsReadOnly();

        ICollection<UserGroup> _recipientGroups = new HashSet<UserGroup>();
        public IReadOnlyCollection<UserGroup> RecipientGroups => _recipientGroups.ToList().AsReadOnly();

        ICollection<ReportType> _reportTypes = new HashSet<ReportType>();
        public IReadOnlyCollection<ReportType> ReportTypes => _reportTypes.ToList().AsReadOnly();
        /// <summary>
        /// Null when there are no report types, otherwise their names joined by commas.
        /// </summary>
        public string ReportTypesString => ReportTypes?.Count == 0 ? null : string.Join(", ", ReportTypes.Select(x => x.Name));

        ICollection<NamedParty> _externalRecipients = new HashSet<NamedParty>();
        public IReadOnlyCollection<NamedParty> ExternalRecipients => _externalRecipients.ToList().AsReadOnly();

        public string RecipientsString
        {
            get
            {
                // Type id 3 lists internal recipients and id 2 lists external parties. Any other
                // id, or a null TicklerType, joins Recipients by their string form.
                return TicklerType?.Id switch
                {
                    3 => BuildInternalRecipients(),
                    2 => BuildExternalRecipients(),
                    _ => Recipients == null ? null : string.Join(", ", Recipients)
                };
            }
        }

        /// <summary>
        /// Joins user names, group names and the literal "Account Officer" in that order, skipping
        /// empty parts. For example, users A and B with no groups and the officer flag on give "A,
        /// B, Account Officer", and nothing at all gives an empty string.
        /// </summary>
        private string BuildInternalRecipients()
        {
            string usersString = Recipients == null || Recipients.Count == 0 ? null : string.Join(", ", Recipients.Select(r => r.Name));
            string userGroupsString = RecipientGroups == null || RecipientGroups.Count == 0 ? null : string.Join(", ", RecipientGroups.Select(r => r.Name));
            string accountOfficerString = SendToAccountOfficer ? "Account Officer" : null;

            List<string> recipientStrings = new List<string> { usersString, userGroupsString, accountOfficerString };
            recipientStrings = recipientStrings.Where(r => r != null).ToList();

            return string.Join(", ", recipientStrings);
        }

        /// <summary>
        /// Shows each party as its InternalId and ShortName separated by a space, and returns null
        /// when there are none.
        /// </summary>
        private string BuildExternalRecipients()
        {
            string externalPartyNamesString = ExternalRecipients == null || ExternalRecipients.Count == 0 ? null : string.Join(", ", ExternalRecipients.Select(r => r.InternalId + " " + r.ShortName));
            return externalPartyNamesString;
        }

        /// <summary>
        /// Moves only the date and the sequence; schedule, description and recipients stay
        /// unchanged.
        /// </summary>
        public void UpdatePendingTicklers(DateTime effectiveDate, int newSequence)
        {
            EffectiveDate = effectiveDate;
            Sequence = newSequence;
        }

        /// <summary>
        /// Changes the schedule, description and officer flag, while TicklerType, Sequence and the
        /// recipient sets are left untouched.
        /// </summary>
        public void Update(DateTime effectiveDate, int? renewalTerm, TermFrequency termFrequency, string description, bool sendToAccountOfficer)
        {
            EffectiveDate = effectiveDate;
            RenewalTerm = renewalTerm;
            TermFrequency = termFrequency;
            Description = description;
            SendToAccountOfficer = sendToAccountOfficer;
        }

        /// <summary>
        /// Each of these replaces the stored collection reference outright, with no empty-set
        /// fallback as in the constructors.
        /// </summary>
        public void UpdateRecipients(ICollection<User> recipients) => _recipients = recipients;
        public void UpdateRecipientGroups(ICollection<UserGroup> recipientGroups) => _recipientGroups = recipientGroups;
        public void UpdateReportTypes(ICollection<ReportType> reportTypes) => _reportTypes = reportTypes;
        public void UpdateExternalRecipients(ICollection<NamedParty> externalRecipients) => _externalRecipients = externalRecipients;

        /// <summary>
        /// Advances EffectiveDate by one period chosen by TermFrequency.Id. TermFrequency must be
        /// set, and a null RenewalTerm counts as 1.
        /// </summary>
        public void CalculateNextEffectiveDate()
        {
            int renewalTerm = RenewalTerm ?? 1;

            switch (TermFrequency.Id)
            {
                // Monthly
                case 1:
                    // A date that is not the last day of its month snaps to that last day,
                    // ignoring the term and dropping any time of day. Otherwise, adding a day,
                    // then the term in months, then subtracting a day lands on a month end. For
                    // example, Jan 31 with term 1 goes to Feb 1, then Mar 1, then Feb 28 or 29.
                    EffectiveDate = (EffectiveDate.AddDays(1).Month == EffectiveDate.Month) ?
                                    new DateTime(EffectiveDate.Year, EffectiveDate.Month, DateTime.DaysInMonth(EffectiveDate.Year, EffectiveDate.Month)) :
                                    EffectiveDate.AddDays(1).AddMonths(renewalTerm).AddDays(-1);
                    break;
                // Daily
                case 2:
                    EffectiveDate = EffectiveDate.AddDays(renewalTerm);
                    break;
                // Monthly - same Day of Month
                case 3:
                    // AddMonths clamps to the target month's length, so Jan 31 plus one month
                    // gives Feb 28 or 29, and later steps keep that day.
                    EffectiveDate = EffectiveDate.AddMonths(renewalTerm);
                    break;
                // Semi-Monthly
                case 4:
                    DateTime date = EffectiveDate;
                    int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);

                    // Cycles between the 15th and the month's last day, ignoring the term: Apr 3
                    // gives Apr 15, Apr 15 gives Apr 30, and Apr 30 gives May 15.
                    if (EffectiveDate.Day < 15)
                    {
                        EffectiveDate = new DateTime(date.Year, date.Month, 15);
                    }
                    else if (EffectiveDate.Day < daysInMonth)
                    {
                        EffectiveDate = new DateTime(date.Year, date.Month, daysInMonth);
                    }
                    else
                    {
                        DateTime nextMonthDate = date.AddMonths(1);
                        EffectiveDate = new DateTime(nextMonthDate.Year, nextMonthDate.Month, 15);
                    }

                    break;
                default:
                    // Any other frequency id fails here, before Processed is changed.
                    throw new DomainException($"Unsupported {nameof(TermFrequency)} ID: {TermFrequency.Id}");
            }

            // Cleared after each advance, so the new date starts unprocessed.
            Processed = false;
        }

        string IAuditableEntity.Name => "Tickler";
        int? IAuditableEntity.AccountId => AccountId;
        /// <summary>
        /// These use null-conditional access because Farm and Account may not be set, as with the
        /// id-only constructor.
        /// </summary>
        int? IAuditableEntity.FarmId => Farm?.Id;
        int? IAuditableEntity.DepartmentId => Account?.DepartmentId;
        int? IAuditableEntity.GLAccountId => null;
        /// <summary>
        /// Adds the type and frequency names to the primitive property map. TryAdd keeps any entry
        /// already stored under those keys.
        /// </summary>
        IDictionary<string, object> IAuditableEntity.GetDetails()
        {
            var details = this.GetPrimitiveProperties();
            if (TicklerType != null)
            {
                details.TryAdd(nameof(TicklerType), TicklerType.Name);
            }
            if (TermFrequency != null)
            {
                details.TryAdd(nameof(TermFrequency), TermFrequency.Name);
            }

            return details;
        }
    }
}
