/*
 * Links a party to a project by id pair. Equality compares NamedPartyId and ProjectId.
 */
namespace LorvoVel.Domain.Entities.NamedParties;

public class NamedPartyProject : ValueObject
{
    protected NamedPartyProject()
    {
            
    }

    public NamedPartyProject(Project project)
    {
        // Sets only ProjectId. NamedPartyId keeps its default of 0 until something else fills it.
        ProjectId = project.Id;
    }
    
    public int NamedPartyId { get; private set; }

    public int ProjectId { get; private set; }

    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return NamedPartyId;
        yield return ProjectId;
    }
}
