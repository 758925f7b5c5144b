/*
 * Defines land quality classes as shared static instances built through one constructor that
 * forwards to the enable-aware lookup base. Callers refer to a field instead of creating a class,
 * and equality follows the record values.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups
{
    public record FarmClass : LookupEntityWithEnable, IAuditableEntity, IStaticLookupEntity
    {
        public static readonly FarmClass Unassigned = new(1, "Unassigned", "0", "SYS");
        public static readonly FarmClass Excellent = new(2, "Excellent", "1", "SYS");
        public static readonly FarmClass Good = new(3, "Good", "2", "SYS");
        public static readonly FarmClass Fair = new(4, "Fair", "3", "SYS");
        public static readonly FarmClass Poor = new(5, "Poor", "4", "SYS");
        public static readonly FarmClass Failing = new(6, "Failing", "5", "SYS");
        /// <summary>
        /// Codes change scheme here: ids 1 to 6 use "0" to "5", and later entries use strings such
        /// as "II" or "IA". Ids do not follow code order, so CroplandExcellent (id 14, "IA") lands
        /// after NonCroplandVeryPoor (id 13, "VIII") when sorted by id.
        /// </summary>
        public static readonly FarmClass CroplandFair = new(7, "Cropland Fair", "II", "SYS");
        public static readonly FarmClass CroplandPoor = new(8, "Cropland Poor", "III", "SYS");
        public static readonly FarmClass CroplandVeryPoor = new(9, "Cropland Very Poor", "IV", "SYS");
        public static readonly FarmClass NonCroplandGood = new(10, "NonCropland Good", "V", "SYS");
        public static readonly FarmClass NonCroplandFair = new(11, "NonCropland Fair", "VI", "SYS");
        public static readonly FarmClass NonCroplandPoor = new(12, "NonCropland Poor", "VII", "SYS");
        public static readonly FarmClass NonCroplandVeryPoor = new(13, "NonCropland Very Poor", "VIII", "SYS");
        public static readonly FarmClass CroplandExcellent = new(14, "Cropland Excellent", "IA", "SYS");
        public static readonly FarmClass CroplandVeryGood = new(15, "Cropland Very Good", "IB", "SYS");
        public static readonly FarmClass CroplandGood = new(16, "Cropland Good", "IC", "SYS");

        /// <summary>
        /// The base takes enabled third, ahead of code and owner code, so the arguments are
        /// reordered here; enabled defaults to true.
        /// </summary>
        public FarmClass(int id, string name, string code, string orgControlCode, bool enabled = true) : base(id, name, enabled, code, orgControlCode)
        { }
    }
}
