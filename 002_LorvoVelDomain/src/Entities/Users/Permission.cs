/*
 * Defines every user permission as a shared, read-only instance of one record, each carrying a
 * numeric Id, a display name and a group label passed through to LookupEntityBase. Ids are laid
 * out in blocks of a hundred per section, e.g. 101–103 for accounts and 301–309 for transactions,
 * and every Id here is distinct. Permissions link to user groups through the UserGroups
 * collection. The static fields don't reference each other, so their initialization order has no
 * effect on the values they hold.
 */
using System.Collections.Generic;

namespace LorvoVel.Domain.Entities.Users;

/// <summary>
/// As a positional record, Permission takes its equality from the compiler-generated Equals. That
/// compares the base record's state and UserGroups as well, so two instances with the same Id but
/// different UserGroups collections are not equal.
/// </summary>
public record Permission(int Id, string Name, string Group) : LookupEntityBase(Id, Name, Group)
{
    /// <summary>
    /// Has no initializer, so it is null until something assigns it. Every static permission below
    /// is a single shared instance, so assigning this property on one of them changes it for every
    /// reader of that field.
    /// </summary>
    public ICollection<UserGroup> UserGroups { get; set; }

    /// <summary>
    /// Account Group
    /// </summary>
    public static readonly Permission AccountView = new(101, "View Account", PermissionsGroup.Account);
    /// <summary>
    /// Account permissions take the 100 block: view is 101, add/edit 102 and close 103, which
    /// follows the View/AddEdit/Close pattern that the farm block repeats at 401–403.
    /// </summary>
    public static readonly Permission AccountAddEdit = new(102, "Add/Edit Account", PermissionsGroup.Account);
    public static readonly Permission AccountClose = new(103, "Close Account", PermissionsGroup.Account);

    /// <summary>
    /// Named Party Group
    /// </summary>
    public static readonly Permission NamedPartyView = new(201, "Named Party View", PermissionsGroup.NamedParty);
    /// <summary>
    /// The field name says Update while the display name says Add/Edit; 202 sits between view (201)
    /// and delete (203) in the 200 block.
    /// </summary>
    public static readonly Permission NamedPartyUpdate = new(202, "Add/Edit Named Party", PermissionsGroup.NamedParty);
    public static readonly Permission NamedPartyDelete = new(203, "Named Party Delete", PermissionsGroup.NamedParty);

    /// <summary>
    /// Transaction Group
    /// </summary>
    public static readonly Permission TransactionView = new(301, "View Transaction", PermissionsGroup.Transaction);
    /// <summary>
    /// A single permission, 302, grants adding, editing and posting together, so these three
    /// actions can't be granted apart; reversal is held separately as 303.
    /// </summary>
    public static readonly Permission TransactionAddEditPost = new(302, "Add/Edit/Post Transaction", PermissionsGroup.Transaction);
    public static readonly Permission TransactionReverse = new(303, "Reverse Transaction", PermissionsGroup.Transaction);
    public static readonly Permission TransactionPrintChecks = new(304, "Print Checks (All Types)", PermissionsGroup.Transaction);
    public static readonly Permission TransactionSuppress = new(305, "Suppress Transaction", PermissionsGroup.Transaction);
    public static readonly Permission TransactionUnSuppress = new(306, "Unsuppress Transaction", PermissionsGroup.Transaction);
    public static readonly Permission TransactionDelete = new(307, "Delete Transaction", PermissionsGroup.Transaction);
    /// <summary>
    /// Posting (308) and reversing (309) money market interest have their own Ids, apart from the
    /// general post (302) and reverse (303) permissions, so each of the two can be granted on its
    /// own.
    /// </summary>
    public static readonly Permission TransactionPostMoneyMarketInterest = new(308, "Post Money Market Interest", PermissionsGroup.Transaction);
    public static readonly Permission TransactionReverseMoneyMarketInterest = new(309, "Reverse Money Market Interest", PermissionsGroup.Transaction);

    /// <summary>
    /// Farm Group
    /// </summary>
    public static readonly Permission FarmView = new(401, "View Farm", PermissionsGroup.Farm);
    public static readonly Permission FarmAddEdit = new(402, "Add/Edit Farm", PermissionsGroup.Farm);
    public static readonly Permission FarmClose = new(403, "Close Farm", PermissionsGroup.Farm);

    /// <summary>
    /// OFAC Group
    /// </summary>
    public static readonly Permission OFACView = new(501, "View OFAC Results", PermissionsGroup.OFAC);
    /// <summary>
    /// In the 500 block, validating (502) and overriding a result (503) are separate grants, so a
    /// group can run validation without being able to override the outcome.
    /// </summary>
    public static readonly Permission OFACValidate = new(502, "Validate OFAC", PermissionsGroup.OFAC);
    public static readonly Permission OFACOverride = new(503, "Override OFAC Result", PermissionsGroup.OFAC);

    /// <summary>
    /// Chart Of Account
    /// </summary>
    public static readonly Permission GLAccountView = new(601, "View Chart of Accounts", PermissionsGroup.ChartOfAccounts);
    /// <summary>
    /// Chart-of-accounts permissions use GLAccount field names but take their group label from
    /// ChartOfAccounts, in the 600 block.
    /// </summary>
    public static readonly Permission GLAccountAddEdit = new(602, "Add/Edit Chart of Accounts", PermissionsGroup.ChartOfAccounts);

    /// <summary>
    /// Owner Group
    /// </summary>
    public static readonly Permission OwnerView = new(701, "View Owner", PermissionsGroup.Owner);
    public static readonly Permission OwnerAddEdit = new(702, "Add/Edit Owner", PermissionsGroup.Owner);
    public static readonly Permission OwnerDelete = new(703, "Delete Owner", PermissionsGroup.Owner);

    /// <summary>
    /// Farm Operator Group
    /// </summary>
    public static readonly Permission FarmOperatorView = new(801, "View Farm Operator", PermissionsGroup.FarmOperator);
    public static readonly Permission FarmOperatorAddEdit = new(802, "Add/Edit Farm Operator", PermissionsGroup.FarmOperator);
    public static readonly Permission FarmOperatorDelete = new(803, "Delete Farm Operator", PermissionsGroup.FarmOperator);

    /// <summary>
    /// Interested Party Group
    /// </summary>
    public static readonly Permission InterestedPartyView = new(901, "View Interested Party", PermissionsGroup.InterestedParty);
    public static readonly Permission InterestedPartyAddEdit = new(902, "Add/Edit Interested Party", PermissionsGroup.InterestedParty);
    public static readonly Permission InterestedPartyDelete = new(903, "Delete Interested Party", PermissionsGroup.InterestedParty);

    /// <summary>
    /// Taxable Acreage Group
    /// </summary>
    public static readonly Permission TaxableAcreageView = new(1001, "View Taxable Acreage", PermissionsGroup.TaxableAcreage);
    public static readonly Permission TaxableAcreageAddEdit = new(1002, "Add/Edit Taxable Acreage", PermissionsGroup.TaxableAcreage);
    public static readonly Permission TaxableAcreageDelete = new(1003, "Delete Taxable Acreage", PermissionsGroup.TaxableAcreage);

    /// <summary>
    /// Fee Schedule View Group
    /// </summary>
    public static readonly Permission FeeScheduleView = new(1101, "View Fee Schedule", PermissionsGroup.GLBalance);
    /// <summary>
    /// Both fee schedule permissions (1101, 1102) take PermissionsGroup.GLBalance as their group,
    /// so anything that groups by Group lists them under that label rather than under a
    /// fee-schedule heading.
    /// </summary>
    public static readonly Permission FeeScheduleEdit = new(1102, "Edit Fee Schedule", PermissionsGroup.GLBalance);

    /// <summary>
    /// Audit Log View Group
    /// </summary>
    public static readonly Permission AuditLogView = new(1201, "View Audit Log", PermissionsGroup.AuditLog);

    /// <summary>
    /// Tickler Group
    /// </summary>
    public static readonly Permission TicklerView = new(1301, "View Tickler", PermissionsGroup.Tickler);
    public static readonly Permission TicklerAddEdit = new(1302, "Add/Edit Tickler", PermissionsGroup.Tickler);
    public static readonly Permission TicklerDelete = new(1303, "Delete Tickler", PermissionsGroup.Tickler);

    /// <summary>
    /// User Group
    /// </summary>
    public static readonly Permission UserView = new(1401, "View User", PermissionsGroup.User);
    /// <summary>
    /// User permissions stop at view (1401) and add/edit (1402); there is no delete entry in the
    /// 1400 block.
    /// </summary>
    public static readonly Permission UserAddEdit = new(1402, "Add/Edit User", PermissionsGroup.User);

    /// <summary>
    /// User Group Group
    /// </summary>
    public static readonly Permission UserGroupView = new(1501, "View User Group", PermissionsGroup.UserGroup);
    public static readonly Permission UserGroupAddEdit = new(1502, "Add/Edit User Group", PermissionsGroup.UserGroup);
    /// <summary>
    /// Managing the Super Admin (1503) and IT Admin (1504) groups takes grants of its own beyond
    /// general user group add/edit (1502).
    /// </summary>
    public static readonly Permission UserGroupAddSuperAdmin = new(1503, "Add/Edit Super Admin", PermissionsGroup.UserGroup);
    public static readonly Permission UserGroupAddITAdmin = new(1504, "Add/Edit IT Admin", PermissionsGroup.UserGroup);

    /// <summary>
    /// Tax Bill Group
    /// </summary>
    public static readonly Permission TaxBillView = new(1601, "View Tax Bill", PermissionsGroup.TaxBill);
    public static readonly Permission TaxBillAddEdit = new(1602, "Add/Edit Tax Bill", PermissionsGroup.TaxBill);
    public static readonly Permission TaxBillDelete = new(1603, "Delete Tax Bill", PermissionsGroup.TaxBill);

    /// <summary>
    /// Security Group
    /// </summary>
    public static readonly Permission SecurityView = new(1701, "View Security", PermissionsGroup.Security);
    public static readonly Permission SecurityAddEdit = new(1702, "Add/Edit Security", PermissionsGroup.Security);
    public static readonly Permission SecurityDelete = new(1703, "Delete Security", PermissionsGroup.Security);

    /// <summary>
    /// Yield Projection Group
    /// </summary>
    public static readonly Permission YieldProjectionView = new(1801, "View Yield Projection", PermissionsGroup.GrainManagement);
    /// <summary>
    /// Yield projection (1800 block) and sales commitment (1900 block) use different Id ranges but
    /// share the GrainManagement group label with grain sale view (2200) and inventory (2001).
    /// </summary>
    public static readonly Permission YieldProjectionAddAdjust = new(1802, "Add/Adjust Yield Projection", PermissionsGroup.GrainManagement);

    /// <summary>
    /// Sales Commitment Group
    /// </summary>
    public static readonly Permission CommitmentView = new(1901, "View Sales Commitment", PermissionsGroup.GrainManagement);
    public static readonly Permission CommitmentAddAdjust = new(1902, "Add/Adjust Sales Commitment", PermissionsGroup.GrainManagement);
    public static readonly Permission CommitmentDelete = new(1903, "Delete Sales Commitment", PermissionsGroup.GrainManagement);

    /// <summary>
    /// Interest Rate Group
    /// </summary>
    public static readonly Permission InterestRateView = new(2101, "View Interest Rate", PermissionsGroup.SalesCommitment);
    /// <summary>
    /// Interest rate permissions use the 2100 block and take PermissionsGroup.SalesCommitment as
    /// their group label, even though the sales commitment permissions above use GrainManagement.
    /// </summary>
    public static readonly Permission InterestRateAddEdit = new(2102, "Add/Adjust Interest Rate", PermissionsGroup.SalesCommitment);
    public static readonly Permission InterestRateDelete = new(2103, "Delete Interest Rate", PermissionsGroup.SalesCommitment);

    /// <summary>
    /// Grain Sale Group
    /// </summary>
    public static readonly Permission GrainSaleView = new(2200, "View Grain Sale Quick View", PermissionsGroup.GrainManagement);

    /// <summary>
    /// Inventory Group
    /// </summary>
    public static readonly Permission AddAdjustInventory = new(2001, "Add/Adjust Inventory", PermissionsGroup.GrainManagement);

    /// <summary>
    /// DepartmentBalancing Group
    /// </summary>
    public static readonly Permission SubmitBalancing = new(2300, "Verify and Submit the Department Balancing Sheet (End of Day)", PermissionsGroup.DepartmentBalancing);
    /// <summary>
    /// This block starts at 2300 rather than 2301: submit is 2300, re-open 2301 and view 2302.
    /// Grain sale (2200), holiday (2400), check register (2500) and division balancing (2800) start
    /// at the round hundred the same way.
    /// </summary>
    public static readonly Permission ReopenBalancing = new(2301, "Re-open Department Balancing", PermissionsGroup.DepartmentBalancing);
    public static readonly Permission ViewDepartmentBalancing = new(2302, "View Department Balancing", PermissionsGroup.DepartmentBalancing);

    /// <summary>
    /// DivisionBalancing Group
    /// </summary>
    public static readonly Permission ConfirmDivisionBalancing = new(2800, "Confirm Division Balancing", PermissionsGroup.DivisionBalancing);
    /// <summary>
    /// Division balancing splits confirm (2800), view (2801) and saving the sheet (2802) into
    /// separate grants under the DivisionBalancing label.
    /// </summary>
    public static readonly Permission ViewDivisionBalancing = new(2801, "View Division Balancing", PermissionsGroup.DivisionBalancing);
    public static readonly Permission SaveDivisionBalancingSheet = new(2802, "Save Division Balancing Sheet", PermissionsGroup.DivisionBalancing);

    /// <summary>
    /// Holiday Group
    /// </summary>
    public static readonly Permission HolidayView = new(2400, "View Holiday", PermissionsGroup.Holiday);
    public static readonly Permission HolidayAdd = new(2401, "Add Holiday", PermissionsGroup.Holiday);
    /// <summary>
    /// Holiday permissions cover view, add and delete only; there is no edit entry in the 2400
    /// block.
    /// </summary>
    public static readonly Permission HolidayDelete = new(2402, "Delete Holiday", PermissionsGroup.Holiday);

    /// <summary>
    /// Check Register Group
    /// </summary>
    public static readonly Permission CheckRegisterView = new(2500, "View Check Register", PermissionsGroup.CheckRegister);
    public static readonly Permission CheckRegisterMarkCleared = new(2501, "MARK Check Cleared", PermissionsGroup.CheckRegister);
    public static readonly Permission CheckRegisterStopPay = new(2502, "PERFORM Stop Pay", PermissionsGroup.CheckRegister);
    /// <summary>
    /// Declared before 2503, so Id order and declaration order differ here. Nothing in this class
    /// depends on that order, since each field is built on its own.
    /// </summary>
    public static readonly Permission CheckRegisterRemoveClearedStatusAndDate = new(2504, "REMOVE Cleared Status and Date", PermissionsGroup.CheckRegister);
    public static readonly Permission CheckRegisterReprint = new(2503, "REPRINT Single Check", PermissionsGroup.CheckRegister);

    /// <summary>
    /// Budgeting Group
    /// </summary>
    public static readonly Permission UpdateBudgetFactors = new(2601, "Update Budget Factors", PermissionsGroup.Budgeting);
    /// <summary>
    /// Budgeting keeps updating the budget factors (2601) apart from modifying an existing budget
    /// (2602).
    /// </summary>
    public static readonly Permission ModifyExistingBudget = new(2602, "Modify Existing Budget", PermissionsGroup.Budgeting);

    /// <summary>
    /// System Tables
    /// </summary>
    public static readonly Permission AddEditSystemTables = new(2701, "Add/Edit System Tables", PermissionsGroup.System);
    public static readonly Permission ViewSystemInformationPage = new(2702, "View System Information Page", PermissionsGroup.System);
    public static readonly Permission ViewSystemTable = new(2704, "View System Table", PermissionsGroup.System);
    /// <summary>
    /// Declared after 2704, so within the 2700 System block the Ids run 2701, 2702, 2704, 2703 in
    /// source order.
    /// </summary>
    public static readonly Permission Export1099Page = new(2703, "Export Data for 1099 Pro", PermissionsGroup.System);

    /// <summary>
    /// RETIC
    /// </summary>
    public static readonly Permission UpdateLandValueByDepartment = new(2901, "Update Land Value by Department", PermissionsGroup.RETIC);
    /// <summary>
    /// The RETIC block uses 2900; both permissions update a value by department, one for land
    /// (2901) and one for investment (2902).
    /// </summary>
    public static readonly Permission UpdateInvestmentValueByDepartment = new(2902, "Update Investment Value by Department", PermissionsGroup.RETIC);
    
    /// <summary>
    /// Reports
    /// </summary>
    public static readonly Permission ReportsEOMStatements = new(3001, "EOM Statements", PermissionsGroup.Reports);

}
