/*
 * Connects the form's view model to this component and handles focus and department events. On
 * initialization the view model receives the component's re-render callback and the close action,
 * so it can refresh or close the form itself. Each focus handler selects the text of one
 * description box through a JS helper.
 */
using LorvoVel.BlazorWasm.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction;

public partial class PatronageTransactionAdd
{
    [Inject] private JSHelper _jsHelper { get; set; } = null!;

    [Parameter] public ViewModels.PatronageTransactionAddViewModel ViewModel { get; set; } = null!;

    [Parameter, EditorRequired] public Action OnClose { get; set; } = null!;

    protected override void OnInitialized()
    {
        // ViewModel must already be set here, because this assignment dereferences it.
        ViewModel.StateHasChanged = StateHasChanged;
        ViewModel.OnClose = OnClose;

        base.OnInitialized();
    }

    /// <summary>
    /// The ids passed here must match the Id attributes on the description text areas, or the
    /// selection call targets no element.
    /// </summary>
    private async Task FocusInHandler10000(FocusEventArgs e) => await _jsHelper.SelectText("Description1");
    private async Task FocusInHandler15000(FocusEventArgs e) => await _jsHelper.SelectText("Description2");
    private async Task FocusInHandler31500(FocusEventArgs e) => await _jsHelper.SelectText("Description3");
    private async Task FocusInHandler31502(FocusEventArgs e) => await _jsHelper.SelectText("Description4");

    /// <summary>
    /// Passes the changed value together with the bound property name and the name of the
    /// Departments list to the shared helper.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId) => Shared.DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", nameof(ViewModel.Departments));
}
