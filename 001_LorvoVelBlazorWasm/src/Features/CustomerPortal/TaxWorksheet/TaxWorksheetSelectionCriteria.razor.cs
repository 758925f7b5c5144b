/*
 * Renders a Telerik form where the user picks an account, an owner and a tax year before running a
 * report, with every input and button wired to an injected view model. The component keeps no
 * state of its own. The view model supplies the lists and holds the selected values, the
 * EditContext, the loading flag and the Cancel and RunReport handlers. OnInitializedAsync passes
 * StateHasChanged to the view model's InitializeAsync so it can ask for a re-render, and while
 * IsLoading is true only a centered loader is shown. The owner field is enabled only after an
 * account id above zero is set, and Run Report only when AccountOwnerSelected is true. The static
 * TypeInference helpers build the generic dropdowns and validation messages so their item and
 * value types come from the arguments.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.Shared.Dtos.AccountDtos;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet
{
    public class TaxWorksheetSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// Resolved from dependency injection; every value the form shows or edits is read from and
        /// written back to this one instance.
        /// </summary>
        [Inject] private CustomerPortalTaxWorksheetSelectionCriteriaViewModel ViewModel { get; set; }

        /// <summary>
        /// Rebuilds the whole UI on each render. The fixed integer passed with every builder call
        /// is a sequence number the renderer uses to match frames between renders, so each must
        /// stay unique within this method and unchanged.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The early return keeps the form, its validator and its buttons out of the tree while
            // loading. Because this branch only runs when IsLoading is true, the loader's Visible
            // attribute is always true here.
            if (ViewModel.IsLoading)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                __builder.OpenComponent<Telerik.Blazor.Components.TelerikLoader>(2);
                __builder.AddAttribute(3, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ViewModel.IsLoading));
                __builder.AddAttribute(4, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("lg"));
                __builder.CloseComponent();
                __builder.CloseElement();
                return;
            }
            // The form is given ViewModel.EditContext, so field changes and validation results are
            // tracked on the view model's context.
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikForm>(5);
            __builder.AddAttribute(6, "ButtonsLayout", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.FormButtonsLayout?>(Telerik.Blazor.FormButtonsLayout.Stretch)));
            __builder.AddAttribute(7, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(ViewModel));
            __builder.AddAttribute(8, "EditContext", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Forms.EditContext>(ViewModel.EditContext)));
            // FluentValidationValidator hooks FluentValidation rules into that EditContext. The
            // TelerikValidationMessage under each field shows the errors for the expression it is
            // given.
            __builder.AddAttribute(9, "FormValidation", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(10);
                __builder2.CloseComponent();
            }
            )
            );
            __builder.AddAttribute(11, "FormItems", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "modal-form-content");
                __builder2.OpenElement(14, "label");
                __builder2.AddAttribute(15, "class", "k-label k-form-label");
                // The heading text comes from ViewModel.Name.
                __builder2.AddContent(16, ViewModel.Name);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(17, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.FormGroup>(18);
                // The group has two columns, but each item below sets ColSpan 2, so every field
                // takes a full row.
                __builder2.AddAttribute(19, "Columns", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2)));
                __builder2.AddAttribute(20, "ColumnSpacing", "15px");
                __builder2.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(22);
                    __builder3.AddAttribute(23, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("AccountId"));
                    __builder3.AddAttribute(24, "ColSpan", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2)));
                    __builder3.AddAttribute(25, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>\n                        ");
                        // The account list shows AccountName for each item in ViewModel.Accounts,
                        // binds Id, and shows "(Select)" while nothing is chosen. ValueChanged
                        // writes the pick back to ViewModel.AccountId. The ValueExpression
                        // identifies that field to the EditContext so the validation message below
                        // matches it. A popup height of auto sizes the list to its items.
                        __Blazor.LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet.TaxWorksheetSelectionCriteria.TypeInference.CreateTelerikDropDownList_0<AccountOutDto, System.Int32>(__builder4, 27, 28, ViewModel.Accounts, 29, "(Select)", 30, "AccountName", 31, "Id", 32, ViewModel.AccountId, 33, Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.AccountId = __value, ViewModel.AccountId)), 34, () => ViewModel.AccountId, 35, (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Telerik.Blazor.Components.DropDownListPopupSettings>(36);
                            __builder5.AddAttribute(37, "Height", "auto");
                            __builder5.CloseComponent();
                        }
                    ));
                        __builder4.AddMarkupContent(38, "\n                        ");
                        // Uses the same () => ViewModel.AccountId expression as the dropdown's
                        // ValueExpression; a different expression would show errors for another
                        // field.
                        __Blazor.LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet.TaxWorksheetSelectionCriteria.TypeInference.CreateTelerikValidationMessage_1<System.Int32>(__builder4, 39, 40, () => ViewModel.AccountId);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(41, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(42);
                    __builder3.AddAttribute(43, "ColSpan", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2)));
                    __builder3.AddAttribute(44, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("OwnerId"));
                    // The owner field is disabled until an account id above zero is set. For
                    // example, with AccountId at the int default of 0, the owner list stays
                    // inactive.
                    __builder3.AddAttribute(45, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ViewModel.AccountId > 0));
                    __builder3.AddAttribute(46, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(47, "<label class=\"k-label k-form-label\" for=\"security\">Owner *</label>\n                        ");
                        // The owner list binds ViewModel.Owners by Name and Id and writes the
                        // choice to ViewModel.OwnerId; its Id "security" matches the label's for
                        // attribute. Unlike the account list, it passes no DefaultText.
                        __Blazor.LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet.TaxWorksheetSelectionCriteria.TypeInference.CreateTelerikDropDownList_2<AccountOwner, System.Int32>(__builder4, 48, 49, ViewModel.Owners, 50, "Name", 51, "Id", 52, "security", 53, ViewModel.OwnerId, 54, Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.OwnerId = __value, ViewModel.OwnerId)), 55, () => ViewModel.OwnerId, 56, (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Telerik.Blazor.Components.DropDownListPopupSettings>(57);
                            __builder5.AddAttribute(58, "Height", "auto");
                            __builder5.CloseComponent();
                        }
                    ));
                        __builder4.AddMarkupContent(59, "\n                        ");
                        __Blazor.LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet.TaxWorksheetSelectionCriteria.TypeInference.CreateTelerikValidationMessage_3<System.Int32>(__builder4, 60, 61, () => ViewModel.OwnerId);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(62, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(63);
                    __builder3.AddAttribute(64, "ColSpan", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2)));
                    __builder3.AddAttribute(65, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("TaxYear"));
                    __builder3.AddAttribute(66, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(67, "<label class=\"k-label k-form-label\" for=\"budgetYear\">Tax Year *</label>\n                        ");
                        // TaxYear is int?, so the box may be left empty and the value becomes
                        // null; Min 2000 and Max 2100 set the range the box allows.
                        __builder4.OpenComponent<Telerik.Blazor.Components.TelerikNumericTextBox<int?>>(68);
                        __builder4.AddAttribute(69, "Min", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(2000)));
                        __builder4.AddAttribute(70, "Max", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(2100)));
                        __builder4.AddAttribute(71, "Placeholder", " ");
                        // The Id budgetYear ties this input to the label's for attribute above.
                        __builder4.AddAttribute(72, "Id", "budgetYear");
                        __builder4.AddAttribute(73, "Value", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(ViewModel.TaxYear)));
                        // Every change, including clearing the box to null, is written back to
                        // ViewModel.TaxYear.
                        __builder4.AddAttribute(74, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.TaxYear = __value, ViewModel.TaxYear))));
                        __builder4.AddAttribute(75, "ValueExpression", (object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<int?>>>(() => ViewModel.TaxYear)));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(76, "\n                        ");
                        __Blazor.LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet.TaxWorksheetSelectionCriteria.TypeInference.CreateTelerikValidationMessage_4<int?>(__builder4, 77, 78, () => ViewModel.TaxYear);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            )
            );
            __builder.AddAttribute(79, "FormButtons", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(80, "div");
                __builder2.AddAttribute(81, "class", "modal-form-footer");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(82);
                // Both buttons use an EventCallback with this component as receiver, so after the
                // view model handler finishes, the component re-renders and reflects any change
                // the handler made.
                __builder2.AddAttribute(83, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
ViewModel.Cancel
                )));
                __builder2.AddAttribute(84, "Class", "primary-link");
                __builder2.AddAttribute(85, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(86, "Cancel");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(87, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(88);
                __builder2.AddAttribute(89, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
ViewModel.RunReport
                )));
                __builder2.AddAttribute(90, "Rounded", "full");
                __builder2.AddAttribute(91, "ThemeColor", "primary");
                // Run Report is clickable only when ViewModel.AccountOwnerSelected is true; the
                // tax year plays no part in this check here.
                __builder2.AddAttribute(92, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ViewModel.AccountOwnerSelected));
                __builder2.AddAttribute(93, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(94, "Run Report");
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            )
            );
            // Closes the TelerikForm opened above; each Open call needs its matching Close for the
            // render tree to stay well formed.
            __builder.CloseComponent();
        }

        /// <summary>
        /// Hands StateHasChanged to the view model so it can re-render this component, for example
        /// when loading ends. The first render can happen while InitializeAsync is still running,
        /// and that is when the IsLoading branch shows the loader.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync(StateHasChanged);
            await base.OnInitializedAsync();
        }
    }
}
namespace __Blazor.LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet.TaxWorksheetSelectionCriteria
{
    /// <summary>
    /// Static helpers that open a generic Telerik component and set its parameters. C# infers TItem
    /// and TValue from the list, value and expressions passed in, so no call site has to spell them
    /// out.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Used for the account list; it sets DefaultText in the second slot. Each value argument
        /// follows the sequence number it is added with, so the two must stay paired in order.
        /// </summary>
        public static void CreateTelerikDropDownList_0<TItem, TValue>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TItem> __arg0, int __seq1, System.String __arg1, int __seq2, System.String __arg2, int __seq3, System.String __arg3, int __seq4, TValue __arg4, int __seq5, Microsoft.AspNetCore.Components.EventCallback<TValue> __arg5, int __seq6, System.Linq.Expressions.Expression<System.Func<TValue>> __arg6, int __seq7, Microsoft.AspNetCore.Components.RenderFragment __arg7)
        {
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikDropDownList<TItem, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Data", __arg0);
        __builder.AddAttribute(__seq1, "DefaultText", __arg1);
        __builder.AddAttribute(__seq2, "TextField", __arg2);
        __builder.AddAttribute(__seq3, "ValueField", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.AddAttribute(__seq6, "ValueExpression", __arg6);
        __builder.AddAttribute(__seq7, "Popup", __arg7);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Opens a validation message whose For expression selects the field whose errors it shows;
        /// the _3 and _4 helpers do the same for OwnerId and TaxYear.
        /// </summary>
        public static void CreateTelerikValidationMessage_1<TValue>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, System.Linq.Expressions.Expression<System.Func<TValue>> __arg0)
        {
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikValidationMessage<TValue>>(seq);
        __builder.AddAttribute(__seq0, "For", __arg0);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Used for the owner list. It has the same shape as the account helper but sets TextField,
        /// ValueField and Id instead of DefaultText, TextField and ValueField, so call-site
        /// arguments must follow this order.
        /// </summary>
        public static void CreateTelerikDropDownList_2<TItem, TValue>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TItem> __arg0, int __seq1, System.String __arg1, int __seq2, System.String __arg2, int __seq3, System.String __arg3, int __seq4, TValue __arg4, int __seq5, Microsoft.AspNetCore.Components.EventCallback<TValue> __arg5, int __seq6, System.Linq.Expressions.Expression<System.Func<TValue>> __arg6, int __seq7, Microsoft.AspNetCore.Components.RenderFragment __arg7)
        {
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikDropDownList<TItem, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Data", __arg0);
        __builder.AddAttribute(__seq1, "TextField", __arg1);
        __builder.AddAttribute(__seq2, "ValueField", __arg2);
        __builder.AddAttribute(__seq3, "Id", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.AddAttribute(__seq6, "ValueExpression", __arg6);
        __builder.AddAttribute(__seq7, "Popup", __arg7);
        __builder.CloseComponent();
        }
        public static void CreateTelerikValidationMessage_3<TValue>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, System.Linq.Expressions.Expression<System.Func<TValue>> __arg0)
        {
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikValidationMessage<TValue>>(seq);
        __builder.AddAttribute(__seq0, "For", __arg0);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Called with int?, so the message for the nullable TaxYear field gets a TValue that
        /// matches its expression.
        /// </summary>
        public static void CreateTelerikValidationMessage_4<TValue>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, System.Linq.Expressions.Expression<System.Func<TValue>> __arg0)
        {
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikValidationMessage<TValue>>(seq);
        __builder.AddAttribute(__seq0, "For", __arg0);
        __builder.CloseComponent();
        }
    }
}
