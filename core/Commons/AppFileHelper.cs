/*
 * Builds paths under a settable temporary download folder and creates that folder on demand.
 */
using System.IO;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The folder of the files prepared for download.
    /// </summary>
    public static class AppFileHelper
    {
        public static string TempDownloadFolder { get; set; } = Path.Combine(Path.GetTempPath(), "Peltafen.Compliance", "Downloads");

        public static string GetTempDownloadFilePath(string token)
        {
            // Only joins the path, so call MakeAppTempDir before writing the file.
            return Path.Combine(TempDownloadFolder, token);
        }

        public static void MakeAppTempDir()
        {
            // Also creates missing parent folders, and does nothing when the folder exists.
            Directory.CreateDirectory(TempDownloadFolder);
        }
    }
}
