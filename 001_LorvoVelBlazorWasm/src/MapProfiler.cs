/*
 * Configures AutoMapper conversions between the client's view models and the shared DTOs exchanged
 * with the server. Members are matched by name unless a ForMember override says otherwise. The
 * DateTime and DateOnly maps let date members of either type convert inside any other map in this
 * profile. Most maps run one way only. The reverse direction exists only where a second CreateMap
 * or a ReverseMap declares it.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Features.Securities.ViewModels;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Dtos.GLBalanceDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;    
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.InterestRateDtos;
using LorvoVel.Shared.Dtos.YieldProjections;
using LorvoVel.BlazorWasm.Features.Holidays.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.ProjectedYield.ViewModels;
using LorvoVel.Shared.Dtos.Holidays;
using LorvoVel.Shared.Dtos.SettlementDtos;
using LorvoVel.BlazorWasm.Features.DivisionBalancing;
using LorvoVel.Shared.Dtos.DivisionBalancing;

namespace LorvoVel.BlazorWasm
{
    public class MapProfiler : Profile
    {
        public MapProfiler()
        {
            // Create a mapping between DateTime and DateOnly.
            CreateMap<DateTime, DateOnly>()
                .ConstructUsing((src, _) => DateOnly.FromDateTime(src));

            // Together with the map above, this allows round trips between the two date types. A
            // DateOnly-to-DateTime conversion goes through the ToDateTime extension method.
            CreateMap<DateOnly, DateTime>()
                .ConstructUsing((src, _) => src.ToDateTime());

            CreateMap<GLAccountOutDto, GLAccountAddOrEditViewModel>();

            CreateMap<GLAccountAddOrEditViewModel, GLAccountInDto>();

            CreateMap<GLAccountAddOrEditViewModel, GLAccountCreateDto>();

            CreateMap<TransactionOutDto, PostTransactionAddViewModel>();

            CreateMap<PostTransactionAddViewModel, TransactionCreateDto>();                        

            CreateMap<PostTransactionAddViewModel, TransactionInDto>();

            CreateMap<OwnerDistributionViewModel, OwnerDistributionDto>();

            CreateMap<OwnerDistributionsTransactionAddViewModel, OwnerDistributionsTransactionDto>();

            CreateMap<DebitCreditTransactionAddViewModel, DebitCreditTransactionDto>();

            CreateMap<PatronageTransactionAddViewModel, PatronageTransactionDto>();

            CreateMap<GLBalanceOutDto, GLBalanceInDto>();

            CreateMap<Pages.AccountWizard.WizardSteps.ViewModels.AccountDetailsViewModel, LorvoVel.Shared.Dtos.AccountDtos.AccountCreateDto>();

            // A new account has no AccountId yet, so a null AccountId becomes Id 0 instead of
            // failing the mapping to the non-nullable target.
            CreateMap<Pages.AccountWizard.WizardSteps.ViewModels.AccountDetailsViewModel, LorvoVel.Shared.Dtos.AccountDtos.AccountInDto>()
                .ForMember(x => x.Id, opt => opt.MapFrom(src => src.AccountId ?? 0));

            // A TypeId of 0 becomes null on the view model, so the form shows no type selected.
            // Any other value is copied unchanged.
            CreateMap<SecurityOutDto, SecurityAddOrEditViewModelBase>()
                .ForMember(x => x.TypeId, opt => opt.MapFrom(src => src.TypeId != 0 ? src.TypeId : (int?)null));

            CreateMap<SecurityAddOrEditViewModelBase, SecurityCreateDto>();

            CreateMap<SecurityAddOrEditViewModelBase, SecurityInDto>();            

            CreateMap<UserOutDto, UserUpdateDto>();
            CreateMap<UserOutDto, UserCreateDto>();

            CreateMap<InterestRateInDto, InterestRateOutDto>();
            CreateMap<InterestRateOutDto, InterestRateInDto>();

            CreateMap<InterestRateUIDto, InterestRateInDto>();
            CreateMap<InterestRateUIDto, InterestRateOutDto>();

            CreateMap<InterestRateInDto, InterestRateUIDto>();
            CreateMap<InterestRateOutDto, InterestRateUIDto>();

            CreateMap<GrainSaleSettlementItemViewModel, SettlementDto>();

            // The DTO's Settlements are filled only from the user's selected items, not from every
            // settlement on the view model. Each selected item is converted with the
            // GrainSaleSettlementItemViewModel-to-SettlementDto map declared above.
            CreateMap<GrainSaleSettlementTransactionViewModel, SettlementTransactionDto>()
                .ForMember(x => x.Settlements, opt => opt.MapFrom(src => src.SelectedGrainSaleSettlementItems));

            // ReverseMap registers both directions here, unlike the one-way maps above.
            CreateMap<HolidayDto, HolidayViewModel>().ReverseMap();
            CreateMap<SettlementDto, GrainSaleSettlementItemViewModel>();
            CreateMap<DivisionBalanceDto, DivisionBalanceItem>().ReverseMap();
            CreateMap<DivisionBankBalanceDto, DivisionBankBalanceItem>().ReverseMap();

            #region YieldProjection

            // One source DTO feeds two targets: the full view model and the base DTO. Each target
            // receives only the members whose names it shares with the source.
            CreateMap<FarmYieldProjectionOutDto, YieldProjectionViewModel>();
            CreateMap<FarmYieldProjectionOutDto, YieldProjectionBaseDto>();
            #endregion
        }
    }
}
