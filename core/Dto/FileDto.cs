using System;

namespace Peltafen.Compliance.Dto
{
    /// <summary>
    /// A file handed to the client: its name, its type and the token under which its bytes wait
    /// in the temp file cache.
    /// </summary>
    public class FileDto
    {
        public FileDto()
        {
        }

        public FileDto(string fileName, string fileType)
            : this(fileName, fileType, Guid.NewGuid().ToString("N"))
        {
        }

        public FileDto(string fileName, string fileType, string fileToken)
        {
            FileName = fileName;
            FileType = fileType;
            FileToken = fileToken;
        }

        public string FileName { get; set; }

        public string FileType { get; set; }

        public string FileToken { get; set; }

        /// <summary>
        /// The file's content, when it is handed inline rather than by token.
        /// </summary>
        public string FileContent { get; set; }

        public string MultipartContentType { get; set; }
    }
}
