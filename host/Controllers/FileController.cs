/*
 * Serves the bytes that TempFileCacheManager stored, with a file on disk as the second source.
 */
using System.IO;
using Abp.Dependency;
using Abp.Runtime.Caching;
using Microsoft.AspNetCore.Mvc;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Web.Host.Controllers
{
    /// <summary>
    /// Hands out a prepared file by its token: from the temp file cache, else from the download folder.
    /// </summary>
    [Route("File")]
    public class FileController : ControllerBase, ITransientDependency
    {
        private readonly ICacheManager _cacheManager;

        public FileController(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        [HttpGet("DownloadTempFile")]
        public IActionResult DownloadTempFile(string fileToken, string fileName, string fileType)
        {
            var content = _cacheManager.GetCache(TempFileCacheManager.TempFileCacheName).GetOrDefault(fileToken) as byte[];
            // Path.GetFileName keeps only the token's last segment, so a token such as "../x"
            // looks up "x" inside the download folder; a null token becomes an empty name.
            var path = AppFileHelper.GetTempDownloadFilePath(Path.GetFileName(fileToken ?? ""));
            if (content == null && System.IO.File.Exists(path))
                content = System.IO.File.ReadAllBytes(path);
            if (content == null)
                return NotFound();
            // A missing type falls back to octet-stream, and a missing name falls back to the
            // token itself.
            return File(content, fileType ?? "application/octet-stream", fileName ?? fileToken);
        }
    }
}
