/*
 * Supplies the four column definitions for a Telerik grid whose rows are
 * InterestedPartyGridItemViewModel objects, and must be placed inside that grid's column
 * collection. The templated cells cast their object context to that view model. They read the
 * wrapped Dto for the account link and the notes, and read the party type from the view model
 * itself. The account link goes to the account's review page by AccountId.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Parties.Components
{
    public class InterestedPartiesGridColumns : ComponentBase
    {
        /// <summary>
        /// The numbers passed to each builder call are fixed sequence numbers used by Blazor's
        /// render diffing, and they stay unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<GridColumn>(0);
            __builder.AddAttribute(1, "Title", "Party ID");
            // No Template is given, so the grid shows the value it reads at the dotted path Dto.Id
            // on each row, and sorting and filtering use that same path.
            __builder.AddAttribute(2, "Field", "Dto.Id");
            __builder.AddAttribute(3, "Width", "220px");
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\n");
            __builder.OpenComponent<GridColumn>(5);
            // This is the widest column and holds the account link above the account's internal
            // id.
            __builder.AddAttribute(6, "Width", "640px");
            __builder.AddAttribute(7, "HeaderTemplate", (RenderFragment)(__builder2 =>
            {
                __builder2.AddMarkupContent(8, "<span>Account Name</span>\n        <br>\n        ");
                __builder2.AddMarkupContent(9, "<span>Account #</span>");
            }));
            __builder.AddAttribute(10, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                var item = ((InterestedPartyGridItemViewModel)context).Dto;
                // An AccountId of 7 gives account/7/edit/review, which NavLink resolves against
                // the base URI.
                var href = $"account/{item.AccountId}/edit/review";
                __builder2.OpenComponent<NavLink>(11);
                __builder2.AddAttribute(12, "href", href);
                __builder2.AddAttribute(13, "class", "link");
                __builder2.AddAttribute(14, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(15, item.Account.ShortName);
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(16, "\n            <br>\n            ");
                __builder2.OpenElement(17, "span");
                __builder2.AddContent(18, item.Account.InternalId);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(19, "\n");
            __builder.OpenComponent<GridColumn>(20);
            __builder.AddAttribute(21, "Title", "Interested Party Type");
            // The column is bound to the nested Type.Name path for sorting and filtering; the
            // null-conditional in the template renders an empty span when a row has no Type.
            __builder.AddAttribute(22, "Field", "Type.Name");
            __builder.AddAttribute(23, "FieldType", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(string))));
            __builder.AddAttribute(24, "Width", "420px");
            __builder.AddAttribute(25, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                __builder2.OpenElement(26, "span");
                __builder2.AddContent(27, ((InterestedPartyGridItemViewModel)context).Type?.Name);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(28, "\n");
            __builder.OpenComponent<GridColumn>(29);
            __builder.AddAttribute(30, "Width", "42px");
            __builder.AddAttribute(31, "Template", (RenderFragment<object>)(context => __builder2 =>
            {
                var item = ((InterestedPartyGridItemViewModel)context).Dto;
                // Only non-empty notes draw the info icon, whose title attribute shows the full
                // notes on hover; otherwise the cell stays empty.
                if (!string.IsNullOrEmpty(item.Notes))
                {
                    __builder2.OpenElement(32, "div");
                    __builder2.AddAttribute(33, "class", "circle");
                    __builder2.OpenElement(34, "i");
                    __builder2.AddAttribute(35, "id", "interested-party-notes");
                    __builder2.AddAttribute(36, "class", "fa fa-info");
                    __builder2.AddAttribute(37, "aria-hidden", "true");
                    __builder2.AddAttribute(38, "title", item.Notes);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }));
            __builder.CloseComponent();
        }
    }
}
