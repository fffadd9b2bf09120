using System.IO;
using System.Linq;

namespace Peltafen.Compliance.Commons
{
    public static class FileNameExtensions
    {
        /// <summary>
        /// The name with every character not allowed in file names replaced by '_'.
        /// </summary>
        public static string ToSafeFileName(this string fileName)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(fileName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
