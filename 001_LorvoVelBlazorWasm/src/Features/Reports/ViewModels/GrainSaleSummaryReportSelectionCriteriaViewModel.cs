using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.Abstractions;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.ApiResponse;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Http;
using LorvoVel.Shared.Reports.RequestResponse;
using LorvoVel.Shared.Reports.RequestResponse.GrainSaleSummary;
using LorvoVel.Shared.Services;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class GrainSaleSummaryReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModel
    {
        #region Public Properties

        public List<string> ReportTypes { get; set; } = new()
        {
            GrainSaleSummaryReportTypeStructures.Location,
            GrainSaleSummaryReportTypeStructures.Officer,
            GrainSaleSummaryReportTypeStructures.Security,
            GrainSaleSummaryReportTypeStructures.Both,
        };
        public int? OfficerId { get; set; }

        public int? SecurityId { get; set; }

        public decimal? PercentageToSell { get; set; }
        
        public int? TransactionTypeId { get; set; }

        public List<UserOutDto> Officers { get; } = new();
        public List<BankDto> Departments { get; } = new();

        #endregion

        #region Public Methods

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            EditContext = new EditContext(new GrainSaleSummaryCriteria());
            
            var response = await _httpClientService.Get<ApiResponse<GrainSaleSummaryCriteria>>($"api/reportscriteria/{nameof(GrainSaleSummaryReport)}");

            if (response is not null)
             _mapper.Map(response.Result, this);

            await LoadDropDownData();

            IsLoading = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Load Department and Officer data into respective lists
        /// </summary>
        private async Task LoadDropDownData()
        {
            await base.LoadDepartments(Departments);
            
            var queryString = "GetByManagers?createdByUser=true&dgl=true&farmer=true&fuel=true&input=true&lifePolicy=true&loan=true&orgLevelPayment=true&otherPayments=true&savings=true&seedContract=true&withdrawal=true";

            var response = await _httpClientService.Get<ApiResponse<IEnumerable<UserOutDto>>>($"api/users/{queryString}");

            if (response?.Result is not null)
            {
                Officers.Clear();
                Officers.AddRange(response.Result);
            }
        }

        #endregion
    }

    public class GrainSaleSummaryReportSelectionCriteriaViewModelValidator : AbstractValidator<GrainSaleSummaryReportSelectionCriteriaViewModel>
    {
        public GrainSaleSummaryReportSelectionCriteriaViewModelValidator()
        {
            RuleFor(x => x.PercentageToSell).NotNull().WithMessage("Required.");
        }
    }
}
