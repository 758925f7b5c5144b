/*
 * Bundles forty-six lookup sequences into one positional record with init-only properties; most
 * lists share two generic lookup shapes, and a few use their own DTO types.
 */
namespace LorvoVel.Shared.Dtos;

/// <summary>
/// Parameter order fixes the generated constructor and Deconstruct, so inserting a list shifts
/// every positional caller. Generated equality compares each sequence by reference, so two models
/// holding equal but separate lists are unequal, and ToString prints sequence type names rather
/// than items. System.Text.Json binds JSON properties to these parameters by name, so renaming one
/// changes the expected key.
/// </summary>
public record LoadLookupsModel(
				IEnumerable<LookupDto> States, 
				IEnumerable<LookupDto> PartyStatuses, 
				IEnumerable<LookupWithEnableDto> Projects, 
				IEnumerable<TaxFlagDto> TaxFlags, 
				IEnumerable<LookupWithEnableDto> VendorTypes, 
				IEnumerable<LookupDto> Countries, 
				IEnumerable<LookupDto> AccountStatuses, 
				IEnumerable<LookupWithEnableDto> AccountTypes, 
				IEnumerable<LookupDto> GLAccountTypes, 
				IEnumerable<LookupWithEnableDto> InvestmentPowers, 
				IEnumerable<LookupDto> InvestmentStatementTypes, 
				IEnumerable<SecurityTypeDto> SecurityTypes, 
				IEnumerable<LookupWithEnableDto> OwnerTypes, 
				IEnumerable<ManagementCapacityDto> ManagementCapacities, 
				IEnumerable<LookupWithEnableDto> BankAccountTypes, 
				IEnumerable<LookupWithEnableDto> OpenReasons, 
				IEnumerable<LookupDto> ReversalFlags, 
				IEnumerable<LookupWithEnableDto> CloseReasons, 
				IEnumerable<LookupWithEnableDto> FarmClasses, 
				IEnumerable<LookupWithEnableDto> FarmFeatures, 
				IEnumerable<LookupDto> Months, 
				IEnumerable<LookupWithEnableDto> InterestedPartyTypes, 
				IEnumerable<LookupWithEnableDto> ArrangementCodes, 
				IEnumerable<LookupDto> StatementLines, 
				IEnumerable<LookupDto> NonFarmLevels, 
				IEnumerable<LookupDto> TaxWorksheets, 
				IEnumerable<LookupDto> TicklerTypes, 
				IEnumerable<LookupDto> TermFrequency, 
				IEnumerable<LookupDto> ReportType, 
				IEnumerable<LookupDto> OperationTypes, 
				IEnumerable<LookupDto> TransactionTypes, 
				IEnumerable<LookupDto> TransactionSubTypes, 
				IEnumerable<LookupDto> TransactionStatuses, 
				IEnumerable<LookupDto> CheckStatuses, 
				IEnumerable<LookupDto> Permissions, 
				IEnumerable<LookupDto> TaxBillStatuses, 
				IEnumerable<LookupDto> InventorySwitches, 
				IEnumerable<LookupDto> GrainSaleTypes, 
				IEnumerable<PostingCodeDto> PostingCodes, 
				IEnumerable<LookupDto> HolidayTypes, 
				IEnumerable<LookupDto> NotificationTypes, 
				IEnumerable<LookupDto> SecurityCategoryCodes, 
				IEnumerable<LookupDto> LotTypes, 
				IEnumerable<LookupWithEnableDto> BankAccounts, 
				IEnumerable<LookupDto> CropYears, 
				IEnumerable<LookupDto> PostingTypes);
