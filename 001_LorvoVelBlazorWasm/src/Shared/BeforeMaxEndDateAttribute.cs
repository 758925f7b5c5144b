/*
 * Makes a date field fail validation when it is later than the model's MaxEndDate; the model must
 * implement IViewModelWithMaxEndDate.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvoVel.BlazorWasm.Shared
{
    public class BeforeMaxEndDateAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            var model = (IViewModelWithMaxEndDate) validationContext.ObjectInstance;
            var dateValue = (DateTime?) value;
            var maxEndDate = model.MaxEndDate;

            // If either date is null, the lifted comparison is false, so a null date fails
            // validation.
            return dateValue <= maxEndDate
                ? ValidationResult.Success
                : new ValidationResult($"{validationContext.DisplayName} can’t be later than the system date.", new[] { validationContext.MemberName });
        }
    }
}
