/*
 * Second part of State: the constructor the static list uses. Code and owner are fixed for every
 * state, so a state is given only by id, full name and postal abbreviation.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups
{
  public partial record State
  {
    public State(int id, string name, string shortName) : base(id, name, DefaultCode, Const.SYS)
    {
      ShortName = shortName;
    }
  }
}
