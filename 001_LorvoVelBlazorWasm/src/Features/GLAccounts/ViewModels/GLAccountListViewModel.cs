/*
 * Drives the GL account list page. It supplies the grid's data by searching the GL account service
 * and opens an add or edit form view model on request. Each opened form gets CloseForm and the
 * grid's rebind as callbacks, so a successful save refreshes the grid and then hides or clears the
 * form. Changes to form visibility and each data read call StateHasChanged, which the page sets to
 * trigger re-rendering.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels
{
    public class GLAccountListViewModel
    {
        private readonly OrgService _orgService;
        private readonly LookupService _lookupService;
        private readonly IMapper _mapper;
        private readonly GLAccountService _glAccountService;

        /// <summary>Ctor.</summary>
        public GLAccountListViewModel(GLAccountService glAccountService,
            OrgService orgService, LookupService lookupService, IMapper mapper)
        {
            _glAccountService = glAccountService;
            _orgService = orgService;
            _lookupService = lookupService;
            _mapper = mapper;
            // Does nothing until the page supplies its re-render callback.
            StateHasChanged = () => { };
        }

        public NorroLin<GLAccountGridItemViewModel> Grid { get; set; }
        public bool HasActiveFilters { get; set; }
        /// <summary>
        /// Hands the private ReadItems to the grid as its read handler.
        /// </summary>
        public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;
        public Action StateHasChanged { get; set; }

        #region Add-Edit GLAccount fields
        public GLAccountAddOrEditViewModel GlAccountAddOrEditViewModel { get; private set; }

        private bool _isAddEditGlAccountFormVisible;

        /// <summary>
        /// Gets or sets whether the Add-Edit GLAccount form is visible.
        /// </summary>
        public bool IsAddEditGLAccountFormVisible {
            get => _isAddEditGlAccountFormVisible;
            set {
                // Setting the same value returns early and skips a needless re-render.
                if (_isAddEditGlAccountFormVisible == value) {
                    return;
                }
                _isAddEditGlAccountFormVisible = value;
                StateHasChanged();
            }
        }

        #endregion

        #region Utility Methods

        /// <summary />
        public void ClearAllFilters()
        {
            Grid?.ClearAllFilters();
        }

        /// <summary />
        public void ShowAddForm()
        {
            // A new view model is built on each open, so no state from an earlier form carries
            // over. Grid must already be set, since Grid.RebindAsync is read here.
            GlAccountAddOrEditViewModel = new GLAccountAddViewModel(_glAccountService, _orgService, _lookupService, _mapper) {
                Close = CloseForm,
                Rebind = Grid.RebindAsync
            };
            ShowForm();
        }

        /// <summary />
        public void ShowEditForm(GLAccountOutDto account)
        {
            GlAccountAddOrEditViewModel = new GLAccountEditViewModel(_glAccountService, _orgService, _lookupService, _mapper) {
                Close = CloseForm,
                Rebind = Grid.RebindAsync
            };
            // Copies the chosen account over the defaults that the constructor's Reset applied.
            GlAccountAddOrEditViewModel.UpdateFrom(account);
            ShowForm();
        }

        /// <summary>
        /// Shows Add-Edit form.
        /// </summary>
        public void ShowForm()
        {
            IsAddEditGLAccountFormVisible = true;
        }

        /// <summary>
        /// Closes Add-Edit form.
        /// </summary>
        public void CloseForm()
        {
            IsAddEditGLAccountFormVisible = false;
        }

        /// <summary />
        public async void OnItemEditAsync(object item)
        {
            // Items of any other type are ignored and no form opens.
            if (item is GLAccountGridItemViewModel viewModel)
                ShowEditForm(viewModel.Dto);
            await Task.CompletedTask;
        }

        /// <summary />
        private async Task ReadItems(GridReadEventArgs args)
        {
            var req = args.Request.ToSearchRequest();
            // True when the request carries at least one filter.
            HasActiveFilters = req.Filters != null && req.Filters.Any();

            var listResultDto = await _glAccountService.SearchAsync(req);
            if (listResultDto != null) {
                var gridItemViewModels = listResultDto.Items.Select(dto => new GLAccountGridItemViewModel(dto));
                args.Data = gridItemViewModels;
                args.Total = listResultDto.TotalItemCount;
            } else {
                args.Data = new List<GLAccountGridItemViewModel>();
                args.Total = 0;
            }
            StateHasChanged?.Invoke();
        }

        public async Task InitializeAsync()
        {
            await Task.CompletedTask;
        }

        #endregion
    }
}
