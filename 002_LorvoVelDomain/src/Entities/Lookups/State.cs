/*
 * Lists the fixed US state and territory lookups, each a record with an id, a full name and a
 * two-letter postal abbreviation. Ids follow the alphabetical order of full names across the fifty
 * states and the District of Columbia (1 to 51). The four territories then take 52 to 55.
 * ShortName can be changed only from inside the record, and the deconstructor lets callers unpack
 * all three values at once.
 */
using LorvoVel.Domain.Entities.Base;

using System.Diagnostics;

namespace LorvoVel.Domain.Entities.Lookups
{
  public partial record State : LookupEntityBase, IStaticLookupEntity
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _shortName;

    /// <summary>
    /// The setter is private, so after construction only this record's own code can reassign the
    /// abbreviation. Every static instance passes the abbreviation as the third constructor
    /// argument.
    /// </summary>
    public string ShortName
    {
      get => _shortName;
      private set => _shortName = value;
    }

    /// <summary>
    /// Enables positional unpacking. For example, var (id, name, abbr) = State.IA; yields 16,
    /// "Iowa" and "IA", read from the current property values.
    /// </summary>
    public void Deconstruct(out int Id, out string Name, out string ShortName)
    {
      Id = this.Id;
      Name = this.Name;
      ShortName = this.ShortName;
    }

    static public readonly State AL = new(1, "Alabama", "AL");
    static public readonly State AK = new(2, "Alaska", "AK");
    static public readonly State AZ = new(3, "Arizona", "AZ");
    static public readonly State AR = new(4, "Arkansas", "AR");
    static public readonly State CA = new(5, "California", "CA");
    static public readonly State CO = new(6, "Colorado", "CO");
    static public readonly State CT = new(7, "Connecticut", "CT");
    static public readonly State DE = new(8, "Delaware", "DE");
    /// <summary>
    /// The District of Columbia sits at 9, between Delaware and Florida, which keeps the numbering
    /// alphabetical. Every later state's Id is therefore one more than its rank among the fifty
    /// states: Florida ranks 9th and has Id 10, and Wyoming ranks 50th and has Id 51.
    /// </summary>
    static public readonly State DC = new(9, "District of Columbia", "DC");
    static public readonly State FL = new(10, "Florida", "FL");
    static public readonly State GA = new(11, "Georgia", "GA");
    static public readonly State HI = new(12, "Hawaii", "HI");
    static public readonly State ID = new(13, "Idaho", "ID");
    static public readonly State IL = new(14, "Illinois", "IL");
    static public readonly State IN = new(15, "Indiana", "IN");
    static public readonly State IA = new(16, "Iowa", "IA");
    static public readonly State KS = new(17, "Kansas", "KS");
    static public readonly State KY = new(18, "Kentucky", "KY");
    static public readonly State LA = new(19, "Louisiana", "LA");
    static public readonly State ME = new(20, "Maine", "ME");
    static public readonly State MD = new(21, "Maryland", "MD");
    static public readonly State MA = new(22, "Massachusetts", "MA");
    static public readonly State MI = new(23, "Michigan", "MI");
    static public readonly State MN = new(24, "Minnesota", "MN");
    static public readonly State MS = new(25, "Mississippi", "MS");
    static public readonly State MO = new(26, "Missouri", "MO");
    static public readonly State MT = new(27, "Montana", "MT");
    static public readonly State NE = new(28, "Nebraska", "NE");
    static public readonly State NV = new(29, "Nevada", "NV");
    static public readonly State NH = new(30, "New Hampshire", "NH");
    static public readonly State NJ = new(31, "New Jersey", "NJ");
    static public readonly State NM = new(32, "New Mexico", "NM");
    static public readonly State NY = new(33, "New York", "NY");
    static public readonly State NC = new(34, "North Carolina", "NC");
    static public readonly State ND = new(35, "North Dakota", "ND");
    static public readonly State OH = new(36, "Ohio", "OH");
    static public readonly State OK = new(37, "Oklahoma", "OK");
    static public readonly State OR = new(38, "Oregon", "OR");
    static public readonly State PA = new(39, "Pennsylvania", "PA");
    static public readonly State RI = new(40, "Rhode Island", "RI");
    static public readonly State SC = new(41, "South Carolina", "SC");
    static public readonly State SD = new(42, "South Dakota", "SD");
    static public readonly State TN = new(43, "Tennessee", "TN");
    static public readonly State TX = new(44, "Texas", "TX");
    static public readonly State UT = new(45, "Utah", "UT");
    static public readonly State VT = new(46, "Vermont", "VT");
    static public readonly State VA = new(47, "Virginia", "VA");
    static public readonly State WA = new(48, "Washington", "WA");
    static public readonly State WV = new(49, "West Virginia", "WV");
    static public readonly State WI = new(50, "Wisconsin", "WI");
    static public readonly State WY = new(51, "Wyoming", "WY");
    /// <summary>
    /// The territories are not alphabetical among themselves (Guam 52, Puerto Rico 53, Northern
    /// Mariana Islands 54), so sorting these by Id and sorting them by Name give different orders.
    /// </summary>
    static public readonly State GU = new(52, "Guam", "GU");
    static public readonly State PR = new(53, "Puerto Rico", "PR");
    static public readonly State MP = new(54, "Northern Mariana Islands", "MP");
    static public readonly State VI = new(55, "Virgin Islands", "VI");
  }
}
