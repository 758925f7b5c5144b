/*
 * Autocomplete entry types built on Autocomplete.AutocompleteItem, which lives in the differently
 * cased Autocomplete namespace. Each one builds its display text from an id code and a name, and
 * the generic variant attaches a details object instead.
 */
namespace LorvoVel.Domain.ValueTypes.AutoComplete
{
    public class AutocompleteItem<TDetails> : Autocomplete.AutocompleteItem
    {
        public AutocompleteItem(int id, string displayValue, TDetails details) : base(id, displayValue)
        {
            Details = details;
        }

        public TDetails Details { get; }
    }
    
    public class PartyAutocompleteItem : Autocomplete.AutocompleteItem
    {
        /// <summary>
        /// Trim removes the space left when either part is empty, so an empty internalId with
        /// "North" gives "North".
        /// </summary>
        public PartyAutocompleteItem(int id, string internalId, string shortName) : base(id, $"{internalId} {shortName}".Trim())
        {
        }
        
    
        public PartyAutocompleteItem(int id, string internalId, string shortName, string vendorId) : base(id, $"{internalId} {shortName}".Trim())
        {
            // A non-empty vendorId replaces the base text: internalId "P7", vendorId "V3" and
            // shortName "North" give "P7 (V3) North". A null or empty vendorId keeps "P7 North".
            if (!string.IsNullOrEmpty(vendorId))
            {
                DisplayValue = $"{internalId} ({vendorId}) {shortName}".Trim();
            }
        }
    }

    
    public class FarmAutocompleteItem : Autocomplete.AutocompleteItem
    {
        public string FarmName { get; }

        /// <summary>
        /// The display text is not trimmed here, unlike the party and GL account entries. The farm
        /// name is also kept on its own.
        /// </summary>
        public FarmAutocompleteItem(int id, string internalId, string farmName) : base(id, $"{internalId} {farmName}")
        {
            FarmName = farmName;
        }
    }

    public class GlAccountAutocompleteItem : Autocomplete.AutocompleteItem
    {
        public int Number { get; }
        public int? NonFarmLevel { get; }
        public int? TypeId { get; }

        /// <summary>
        /// Number and name display as, for example, "4100 Sales". The number and the two optional
        /// ids stay available on the item.
        /// </summary>
        public GlAccountAutocompleteItem( int id, int number, string name, int? nonFarmLevel, int? typeId) : base(id, $"{number} {name}".Trim())
        {
            Number = number;
            NonFarmLevel = nonFarmLevel;
            TypeId = typeId;
        }
    }

}
