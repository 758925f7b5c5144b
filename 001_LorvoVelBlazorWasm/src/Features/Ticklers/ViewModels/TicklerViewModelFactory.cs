/*
 * Builds the tickler feature's view models from injected services. CreateAsync loads lookups,
 * staff users, user groups and the current processing date, fills in pending-transaction data for
 * an existing type 1 tickler, and turns the incoming out DTO into an update DTO, using defaults
 * when there is none. That update DTO, the lookup lists and the services go into a new create/edit
 * view model, whose CurrentProcessingDate is set after construction. CreateListViewModelAsync
 * builds the list view model and passes this factory along with it.
 */
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.BlazorWasm.Features.Ticklers.Services;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Tickler;
using AutoMapper;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.BlazorWasm.Features.Ticklers.Validation;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.BlazorWasm.Features.Ticklers.ViewModels
{
    public class TicklerViewModelFactory
    {
        private readonly LookupService _lookupService;
        private readonly TicklersService _ticklersService;
        private readonly AccountService _accountService;
        private readonly FarmService _farmService;
        private readonly UsersService _usersService;
        private readonly UserGroupService _userGroupService;
        private readonly GLAccountService _glAccountService;
        private readonly NamedPartyService _namedPartyService;
        private readonly SecurityService _securityService;
        private readonly GLBalanceService _glBalanceService;
        private readonly ProcessingDateService _processingDateService;
        private readonly ILoaderAccessor _loaderAccessor;
        private readonly OrgService _orgService;

        public TicklerViewModelFactory(
            LookupService lookupService, 
            TicklersService ticklersService,
            AccountService accountService,
            FarmService farmService,
            UsersService usersService,
            UserGroupService usergroupService,
            GLAccountService glAccountService,
            NamedPartyService namedPartyService,
            SecurityService securityService,
            GLBalanceService glBalanceService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor,
            OrgService orgService
        )
        {
            _lookupService = lookupService;
            _ticklersService = ticklersService;
            _accountService = accountService;
            _farmService = farmService;
            _usersService = usersService;
            _userGroupService = usergroupService;
            _glAccountService = glAccountService;
            _namedPartyService = namedPartyService;
            _securityService = securityService;
            _glBalanceService = glBalanceService;
            _processingDateService = processingDateService;
            _loaderAccessor = loaderAccessor;
            _orgService = orgService;
        }

        /// <summary>
        /// A null dto means a new tickler. Otherwise the dto is mapped into an update DTO, and for
        /// type 1 the caller's object is changed first.
        /// </summary>
        public async Task<TicklerCreateOrEditViewModel> CreateAsync(IParentListView parentListView, IParentListViewModel parentListViewModel, TicklerOutDto? dto, int? wizardModeAccountId)
        {
            var lookups = await _lookupService.GetLookupsAsync();
            var termFrequencies = lookups.TermFrequency;
            var ticklerTypes = lookups.TicklerTypes;
            var reportTypes = lookups.ReportType;
            var users = await _usersService.GetUsersAsync(); 
            //Exclude customers from recipient selection
            users = users.Where(u=>u.UserGroup.Name != "Customer" && u.IsEnabled).ToList();
            var userGroups = await _userGroupService.GetUserGroups();
            //Exclude customer user group from recipient selection also
            userGroups = userGroups.Where(g=>g.Name!="Customer").ToList();
            var processingDate = await _processingDateService.GetProcessingDateAsync();
            // This one value sets the default effective date below and is what the validator's
            // future-date rule compares against.
            DateTime currentDate = processingDate.Current.ToDateTime();            
            if (dto is not null)
            {
                if (dto.TicklerType.Id == 1) //Pending Transaction
                {
                    var pendingTransactiondDto = await _ticklersService.GetPendingTransactionsDataAsync(dto.Id);
                    // This writes onto the passed-in dto so the mapping below copies the loaded
                    // transaction into PendingTransactionDto.
                    dto.TicklerPendingTransactionDto = pendingTransactiondDto;
                }
            }
            
            // New ticklers start with empty id lists, SendToAccountOfficer on, and an effective
            // date of the processing day plus one at midnight, passed through ToUtcDate. That is
            // the earliest date the validator accepts, so processing day D gives D+1. For edits,
            // null recipient, group, report-type or external lists become empty lists and a
            // missing pending transaction becomes a new DebitCreditTransactionDto. Farm may be
            // null, but TermFrequencyLookupDto, Account and TicklerType are read directly and must
            // be present.
            var upsertDto = dto is null
                ? new TicklerUpdateDto
                {
                    Recipients = new List<int>(),
                    RecipientGroups = new List<int>(),
                    ReportTypes = new List<int>(),
                    ExternalRecipients = new List<int>(),
                    
                    EffectiveDate = currentDate.AddDays(1).Date.ToUtcDate(),
                    PendingTransactionDto = new(),
                    SendToAccountOfficer = true,
                }
                : new TicklerUpdateDto
                  {
                    Id = dto.Id,
                    
                    Recipients = dto.Recipients?.Select(r=>r.Id)?.ToList() ?? new List<int>(),
                    RecipientGroups = dto.RecipientGroups?.Select(r=>r.Id)?.ToList() ?? new List<int>(),
                    ReportTypes = dto.ReportTypes?.Select(r=>r.Id)?.ToList() ?? new List<int>(),
                    ExternalRecipients = dto.ExternalRecipients?.Select(r=>r.Id)?.ToList() ?? new List<int>(),
                    SendToAccountOfficer = dto.SendToAccountOfficer,
                    RenewalTerm = dto.RenewalTerm,
                    Description = dto.Description,
                    TermFrequencyId = dto.TermFrequencyLookupDto.Id,
                    AccountId = dto.Account.Id,
                    EffectiveDate = dto.EffectiveDate,
                    FarmId = dto.Farm?.Id,
                    TicklerTypeId = dto.TicklerType.Id,
                    PendingTransactionDto = dto.TicklerPendingTransactionDto ?? new DebitCreditTransactionDto()
                };
            var vm = new TicklerCreateOrEditViewModel(upsertDto, 
                _ticklersService, 
                _accountService, 
                _glAccountService, 
                _farmService, 
                users, 
                userGroups, 
                reportTypes,
                termFrequencies,
                ticklerTypes, 
                _namedPartyService, 
                parentListView, 
                parentListViewModel,
                _securityService,
                _glBalanceService,
                wizardModeAccountId,
                lookups.PostingCodes,
                _loaderAccessor
            );
            // The constructor does not take this value, so it is assigned only after the view
            // model exists.
            vm.CurrentProcessingDate = currentDate;
            return vm;
        }
        
        public async Task<TicklersViewModel> CreateListViewModelAsync(IParentListView parentListView, int? accountId = null)
        {
            // Nothing here is awaited for real; Task.FromResult only wraps the new list view model
            // so it fits the async signature. The list view model receives this factory as well as
            // the services.
            return await Task.FromResult(new TicklersViewModel(parentListView, this, _ticklersService, accountId, _usersService, _orgService));
        }
        
    }
}
