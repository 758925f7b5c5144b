/*
 * View model for the account wizard's review step. It loads an AccountReview for an account
 * through AccountReviewFactory and uses ActiveSection to decide which review sections start
 * collapsed.
 */
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;
using System;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels
{
    public class AccountReviewViewModel: IAccountWizardStepViewModel
    {
        private readonly AccountReviewFactory _accountReviewFactory;

        public AccountReview AccountReview { get; set; }

        public AccountReviewViewModel(AccountReviewFactory accountReviewFactory,string activeSection) 
        {
            ActiveSection = activeSection;
            _accountReviewFactory = accountReviewFactory;
        }

        public string ActiveSection { get; }

        /// <summary>
        /// Spaces are removed and the comparison ignores case, so with ActiveSection "Account" the
        /// title "Account Details" stays open while "Farms" collapses. An empty ActiveSection
        /// leaves every section open.
        /// </summary>
        public bool IsReviewSectionCollapsed(string sectionTitle)
        {
            sectionTitle = sectionTitle.Replace(" ", string.Empty);
            return !string.IsNullOrEmpty(ActiveSection) && !sectionTitle.ToLower().StartsWith(ActiveSection.ToLower()); 
        }

        /// <summary>
        /// Unlike the details step, this step cannot start without an existing account id.
        /// </summary>
        public async Task LoadAsync(int? accountId)
        {
            if(!accountId.HasValue)
                throw new Exception("The accountId should not be null");

            AccountReview = await _accountReviewFactory.GetAccountReview((int)accountId);           
        }
    }
}
