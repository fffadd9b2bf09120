using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchBulletinsOutput
    {
        public BulletinsSearchStatus Status { get; set; }

        /// <summary>
        /// The certificate address of each bulletin found.
        /// </summary>
        public List<string> CertificateUrls { get; set; } = new List<string>();
    }
}
