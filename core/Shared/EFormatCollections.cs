/*
 * Display formats with a shared, mutable Default instance; changing its day-first, 24-hour
 * DatetimeFormat changes it for every caller.
 */
namespace Peltafen.Compliance.Shared
{
    /// <summary>
    /// Display formats.
    /// </summary>
    public class EFormatCollections
    {
        public static EFormatCollections Default { get; } = new EFormatCollections();

        public string DatetimeFormat { get; set; } = "dd/MM/yyyy HH:mm";
    }
}
