/*
 * Renders a modal Telerik window where a lookup entry is picked from a drop-down, or left as "Add
 * new", then edited and saved. Picking an entry assigns SelectedLookup, whose setter raises
 * PropertyChanged. The component's own handler then copies that entry's Id, Name, Code and Enabled
 * into the form fields and switches ActionName between "Add" and "Edit". SaveOrEdit sends those
 * fields to LookupService as an update or an add, chosen by ActionName; on success it hides the
 * window, resets the fields and invokes LookupChanged. Cancel, the title-bar close and an overlay
 * click reset the fields through SetDefault and then invoke LookupChanged with false.
 */
namespace LorvoVel.BlazorWasm.Features.SystemTables.Components;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

public class BasicLookupModal : ComponentBase, System.ComponentModel.INotifyPropertyChanged
{
    [Inject]
    protected IErrorHandlerAccessor ErrorHandlerAccessor { get; set; }
    [Inject]
    public LookupService LookupService { get; set; }
    [Parameter]
    public virtual IEnumerable<LookupWithEnableDto> Lookup { get; set; }
    [Parameter]
    public string LookupType { get; set; }
    [Parameter]
    public string LookupName { get; set; }
    [Parameter]
    public LookupWithEnableDto Dto { get; set; }
    [Parameter]
    public bool IsModalVisible { get; set; } = true;
    [Parameter]
    public EventCallback<bool> LookupChanged { get; set; }

    /// <summary>
    /// Null means add mode. It is sent as the key in LookupInDto and shown read-only in the form.
    /// </summary>
    public int? Id { get; set; }
    public string Name { get; set; }
    public bool Enabled { get; set; } // non nullable is required for a checkbox    
    /// <summary>
    /// Picks the branch in SaveOrEdit and is the save button's text; only OnChangeLookup changes
    /// it.
    /// </summary>
    public string ActionName { get; set; } = "Add";
    public string Code { get; set; } = string.Empty;

    private int _selectedLookup;
    /// <summary>
    /// Bound to the drop-down value, where the int default 0 is shown as "Add new". Every
    /// assignment, even of the same value, raises PropertyChanged and so reloads all form fields.
    /// </summary>
    public int SelectedLookup
    {
        get => _selectedLookup;
        set
        {
            _selectedLookup = value;
            OnPropertyChanged();
        }
    }

    #region INotifyPropertyChanged event
    /// <summary>
    /// Subscribing to its own event makes each SelectedLookup assignment run OnChangeLookup
    /// synchronously, before the setter returns.
    /// </summary>
    public BasicLookupModal()
    {
        PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedHandler);
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    private void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(SelectedLookup))
            OnChangeLookup();
    }
    #endregion

    /// <summary>
    /// Example, assuming no entry has Id 0: with Lookup holding {Id 7, Name "Active", Code "A",
    /// Enabled false}, selecting 7 gives Id 7, Name "Active", Code "A", Enabled false and
    /// ActionName "Edit". Selecting "Add new" (0) finds nothing, so Id, Name and Code become null,
    /// ActionName becomes "Add" and Enabled becomes true.
    /// </summary>
    private void OnChangeLookup()
    {
        var dto = Lookup.FirstOrDefault(x => x.Id == SelectedLookup);
        var name = dto?.Name;

        Id = SelectedLookup == default ? null : SelectedLookup;
        Name = Id == 0 ? "" : name;
        ActionName = Id == null ? "Add" : "Edit";
        Code = dto?.Code;
        // With no matching entry Enabled falls back to true, so a new entry chosen from the
        // drop-down starts enabled.
        Enabled = dto?.Enabled ?? true;
    }

    /// <summary>
    /// Assigning SelectedLookup first runs OnChangeLookup, which sets ActionName to "Add". The
    /// lines after it then overwrite the other fields, so after a reset Enabled is false, not the
    /// true that choosing "Add new" gives.
    /// </summary>
    protected virtual void SetDefault()
    {
        SelectedLookup = default;
        Id = null;
        Name = string.Empty;
        Code = string.Empty;
        Enabled = false;
    }

    protected virtual LookupData CreateLookupData()
    {
        return new LookupData
        {
            Name = Name,
            Code = Code,
            Enabled = Enabled,
        };
    }

    /// <summary>
    /// The DTO is built from the fields before any reset, so it carries the values on screen. On
    /// failure nothing is reset and the window stays open with the user's input.
    /// </summary>
    public virtual async Task SaveOrEdit()
    {
        var upsertDto = new LookupInDto(Id, LookupType, CreateLookupData());
        bool result = false;

        if (ActionName == "Edit")
        {
            if (await LookupService.UpdateLookupAsync(upsertDto))
            {
                ErrorHandlerAccessor.ErrorHandler?.ShowSuccessMessage("Values Updated");
                result = true;
            }
        }
        else
        {
            var lookupId = await LookupService.AddLookupAsync(upsertDto);
            if (lookupId != null)
            {
                ErrorHandlerAccessor.ErrorHandler?.ShowSuccessMessage("Values Added");
                result = true;
            }
        }

        if (result)
        {
            // The form is hidden and cleared first, and only then is the parent told, with false.
            await OnVisibleChange(false);
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per source position so Blazor's diff can match frames between
    /// renders. They must stay unique and constant when this markup is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddAttribute(1, "Modal", true);
        builder.AddAttribute(2, "CloseOnOverlayClick", true);
        builder.AddAttribute(3, "Width", "450px");
        builder.AddAttribute(4, "Centered", true);
        builder.AddAttribute(5, "Draggable", false);
        builder.AddAttribute(6, "Resizable", false);
        builder.AddAttribute(7, "Height", "450px");
        builder.AddAttribute(8, "Visible", IsModalVisible);
        // The window's close action and overlay click arrive here through OnVisibleChange, which
        // also clears the form and tells the parent.
        builder.AddAttribute(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnVisibleChange));
        builder.AddAttribute(10, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(11, "System Table")));
        builder.AddAttribute(12, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(13);
            actions.AddAttribute(14, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddAttribute(15, "WindowContent", (RenderFragment)BuildWindowContent);
        builder.CloseComponent();
    }

    private void BuildWindowContent(RenderTreeBuilder content)
    {
        content.OpenElement(16, "div");
        content.AddAttribute(17, "class", "modal-form-content");

        content.OpenElement(18, "label");
        content.AddAttribute(19, "class", "k-label k-form-label mt-3");
        content.AddAttribute(20, "for", "type");
        content.AddContent(21, LookupName);
        content.CloseElement();

        // ValueChanged assigns SelectedLookup, whose setter then fills Id, Name, Code, Enabled and
        // ActionName.
        content.OpenComponent<TelerikDropDownList<LookupWithEnableDto, int>>(23);
        content.AddAttribute(24, "Data", Lookup);
        content.AddAttribute(25, "DefaultText", "Add new");
        content.AddAttribute(26, "TextField", "Name");
        content.AddAttribute(27, "ValueField", "Id");
        content.AddAttribute(28, "Id", "type");
        content.AddAttribute(29, "Value", SelectedLookup);
        content.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int>(this, value => SelectedLookup = value));
        content.AddAttribute(31, "ValueExpression", (Expression<Func<int>>)(() => SelectedLookup));
        content.AddAttribute(32, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(33);
            settings.AddAttribute(34, "Height", "auto");
            settings.CloseComponent();
        }));
        content.CloseComponent();

        content.AddMarkupContent(36, "<label class=\"k-label k-form-label mt-3\" for=\"Id\" Enabled=\"false\">Id</label>");
        // Disabled, so Id is only displayed; it changes only through the drop-down or a reset.
        content.OpenComponent<TelerikNumericTextBox<int?>>(37);
        content.AddAttribute(38, "Id", "Id");
        content.AddAttribute(39, "Enabled", false);
        content.AddAttribute(40, "Value", Id);
        content.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Id = value));
        content.AddAttribute(42, "ValueExpression", (Expression<Func<int?>>)(() => Id));
        content.CloseComponent();

        content.AddMarkupContent(44, "<label class=\"k-label k-form-label mt-3\" for=\"Name\">Name</label>");
        content.OpenComponent<TelerikTextBox>(45);
        content.AddAttribute(46, "Id", "Name");
        content.AddAttribute(47, "Value", Name);
        content.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Name = value));
        content.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => Name));
        content.CloseComponent();

        content.OpenElement(51, "div");
        content.AddAttribute(52, "class", "mt-3");
        content.OpenComponent<TelerikCheckBox<bool>>(53);
        content.AddAttribute(54, "Id", "Enabled");
        content.AddAttribute(55, "Value", Enabled);
        content.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Enabled = value));
        content.AddAttribute(57, "ValueExpression", (Expression<Func<bool>>)(() => Enabled));
        content.CloseComponent();
        content.AddMarkupContent(59, "<label class=\"k-checkbox-label\" for=\"Enabled\">Enabled</label>");
        content.CloseElement();

        content.CloseElement();

        content.OpenElement(61, "div");
        content.AddAttribute(62, "class", "modal-form-footer");

        // Cancel goes to OnClose, which resets and hides the form, and then invokes LookupChanged.
        content.OpenComponent<NavLink>(63);
        content.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
        content.AddAttribute(65, "class", "btn btn-link primary-link");
        content.AddAttribute(66, "ChildContent", (RenderFragment)(link => link.AddContent(67, "Cancel")));
        content.CloseComponent();

        content.OpenComponent<TelerikButton>(69);
        content.AddAttribute(70, "Rounded", "full");
        // The button text follows ActionName, so it reads "Add" or "Edit" to match the branch
        // SaveOrEdit will take.
        content.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveOrEdit));
        content.AddAttribute(72, "ThemeColor", "primary");
        content.AddAttribute(73, "ChildContent", (RenderFragment)(button => button.AddContent(74, ActionName)));
        content.CloseComponent();

        content.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Cancel path: the fields return to their reset state and the window hides; OnVisibleChange
    /// then tells the parent through LookupChanged.
    /// </summary>
    public async Task OnClose()
    {
        SetDefault();
        await OnVisibleChange(false);
    }

    /// <summary>
    /// Serves both the window's VisibleChanged and the component's own calls. Any visibility
    /// change, including to true, clears the form, StateHasChanged re-renders so the window
    /// receives the new Visible value, and the parent is told through LookupChanged.
    /// </summary>
    public async Task OnVisibleChange(bool visible)
    {
        IsModalVisible = visible;
        SetDefault();
        StateHasChanged();
        await LookupChanged.InvokeAsync(visible);
    }
}
