using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
	public partial class LdiEvaluationsApplicationService
	{
		private IWebHostEnvironment WebHostEnv { get; }

		private EvaluationRepository EvaluationRepo { get; }

		private EvaluationMatchRepository EvaluationMatchRepo { get; }

		private ITempFileCacheManager TempFileCacheManager { get; }

		/// <summary>
		/// The content of one stored Excel sheet (an evaluation's ExcelData or a KindId 3 bulletin's
		/// Data), as the detail screen shows it: the stored JSON, parsed.
		/// </summary>
		private static object GetExcelData(string data)
		{
			return JsonConvert.DeserializeObject(data);
		}
	}
}
