/*
 * Immutable pairing of an integer id with a name, both set at construction.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties
{
    public class AccountOwner(int id, string name)
    {
        public int Id { get; } = id;
        public string Name { get; } = name;
    }
}
