/*
 * Supplies only the column definitions for a Telerik grid whose rows are FarmOperatorItemViewModel
 * objects, so this component has to be placed inside that grid's column collection. It emits seven
 * GridColumn components, and their order here is the order they appear in. Each cell template
 * receives its row as object and casts it, so binding rows of another type throws
 * InvalidCastException at render time. Most cells read the wrapped Dto, while the primary flag
 * comes from the view model itself.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Parties.Components
{
    public class FarmOperatorsGridColumns : ComponentBase
    {
        /// <summary>
        /// The integer passed with each builder call is a fixed sequence number that Blazor's
        /// diffing uses to match frames between renders, so each must stay unique and constant
        /// within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<GridColumn>(0);
            __builder.AddAttribute(1, "Width", "220px");
            // A two-line header template is used instead of a Title because the cell stacks two
            // values; no Field is set, so the grid has no data field bound to this column.
            __builder.AddAttribute(2, "HeaderTemplate", (RenderFragment)(__builder2 =>
            {
                __builder2.AddMarkupContent(3, "<span>Account Name</span>\n        <br>\n        ");
                __builder2.AddMarkupContent(4, "<span>Account #</span>");
            }));
            __builder.AddAttribute(5, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                var item = ((FarmOperatorItemViewModel)context).Dto;
                // The route is relative, with no leading slash, so NavLink resolves it against the
                // app's base URI; an AccountId of 42 gives account/42/edit/review, and a null Farm
                // leaves that segment empty.
                var href = $"account/{item.Farm?.AccountId}/edit/review";
                __builder2.OpenComponent<NavLink>(6);
                __builder2.AddAttribute(7, "href", href);
                __builder2.AddAttribute(8, "class", "link");
                __builder2.AddAttribute(9, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(10, item.Farm?.Account?.ShortName);
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(11, "\n            <br>\n            ");
                __builder2.OpenElement(12, "span");
                __builder2.AddContent(13, item.Farm?.Account?.InternalId);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(14, "\n");
            __builder.OpenComponent<GridColumn>(15);
            __builder.AddAttribute(16, "Width", "220px");
            __builder.AddAttribute(17, "HeaderTemplate", (RenderFragment)(__builder2 =>
            {
                __builder2.AddMarkupContent(18, "<span>Farm Name</span>\n        <br>\n        ");
                __builder2.AddMarkupContent(19, "<span>Farm #</span>");
            }));
            __builder.AddAttribute(20, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                var item = ((FarmOperatorItemViewModel)context).Dto;
                // This is the same account route as the first column but ends at the farms step,
                // so both links open the same account on different pages.
                var href = $"account/{item.Farm?.AccountId}/edit/farms";
                __builder2.OpenComponent<NavLink>(21);
                __builder2.AddAttribute(22, "href", href);
                __builder2.AddAttribute(23, "class", "link");
                __builder2.AddAttribute(24, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(25, item.Farm?.ShortName);
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(26, "\n            <br>\n            ");
                __builder2.OpenElement(27, "span");
                __builder2.AddContent(28, item.Farm?.InternalId);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(29, "\n");
            __builder.OpenComponent<GridColumn>(30);
            __builder.AddAttribute(31, "Title", "Operator %");
            // The format fixes five decimal places, so 12.5 formats as 12.50000 wherever the grid
            // applies DisplayFormat.
            __builder.AddAttribute(32, "DisplayFormat", "{0:0.00000}");
            // Field and FieldType bind the column to OperatorPercent as a decimal for the grid's
            // sorting and filtering, while the Template below decides what each cell shows.
            __builder.AddAttribute(33, "Field", "OperatorPercent");
            __builder.AddAttribute(34, "FieldType", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(decimal))));
            __builder.AddAttribute(35, "Width", "200px");
            __builder.AddAttribute(36, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                __builder2.OpenElement(37, "span");
                __builder2.AddContent(38, ((FarmOperatorItemViewModel)context).Dto.OperatorPercent);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(39, "\n");
            __builder.OpenComponent<GridColumn>(40);
            __builder.AddAttribute(41, "Title", "Arrangement Code");
            // The grid reads Name from the nested ArrangementCode object along this dotted path,
            // and the cell shows both Name and Code, one per line.
            __builder.AddAttribute(42, "Field", "ArrangementCode.Name");
            __builder.AddAttribute(43, "FieldType", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(string))));
            __builder.AddAttribute(44, "Width", "220px");
            __builder.AddAttribute(45, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                var item = ((FarmOperatorItemViewModel)context).Dto;
                __builder2.OpenElement(46, "span");
                __builder2.AddContent(47, item.ArrangementCode?.Name);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(48, "\n            <br>\n            ");
                __builder2.OpenElement(49, "span");
                __builder2.AddContent(50, item.ArrangementCode?.Code);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(51, "\n");
            __builder.OpenComponent<GridColumn>(52);
            // No Field is bound, so the cell text comes only from the template.
            __builder.AddAttribute(53, "Title", "Auto Renewal");
            __builder.AddAttribute(54, "Width", "200px");
            __builder.AddAttribute(55, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                __builder2.OpenElement(56, "span");
                // AutomaticRenewable goes through the shared ToYesNo helper instead of being shown
                // raw.
                __builder2.AddContent(57, ((FarmOperatorItemViewModel)context).Dto.AutomaticRenewable.ToYesNo());
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(58, "\n");
            __builder.OpenComponent<GridColumn>(59);
            __builder.AddAttribute(60, "Title", "Primary Operator");
            __builder.AddAttribute(61, "Width", "200px");
            __builder.AddAttribute(62, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                __builder2.OpenElement(63, "span");
                // Unlike the other columns, this value lives on the row view model and not on its
                // Dto.
                __builder2.AddContent(64, ((FarmOperatorItemViewModel)context).PrimaryOperator);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(65, "\n");
            __builder.OpenComponent<GridColumn>(66);
            __builder.AddAttribute(67, "Width", "42px");
            __builder.AddAttribute(68, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                var item = ((FarmOperatorItemViewModel)context).Dto;
                // Null and empty notes both leave the cell empty; only non-empty text draws the
                // icon, and the title attribute carries the full notes as a hover tooltip.
                if (!string.IsNullOrEmpty(item.Notes))
                {
                    __builder2.OpenElement(69, "div");
                    __builder2.AddAttribute(70, "class", "circle");
                    __builder2.OpenElement(71, "i");
                    __builder2.AddAttribute(72, "id", "operators-notes");
                    __builder2.AddAttribute(73, "class", "fa fa-info");
                    __builder2.AddAttribute(74, "aria-hidden", "true");
                    __builder2.AddAttribute(75, "title", item.Notes);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }));
            __builder.CloseComponent();
        }
    }
}
