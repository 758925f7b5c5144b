/*
 * Makes a date field fail validation when it is earlier than the model's StartDate; the model must
 * implement IViewModelWithStartDate.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvoVel.BlazorWasm.Shared
{
    public class AfterStartDateAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            var model = (IViewModelWithStartDate) validationContext.ObjectInstance;
            var dateValue = (DateTime?) value;
            var startDate = model.StartDate;

            // If either date is null, the lifted comparison is false, so a null date fails
            // validation.
            return dateValue >= startDate
                ? ValidationResult.Success
                : new ValidationResult($"{validationContext.DisplayName} must be after or equal to the Start Date.", new[] { validationContext.MemberName });
        }
    }
}
