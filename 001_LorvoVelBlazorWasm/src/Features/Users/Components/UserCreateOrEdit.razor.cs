/*
 * Renders the create/edit user form as a Telerik form built directly with RenderTreeBuilder calls,
 * bound to the UserCreateOrEditViewModel passed in as a parameter. On initialization it builds an
 * EditContext over the view model, gives the view model its StateHasChanged delegate, passes
 * itself in as the IEditableView and then awaits the view model's load. Rendering flows from
 * BuildRenderTree into BuildFormItems and BuildFormGroupItems, which attach one template method
 * per field. Editor callbacks write straight into the view model or its Dto, and the footer
 * buttons call the view model's Cancel and save methods. Which fields and buttons appear depends
 * on IsUserCustomerPortal, CanEditParty and IsEdit, read again on every render.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Users.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.UserGroup;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Users.Components
{
    /// <summary>
    /// Acts both as a Blazor component and as the view the view model talks back to through
    /// IEditableView: UpdateView, CreateNewValidationContext and Validate.
    /// </summary>
    public class UserCreateOrEdit : ComponentBase, IEditableView<UserCreateOrEditViewModel>
    {
        /// <summary>
        /// The same attribute string is also written inside every markup literal below. If it
        /// changes here, the literals must change with it, or those labels no longer carry the same
        /// attribute as the surrounding elements.
        /// </summary>
        private const string ScopeAttribute = "b-c18x15qrty";

        [Inject] private UsersViewModelFactory UserViewModelFactory { get; set; }

        /// <summary>
        /// Must be set before initialization, because OnInitializedAsync dereferences it straight
        /// away.
        /// </summary>
        [Parameter]
        public UserCreateOrEditViewModel ViewModel { get; set; }

        /// <summary>
        /// Passed to the TelerikForm on every render, so a replacement made through
        /// CreateNewValidationContext reaches the form on the next render.
        /// </summary>
        public EditContext EditContext { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The EditContext is created before the await. Blazor can render once the first await
            // yields, and the form needs a context at that point.
            EditContext = new EditContext(ViewModel);
            // Gives the view model a way to ask this component to re-render without holding a
            // reference to ComponentBase.
            ViewModel.StateHasChanged = StateHasChanged;

            // The component passes itself as the IEditableView, so the view model can call
            // UpdateView, Validate and CreateNewValidationContext during and after loading.
            await ViewModel.OnLoadAsync(this);
        }

        public void UpdateView()
        {
            StateHasChanged();
        }

        /// <summary>
        /// Only swaps the context. Nothing re-renders here, so the form keeps the old context until
        /// UpdateView or another render runs. Validation state tracked by the old context does not
        /// carry over to the new one.
        /// </summary>
        public void CreateNewValidationContext(UserCreateOrEditViewModel viewModel)
        {
            EditContext = new EditContext(viewModel);
        }

        /// <summary>
        /// Runs every validator attached to the current EditContext, here the
        /// FluentValidationValidator placed in FormValidation. It returns true only when no
        /// validation messages remain.
        /// </summary>
        public bool Validate() => EditContext.Validate();

        public void OnDepartmentDropDownChange(object valueId)
        {
            // nameof yields only the last member name, so the helper receives the view model, the
            // chosen value and the strings "DepartmentId" and "Departments".
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.Dto.DepartmentId), nameof(ViewModel.Departments));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikForm>(0);
            builder.AddAttribute(1, "Model", ViewModel);
            builder.AddAttribute(2, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            builder.AddAttribute(3, "EditContext", EditContext);
            // Supplying a validator component makes the form validate through FluentValidation
            // rules for the model instead of data annotations.
            builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(0);
                validation.CloseComponent();
            }));
            builder.AddAttribute(5, "FormItems", (RenderFragment)BuildFormItems);
            builder.AddAttribute(6, "FormButtons", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Sequence numbers in each builder method are local to that method's RenderFragment. Each
        /// method can therefore number from 0 without clashing with the others.
        /// </summary>
        private void BuildFormItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-content");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<FormGroup>(3);
            // Six grid columns. Last Name (span 5) and Initials (span 1) add up to 6 and share a
            // row, while every other item spans all 6 and takes a full row.
            builder.AddAttribute(4, "Columns", 6);
            builder.AddAttribute(5, "ColumnSpacing", "15px");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildFormGroupItems);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildFormGroupItems(RenderTreeBuilder builder)
        {
            // Items with a Template render that markup in place of the form's default editor.
            // Items without one let TelerikForm generate an editor for the property path given in
            // Field.
            builder.OpenComponent<FormItem>(0);
            builder.AddAttribute(1, "ColSpan", 6);
            builder.AddAttribute(2, "Field", "UserGroupId");
            builder.AddAttribute(3, "Template", (RenderFragment)BuildUserGroupTemplate);
            builder.CloseComponent();

            // The conditional items keep their fixed sequence numbers, 4 to 7 here and 23 to 27
            // below, whether or not they render. Later items stay at 8 and up, so the diff matches
            // them correctly when IsUserCustomerPortal flips.
            if (ViewModel.IsUserCustomerPortal)
            {
                builder.OpenComponent<FormItem>(4);
                builder.AddAttribute(5, "ColSpan", 6);
                builder.AddAttribute(6, "Field", "SelectedPartyId");
                builder.AddAttribute(7, "Template", (RenderFragment)BuildPartyTemplate);
                builder.CloseComponent();
            }

            builder.OpenComponent<FormItem>(8);
            builder.AddAttribute(9, "ColSpan", 6);
            builder.AddAttribute(10, "Field", "Dto.FirstName");
            builder.AddAttribute(11, "LabelText", "First Name *");
            // CanEditParty is read on every render, so the person-detail fields lock or unlock as
            // soon as the view model changes it and the view re-renders. Email has no such flag
            // and stays editable.
            builder.AddAttribute(12, "Enabled", ViewModel.CanEditParty);
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(13);
            builder.AddAttribute(14, "ColSpan", 5);
            builder.AddAttribute(15, "Field", "Dto.LastName");
            builder.AddAttribute(16, "LabelText", "Last Name *");
            builder.AddAttribute(17, "Enabled", ViewModel.CanEditParty);
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(18);
            builder.AddAttribute(19, "ColSpan", 1);
            builder.AddAttribute(20, "Field", "Dto.Initials");
            builder.AddAttribute(21, "Enabled", ViewModel.CanEditParty);
            builder.AddAttribute(22, "Template", (RenderFragment)BuildInitialsTemplate);
            builder.CloseComponent();

            if (ViewModel.IsUserCustomerPortal)
            {
                builder.OpenComponent<FormItem>(23);
                builder.AddAttribute(24, "ColSpan", 6);
                builder.AddAttribute(25, "Field", "Dto.OrganizationName");
                builder.AddAttribute(26, "LabelText", "Entity");
                builder.AddAttribute(27, "Enabled", ViewModel.CanEditParty);
                builder.CloseComponent();
            }

            builder.OpenComponent<FormItem>(28);
            builder.AddAttribute(29, "ColSpan", 6);
            builder.AddAttribute(30, "Field", "Dto.Email");
            builder.AddAttribute(31, "LabelText", "Email *");
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(32);
            builder.AddAttribute(33, "ColSpan", 6);
            builder.AddAttribute(34, "Field", "Dto.DisplayName");
            builder.AddAttribute(35, "LabelText", "Display Name");
            builder.AddAttribute(36, "Enabled", ViewModel.CanEditParty);
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(37);
            builder.AddAttribute(38, "ColSpan", 6);
            builder.AddAttribute(39, "Field", "Dto.Phone");
            builder.AddAttribute(40, "Template", (RenderFragment)BuildPhoneTemplate);
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(41);
            builder.AddAttribute(42, "ColSpan", 6);
            builder.AddAttribute(43, "Field", "Dto.DepartmentId");
            builder.AddAttribute(44, "Template", (RenderFragment)BuildDepartmentTemplate);
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(45);
            builder.AddAttribute(46, "ColSpan", 6);
            builder.AddAttribute(47, "Field", "Dto.IsEnabled");
            builder.AddAttribute(48, "Template", (RenderFragment)BuildIsEnabledTemplate);
            builder.CloseComponent();
        }

        private void BuildUserGroupTemplate(RenderTreeBuilder builder)
        {
            // The label's for attribute matches the dropdown's Id "userGroup", which ties the
            // label to the control. Each template below pairs its label and editor the same way.
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"userGroup\" b-c18x15qrty>User Group *</label>\n                        ");
            builder.OpenComponent<TelerikDropDownList<UserGroupDto, int>>(1);
            builder.AddAttribute(2, "Data", ViewModel.UserGroups);
            builder.AddAttribute(3, "TextField", "Name");
            builder.AddAttribute(4, "ValueField", "Id");
            builder.AddAttribute(5, "Id", "userGroup");
            builder.AddAttribute(6, "Value", ViewModel.UserGroupId);
            // Passing this as the receiver makes the component re-render after the callback has
            // written the new value into the view model.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<int>(this, (Action<int>)(value => ViewModel.UserGroupId = value)));
            // ValueExpression lets the dropdown build a FieldIdentifier against the EditContext,
            // so edits raise field-changed notifications and validation styling applies.
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.UserGroupId));
            // The same template serves both the open list and the closed value. For example, a
            // group with Id 3 and Name "Admins" shows as "3 Admins" in both places.
            builder.AddAttribute(9, "ItemTemplate", IdNameTemplate<UserGroupDto>(item => item.Id, item => item.Name));
            builder.AddAttribute(10, "ValueTemplate", IdNameTemplate<UserGroupDto>(item => item.Id, item => item.Name));
            builder.AddAttribute(11, "DropDownListSettings", (RenderFragment)BuildAutoHeightPopupSettings);
            builder.CloseComponent();
            // The message is keyed to ViewModel.Dto.UserGroupId. It shows errors the EditContext
            // holds for that exact field.
            AddValidationMessage(builder, 12, () => ViewModel.Dto.UserGroupId);
        }

        private void BuildPartyTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"party-autocomplete\" b-c18x15qrty>Party *</label>\n                            ");
            builder.OpenComponent<Autocomplete>(1);
            // The route string is passed to Autocomplete unchanged. The only link back to the form
            // is the selected id written into SelectedPartyId.
            builder.AddAttribute(2, "RouteEntity", "namedparty/customer-portal");
            builder.AddAttribute(3, "Id", "party-autocomplete");
            builder.AddAttribute(4, "SelectedId", ViewModel.SelectedPartyId);
            builder.AddAttribute(5, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, (Action<int>)(value => ViewModel.SelectedPartyId = value)));
            builder.CloseComponent();
            // The message is keyed to SelectedPartyId on the view model itself, not on the Dto, so
            // the validator must report errors against that member for them to appear here.
            AddValidationMessage(builder, 6, () => ViewModel.SelectedPartyId);
        }

        private void BuildInitialsTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"initials\" b-c18x15qrty>Initials </label>\n                        ");
            builder.OpenComponent<TelerikTextBox>(1);
            builder.AddAttribute(2, "Id", "initials");
            builder.AddAttribute(3, "Value", ViewModel.Dto.Initials);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => ViewModel.Dto.Initials = value)));
            builder.AddAttribute(5, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.Dto.Initials));
            builder.CloseComponent();
            AddValidationMessage(builder, 6, () => ViewModel.Dto.Initials);
        }

        private void BuildPhoneTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"mobile-phone\" b-c18x15qrty>Mobile Phone</label>\n                        ");
            builder.OpenComponent<TelerikMaskedTextBox>(1);
            // The mask comes from StringExtension.PhoneMask, so any change to the accepted phone
            // format belongs there and not here.
            builder.AddAttribute(2, "Mask", StringExtension.PhoneMask);
            builder.AddAttribute(3, "Id", "mobile-phone");
            builder.AddAttribute(4, "Value", ViewModel.Dto.Phone);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => ViewModel.Dto.Phone = value)));
            builder.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.Dto.Phone));
            builder.CloseComponent();
            AddValidationMessage(builder, 7, () => ViewModel.Dto.Phone);
        }

        private void BuildDepartmentTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\" b-c18x15qrty>Department *</label>\n                        ");
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(1);
            builder.AddAttribute(2, "Data", ViewModel.Departments);
            builder.AddAttribute(3, "TextField", "Name");
            builder.AddAttribute(4, "ValueField", "Id");
            // OnChange fires once a selection is committed and hands the raw value as object to
            // OnDepartmentDropDownChange. ValueChanged, by contrast, writes Dto.DepartmentId on
            // each change.
            builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            // The same helper also decides how each department item renders, working together with
            // its OnDropDownChange handling.
            builder.AddAttribute(6, "OnItemRender", (Action<DropDownListItemRenderEventArgs<BankDto>>)DropDownDisableHelper.OnDropDownItemRender<BankDto>);
            builder.AddAttribute(7, "Id", "department");
            builder.AddAttribute(8, "Value", ViewModel.Dto.DepartmentId);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int>(this, (Action<int>)(value => ViewModel.Dto.DepartmentId = value)));
            builder.AddAttribute(10, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.Dto.DepartmentId));
            builder.AddAttribute(11, "ItemTemplate", IdNameTemplate<BankDto>(item => item.Id, item => item.Name));
            builder.AddAttribute(12, "ValueTemplate", IdNameTemplate<BankDto>(item => item.Id, item => item.Name));
            builder.AddAttribute(13, "DropDownListSettings", (RenderFragment)BuildAutoHeightPopupSettings);
            builder.CloseComponent();
            AddValidationMessage(builder, 14, () => ViewModel.Dto.DepartmentId);
        }

        private void BuildIsEnabledTemplate(RenderTreeBuilder builder)
        {
            // The checkbox writes Dto.IsEnabled directly. Its label follows it, and the label's
            // for="isEnabled" matches the Id, so clicking the label toggles the box.
            builder.OpenComponent<TelerikCheckBox<bool>>(0);
            builder.AddAttribute(1, "Id", "isEnabled");
            builder.AddAttribute(2, "Value", ViewModel.Dto.IsEnabled);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(value => ViewModel.Dto.IsEnabled = value)));
            builder.AddAttribute(4, "ValueExpression", (Expression<Func<bool>>)(() => ViewModel.Dto.IsEnabled));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\n                        ");
            builder.AddMarkupContent(6, "<label class=\"k-checkbox-label\" for=\"isEnabled\" b-c18x15qrty>Is Active</label>");
        }

        /// <summary>
        /// In create mode the footer shows Cancel, Save and Close, and Save and Add Another. In
        /// edit mode it shows Cancel and Save Changes. Both save buttons call SaveAndCloseAsync and
        /// differ only in styling and text.
        /// </summary>
        private void BuildFormButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-footer");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenComponent<TelerikButton>(3);
            // Binding the view model method as an EventCallback with this as receiver makes the
            // component re-render once the handler finishes, including after async handlers
            // complete.
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            builder.AddAttribute(5, "Class", "primary-link");
            builder.AddAttribute(6, "ChildContent", TextContent("Cancel"));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(7);
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
            // Hidden is driven by IsEdit, so exactly one of this button and the next is visible at
            // any time.
            builder.AddAttribute(9, "Hidden", ViewModel.IsEdit);
            builder.AddAttribute(10, "Rounded", "full");
            builder.AddAttribute(11, "Class", "primary-transparent");
            builder.AddAttribute(12, "ChildContent", TextContent("Save and Close"));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(13);
            builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
            builder.AddAttribute(15, "Hidden", !ViewModel.IsEdit);
            builder.AddAttribute(16, "ThemeColor", "primary");
            builder.AddAttribute(17, "ChildContent", TextContent("Save Changes"));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(18);
            builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndAnotherAsync));
            builder.AddAttribute(20, "Hidden", ViewModel.IsEdit);
            builder.AddAttribute(21, "Rounded", "full");
            builder.AddAttribute(22, "ThemeColor", "primary");
            builder.AddAttribute(23, "ChildContent", TextContent("Save and Add Another"));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives the inner elements their own sequence space starting at 0. Callers can
        /// then pass any free number, such as 12, 6, 7 or 14 above, without the inner numbers
        /// clashing with theirs.
        /// </summary>
        private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, "\n                        ");
            builder.OpenComponent<TelerikValidationMessage<TValue>>(1);
            // For takes the expression, not the value. The message component reads the field path
            // from it to look up that field's messages in the cascaded EditContext.
            builder.AddAttribute(2, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The popup height grows with the number of items instead of using a fixed height. Both
        /// dropdowns share this method.
        /// </summary>
        private static void BuildAutoHeightPopupSettings(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DropDownListPopupSettings>(0);
            builder.AddAttribute(1, "Height", "auto");
            builder.CloseComponent();
        }

        /// <summary>
        /// getId returns object, so numeric ids are boxed and rendered with AddContent's default
        /// text conversion. A single space separates id and name.
        /// </summary>
        private static RenderFragment<TItem> IdNameTemplate<TItem>(Func<TItem, object> getId, Func<TItem, string> getName) => item => builder =>
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, ScopeAttribute);
            builder.AddContent(2, getId(item));
            builder.AddContent(3, " ");
            builder.AddContent(4, getName(item));
            builder.CloseElement();
        };

        /// <summary>
        /// Wraps a plain string as ChildContent so the buttons can show text without separate
        /// markup methods.
        /// </summary>
        private static RenderFragment TextContent(string text) => builder => builder.AddContent(0, text);
    }
}
