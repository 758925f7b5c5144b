// Stand-in for the Blazored.FluentValidation package, written for this project: validates the cascaded
// EditContext's model with the FluentValidation validator registered for its type and reports the
// failures through a ValidationMessageStore.
using System.Collections;
using System.Reflection;
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    private EditContext _editContext;
    private ValidationMessageStore _messages;

    [CascadingParameter] private EditContext CurrentEditContext { get; set; }
    [Inject] private IServiceProvider ServiceProvider { get; set; }

    protected override void OnParametersSet()
    {
        if (CurrentEditContext == null)
            throw new InvalidOperationException($"{nameof(FluentValidationValidator)} needs a cascading EditContext, e.g. inside an EditForm.");
        if (CurrentEditContext == _editContext) return;
        Detach();
        _editContext = CurrentEditContext;
        _messages = new ValidationMessageStore(_editContext);
        _editContext.OnValidationRequested += OnValidationRequested;
        _editContext.OnFieldChanged += OnFieldChanged;
    }

    private void OnValidationRequested(object sender, ValidationRequestedEventArgs e) => Validate(null);

    private void OnFieldChanged(object sender, FieldChangedEventArgs e) => Validate(e.FieldIdentifier);

    // Whole model when field is null, else only the rules that reach the changed field. Rules that
    // finish at once (all but MustAsync calls that wait on a service) are reported before
    // EditContext.Validate() returns; the others when they finish.
    private void Validate(FieldIdentifier? field)
    {
        var model = _editContext.Model;
        // The validator of the model's type, or else of the nearest base type that has one.
        IValidator validator = null;
        for (var type = model.GetType(); type != null && validator == null; type = type.BaseType)
            validator = ServiceProvider.GetService(typeof(IValidator<>).MakeGenericType(type)) as IValidator;
        if (validator == null) return;
        IValidatorSelector selector = field is { } changed ? new FieldSelector(model, changed) : new DefaultValidatorSelector();
        var validation = validator.ValidateAsync(new ValidationContext<object>(model, new PropertyChain(), selector));
        if (validation.IsCompleted) Show(validation.Result, field);
        else _ = ShowLaterAsync(validation, field);
    }

    private async Task ShowLaterAsync(Task<ValidationResult> validation, FieldIdentifier? field)
    {
        try { Show(await validation, field); }
        catch (Exception ex) { await DispatchExceptionAsync(ex); }
    }

    private void Show(ValidationResult result, FieldIdentifier? field)
    {
        if (field is { } changed) _messages.Clear(changed);
        else _messages.Clear();
        foreach (var failure in result.Errors)
        {
            var failed = ToField(_editContext.Model, failure.PropertyName);
            if (field == null || failed.Equals(field.Value)) _messages.Add(failed, failure.ErrorMessage);
        }
        _editContext.NotifyValidationStateChanged();
    }

    // "Address.City" or "Items[0].Name" becomes the owning object and its property name, as
    // ValidationMessage For="() => Model.Address.City" identifies it; a path that names no property
    // stays on the model.
    private static FieldIdentifier ToField(object model, string path)
    {
        var parts = (path ?? "").Split('.');
        var owner = parts[..^1].Aggregate(model, (value, part) => value == null ? null : Step(value, part));
        var name = parts[^1].Split('[')[0];
        return owner != null && !owner.GetType().IsValueType && Property(owner.GetType(), name) != null
            ? new FieldIdentifier(owner, name)
            : new FieldIdentifier(model, path ?? "");
    }

    private static object ValueAt(object model, string path) =>
        path.Length == 0 ? model : path.Split('.').Aggregate(model, (value, part) => value == null ? null : Step(value, part));

    private static object Step(object value, string part)
    {
        var pieces = part.Split('[');
        var result = Property(value.GetType(), pieces[0])?.GetValue(value);
        foreach (var index in pieces.Skip(1))
            result = result is IEnumerable items && int.TryParse(index.TrimEnd(']'), out var i) ? items.Cast<object>().ElementAtOrDefault(i) : null;
        return result;
    }

    // Most derived first, so a property redeclared with `new` is not ambiguous.
    private static PropertyInfo Property(Type type, string name) =>
        type == null ? null
            : type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) ?? Property(type.BaseType, name);

    // Runs a rule when its path is the changed field, or when it leads to an object whose own rules
    // (child validators, collections, RuleFor(x => x).SetValidator) may reach the field.
    private sealed class FieldSelector(object model, FieldIdentifier field) : IValidatorSelector
    {
        public bool CanExecute(IValidationRule rule, string propertyPath, IValidationContext context) =>
            ToField(model, propertyPath).Equals(field)
            || ValueAt(model, propertyPath ?? "") is { } value && value is not string && !value.GetType().IsValueType;
    }

    private void Detach()
    {
        if (_editContext == null) return;
        _editContext.OnValidationRequested -= OnValidationRequested;
        _editContext.OnFieldChanged -= OnFieldChanged;
        _messages.Clear();
        _editContext.NotifyValidationStateChanged();
    }

    public void Dispose() => Detach();
}
