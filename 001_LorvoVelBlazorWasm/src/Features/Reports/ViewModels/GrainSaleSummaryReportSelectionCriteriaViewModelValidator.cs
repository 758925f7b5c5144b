/*
 * Adds a nullable TransactionTypeId to the grain sale summary criteria view model, which is a
 * partial class, and validates that model with FluentValidation. The only rule requires
 * PercentageToSell.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public partial class GrainSaleSummaryReportSelectionCriteriaViewModel
    {
        #region Public Properties

        public int? TransactionTypeId { get; set; }

        #endregion
    }

    public class GrainSaleSummaryReportSelectionCriteriaViewModelValidator : AbstractValidator<GrainSaleSummaryReportSelectionCriteriaViewModel>
    {
        public GrainSaleSummaryReportSelectionCriteriaViewModelValidator()
        {
            // Only a null PercentageToSell fails this rule, and it fails with "Required."; any
            // value that is present, zero included, passes.
            RuleFor(x => x.PercentageToSell).NotNull().WithMessage("Required.");
        }
    }
}
