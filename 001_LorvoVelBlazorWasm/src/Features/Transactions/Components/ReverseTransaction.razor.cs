/*
 * Shows a read-only summary of a transaction in a Telerik form, asks for confirmation, and offers
 * Cancel and Reverse buttons, with the render tree built by hand. OnInitializedAsync wraps the
 * view model in an EditContext and then awaits the view model's LoadAsync, passing this component
 * as its IView. The view model can then call UpdateView to make the component re-render once its
 * data changes. Each button hands its click straight to a view model method, so this class holds
 * no logic of its own beyond layout.
 */
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using Microsoft.AspNetCore.Components;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.FluentValidation;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Transactions.Components;

public class ReverseTransaction : ComponentBase, IView
{
    /// <summary>
    /// Stays null until OnInitializedAsync runs, and is then handed to the TelerikForm on every
    /// render.
    /// </summary>
    private EditContext? _editContext;

    /// <summary>
    /// Must be supplied by the parent, because `null!` gives no real default and the EditContext
    /// constructor throws on a null model.
    /// </summary>
    [Parameter] public ReverseTransactionViewModel ViewModel { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        // Built before the await, so the first render, which can happen while LoadAsync is still
        // pending, already has a context for the form.
        _editContext = new EditContext(ViewModel);
        // Passing `this` lets the view model push later state changes back through UpdateView.
        await ViewModel.LoadAsync(this);
    }

    public void UpdateView()
    {
        // Asks Blazor to schedule a re-render, so fields bound to the view model show values
        // changed outside a UI event.
        StateHasChanged();
    }

    /// <summary>
    /// The sequence numbers are fixed constants that Blazor's diff uses to match frames between
    /// renders, so any new frame needs its own unique number rather than a shifted range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        // Cast to object because the form's Model parameter is untyped.
        builder.AddAttribute(1, "Model", (object)ViewModel);
        builder.AddAttribute(2, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(3, "EditContext", _editContext);
        builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
        {
            // Finds the model's FluentValidation validator through the EditContext the form
            // cascades.
            validation.OpenComponent<FluentValidationValidator>(5);
            validation.CloseComponent();
        }));
        builder.AddAttribute(6, "FormItems", (RenderFragment)(items =>
        {
            items.OpenElement(7, "div");
            items.AddAttribute(8, "class", "modal-form-content");
            items.OpenComponent<FormGroup>(9);
            // With two columns and every item spanning both, each field sits on its own full-width
            // row.
            items.AddAttribute(10, "Columns", 2);
            items.AddAttribute(11, "ColumnSpacing", "15px");
            items.AddAttribute(12, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(13);
                group.AddAttribute(14, "ColSpan", 2);
                // Field is resolved by name on the view model at runtime, so renaming the property
                // breaks this binding without a compile error.
                group.AddAttribute(15, "Field", "Department");
                group.AddAttribute(16, "LabelText", "Department");
                // Disabled, so the field only displays the loaded value and the user cannot edit
                // it.
                group.AddAttribute(17, "Enabled", false);
                group.CloseComponent();
                group.AddMarkupContent(18, "\n                ");

                group.OpenComponent<FormItem>(19);
                group.AddAttribute(20, "ColSpan", 2);
                group.AddAttribute(21, "Field", "Sequence");
                group.AddAttribute(22, "LabelText", "Sequence Number");
                group.AddAttribute(23, "Enabled", false);
                group.CloseComponent();
                group.AddMarkupContent(24, "\n                ");

                group.OpenComponent<FormItem>(25);
                group.AddAttribute(26, "ColSpan", 2);
                group.AddAttribute(27, "Field", "DebitTotal");
                group.AddAttribute(28, "LabelText", "Debit Total");
                group.AddAttribute(29, "Enabled", false);
                group.CloseComponent();
                group.AddMarkupContent(30, "\n                ");

                group.OpenComponent<FormItem>(31);
                group.AddAttribute(32, "ColSpan", 2);
                group.AddAttribute(33, "Field", "CreditTotal");
                group.AddAttribute(34, "LabelText", "Credit Total");
                group.AddAttribute(35, "Enabled", false);
                group.CloseComponent();
                group.AddMarkupContent(36, "\n                ");

                group.OpenComponent<FormItem>(37);
                group.AddAttribute(38, "ColSpan", 2);
                group.AddAttribute(39, "Field", "NumberOfTransactions");
                group.AddAttribute(40, "LabelText", "Number Of Transactions");
                group.AddAttribute(41, "Enabled", false);
                group.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(42, "\n            ");
            items.OpenElement(43, "div");
            items.AddMarkupContent(44, "<br>\n                ");
            // AddContent writes the text as encoded text, not as markup.
            items.AddContent(45, ViewModel.AreUSureWantToReverseText);
            items.CloseElement();
            items.CloseElement();
        }));
        builder.AddAttribute(46, "FormButtons", (RenderFragment)(buttons =>
        {
            buttons.OpenElement(47, "div");
            buttons.AddAttribute(48, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(49);
            // Creating the callback with `this` as receiver makes Blazor re-render this component
            // after Cancel returns.
            buttons.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            buttons.AddAttribute(51, "Class", "primary-link");
            buttons.AddAttribute(52, "ChildContent", (RenderFragment)(content => content.AddContent(53, "Cancel")));
            buttons.CloseComponent();
            buttons.AddMarkupContent(54, "\n            ");

            buttons.OpenComponent<TelerikButton>(55);
            // Because the callback targets this component, it re-renders once ReverseAsync's task
            // completes.
            buttons.AddAttribute(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ReverseAsync));
            buttons.AddAttribute(57, "Rounded", "full");
            buttons.AddAttribute(58, "Class", "primary-transparent");
            buttons.AddAttribute(59, "ChildContent", (RenderFragment)(content => content.AddContent(60, "Reverse")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }));
        builder.CloseComponent();
    }
}
