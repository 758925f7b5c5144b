/*
 * Builds and downloads grain sale notice PDFs, one per recipient party. Flags choose the
 * recipients: the account's party owners, the farm's primary operator, or both. For each
 * recipient, the report service is asked for a notice built from the commitment ids, party,
 * officer, account and farm. The returned bytes are saved through the browser download service.
 * When no recipient results, nothing is fetched or downloaded.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Services.Report;

namespace LorvoVel.BlazorWasm.Shared
{
    public class GrainSaleNoticeHelper
    {
        private readonly AccountService _accountService;
        private readonly IReportService _reportService;
        private readonly FarmOperatorService _farmOperatorService;
        private readonly IBlazorDownloadFileService _blazorDownloadFileService;
        private readonly OwnerService _ownerService;

        public GrainSaleNoticeHelper(
            AccountService accountService,
            IReportService reportService,
            FarmOperatorService farmOperatorService,
            IBlazorDownloadFileService blazorDownloadFileService,
            OwnerService ownerService) =>
            (_accountService, _reportService, _farmOperatorService, _blazorDownloadFileService, _ownerService) =
                (accountService, reportService, farmOperatorService, blazorDownloadFileService, ownerService);

        public async Task GenerateSaleNotices(int[] commitmentIds, int accountId, int farmId, bool sendDeliveryToOwner, bool sendDeliveryToPrimaryTenant,
            int officerId = 0)
        {
            var recipients = new List<(int partyId, string partyName)>();
            if (sendDeliveryToOwner)
            {
                var partyOwnerIds = await _ownerService.GetAccountPartyOwnerIds(accountId);
                recipients.AddRange(partyOwnerIds.Select(kvp => (kvp.Key, kvp.Value)));
            }
            if (sendDeliveryToPrimaryTenant)
            {
                var primaryOperator = await _farmOperatorService.GetPrimaryFarmOperatorAsync(farmId);
                if (primaryOperator != null)
                {
                    // The operator's name is Party?.InternalId, which is null when Party is
                    // absent.
                    recipients.Add((primaryOperator.PartyId, primaryOperator.Party?.InternalId));
                }
            }
            if (recipients.Any())
            {
                // An officerId of 0 means none was passed, so it is read from the account and
                // stays 0 if the account has no officer.
                if (officerId == 0)
                {
                    var account = await _accountService.GetAsync(accountId);
                    officerId = account.AccountOfficerId ?? 0;
                }
                // Distinct compares id and name together, so a party found as both owner and
                // primary operator is downloaded once only when both names match.
                foreach (var recipient in recipients.Distinct())
                {
                    var report =
                        await _reportService.GetGrainSaleNoticeReport(new GrainSaleNoticeReport(new GrainSaleNoticeCondition(commitmentIds, recipient.partyId, officerId, accountId, farmId)));
                    // The file name uses the party name, passed to GetNonEmptyOrDefault with the
                    // party id as the alternative, and the report's third item is saved as the
                    // file content.
                    await _blazorDownloadFileService.DownloadFile(
                        $"Grain Sale Notice[{recipient.partyName.GetNonEmptyOrDefault(recipient.partyId.ToString())}].pdf", report.Item3,
                        CancellationToken.None, "application/octet-stream");
                }
            }
        }
    }
}
