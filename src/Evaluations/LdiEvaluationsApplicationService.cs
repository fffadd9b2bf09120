/*
 * Answers tenant-scoped evaluation queries: one evaluation's details, its bulletins and Excel
 * content, its matches and its earlier evaluations, plus filtered, paged evaluation lists and two
 * PDF exports. Detail endpoints load the evaluation through GetEvaluationAsync, which throws a 404
 * when it is missing or deleted. The list endpoints filter and page in the database, optionally
 * re-filter every matching row in memory by source kind and re-page it, then fill service-kind
 * names and comment counts for the returned page. The PDF exports write files under the web root
 * and hand the bytes to TempFileCacheManager under the returned FileDto's token.
 */
using Abp;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Application.Features;
using Abp.Application.Services.Dto;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Transactions;

using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.LdiModule.Configuration;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Abp.UI;
using Peltafen.Compliance.Pdf;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Utils;
using Abp.Extensions;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
	/// <summary>
	/// LDI 평가 내역 관련 서비스 API
	/// </summary>
	[AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Evaluations")]
	[MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
	public partial class LdiEvaluationsApplicationService : LdiApplicationServiceBase, ILdiEvaluationsApplicationService
	{
		public LdiEvaluationsApplicationService(
			IWebHostEnvironment hostingEnvironment,
			ITempFileCacheManager tempFileCacheManager,
			IFeatureChecker featureChecker,
			EvaluationRepository evaluationRepo,
			EvaluationMatchRepository evaluationMatchRepo,
			IRepository<EvaluationBulletin, long> evaluationBulletinRepo)
		{
			WebHostEnv = hostingEnvironment;
			EvaluationRepo = evaluationRepo;
			EvaluationMatchRepo = evaluationMatchRepo;
			TempFileCacheManager = tempFileCacheManager;
		}

		/// <summary>
		/// 평가 섹션 정보 데이터 조회
		/// </summary>
		/// <param name="id">식별자</param>
		[HttpGet]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<EvaluationDetails> EvaluationDetails(long id)
		{
			var cntx = await GetDbContextAsync();
			var tenantId = AbpSession.GetTenantId();

			// Called with throwNotFound true, so eval is non-null from here on.
			var eval = await this.GetEvaluationAsync(cntx, id, true);

			var result = ObjectMapper.Map<EvaluationDetails>(eval);

			// 이전 평가 내역 검색 결과 추가
			result.Prevs = ObjectMapper.Map<List<EvaluationDto>>(
				await cntx.Evaluations
					.AsNoTracking()
					.Where(x => x.TenantId == tenantId && x.UserId == eval.UserId && x.EvaluatedOn < eval.EvaluatedOn)
					.OrderByDescending(x => x.EvaluatedOn)
					.ThenByDescending(x => x.Id)
					.Take(5)
					.ToListAsync());

			return result;
		}

		/// <summary>
		/// 상세 사정 내역 - 자료내용 부분 조회 API
		/// </summary>
		/// <param name="id">평가 고유 식별자</param>
		[HttpGet]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<EvaluationDetailsBulletins> EvaluationDetailsBulletins(long id)
		{
			var tenantId = AbpSession.GetTenantId();
			var cntx = await GetDbContextAsync();
			var eval = await this.GetEvaluationAsync(cntx, id, true);
			// The stored JSON is deserialized into an untyped object. A missing record or empty
			// text leaves Data null.
			var data = await EvaluationRepo.GetClobAsync(eval.Id);

			var r = new EvaluationDetailsBulletins();
			if (data != null && string.IsNullOrEmpty(data.Data) == false)
				r.Data = JsonConvert.DeserializeObject(data.Data);

			// 정보 게시문 가져오기
			if (eval.BulletinIds.Length > 0)
			{
				// Everything in this block runs only when the evaluation references bulletins.
				// Otherwise Bulletins, Excels, HwpFiles and Content are not set here.
				r.Bulletins = await cntx.EvaluationBulletins
					.AsNoTracking()
					.Where(x => x.TenantId == tenantId && eval.BulletinIds.Contains(x.Id))
					.ToListAsync();

				// 엑셀 원본 내용을 가져온다.
				r.Excels = new();
				// Excel entries are ordered with the evaluation's own ExcelData first, followed by
				// each bulletin of KindId 3 in query order.
				if (string.IsNullOrEmpty(eval.ExcelData) == false)
					r.Excels.Add(GetExcelData(eval.ExcelData));
				r.Excels.AddRange(r.Bulletins.Where(x => x.KindId == 3).Select(x => GetExcelData(x.Data)));

				// HWP, HWPX 파일이면 PDF 파일을 식별한다.
				r.HwpFiles = r.Bulletins.Where(x => x.Ext == "hwp" || x.Ext == "hwpx").Select(x => $"{x.FileNo}.{x.Ext}.pdf").ToArray();

				// 문서 본문 HTML 가져오기
				var bl = r.Bulletins.Where(x => x.KindId == 2).FirstOrDefault();
				// Only the first bulletin of KindId 2 supplies the HTML content.
				if (bl != null)
					r.Content = bl.Data;

				// Clears each bulletin's Data so the payload is not returned a second time in the
				// list. This must stay after the Excel and content extraction above, because those
				// steps read Data.
				foreach (var blt in r.Bulletins)
					blt.Data = null;
			}

			// 접근 가능한 파일이 나오면 true, 나오지 않으면 false 반환
			var path = Path.Combine(WebHostEnv.WebRootPath, @"evaluation/LDI-사정결과");
			// If the combined folder path has an extension, it is stripped so the path names a
			// folder.
			if (Path.HasExtension(path))
				path = Path.ChangeExtension(path, null);
			string XlsxfileName = @"LDI-사정결과" + ".xlsx";
			// The flag reports whether the report workbook exists in that folder. The check does
			// not depend on id.
			r.IsEvaluationfilExist = System.IO.File.Exists(Path.Combine(path, XlsxfileName));

			return r;
		}

		/// <summary>
		/// 상세 사정 내역 중 매칭내역 부분 정보 조회 API
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpGet]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<EvaluationDetailsMatches> EvaluationDetailsMarches(long id)
		{
			var cntx = await GetDbContextAsync();
			var eval = await this.GetEvaluationAsync(cntx, id, true);

			var r = new EvaluationDetailsMatches();
			// Matches are read through the repository for this evaluation's id, within the same
			// context.
			r.Matches = await this.EvaluationMatchRepo.GetListAsync(cntx, evalId: eval.Id);

			return r;
		}

		/// <summary>
		/// 상세 사정 내역 중 이전 평가 내역 부분 조회 API
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpGet]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<EvaluationDto[]> EvaluationDetailsPrevs(long id)
		{
			var cntx = await GetDbContextAsync();
			var tenantId = AbpSession.GetTenantId();
			var eval = await this.GetEvaluationAsync(cntx, id, true);

			// The service kind comes from the table, or from
			// LdiServiceKind.GetByEvaluationServiceId when no row has that id.
			var serviceKindResult = await cntx.LdiServiceKinds.FirstOrDefaultAsync(x => x.Id == eval.ServiceKindId);
			if (serviceKindResult == null)
				serviceKindResult = LdiServiceKind.GetByEvaluationServiceId(eval);

			// Same selection as in EvaluationDetails, projected straight to EvaluationDto. Every
			// returned row's ServiceKind is the name found above for the requested evaluation.
			return await cntx.Evaluations
				.AsNoTracking()
				.Where(x => x.TenantId == tenantId && x.UserId == eval.UserId && x.EvaluatedOn < eval.EvaluatedOn)
				.OrderByDescending(x => x.EvaluatedOn)
				.ThenByDescending(x => x.Id)
				.Take(5)
				.Select(x => new EvaluationDto()
				{
					Id = x.Id,
					TenantId = x.TenantId,
					UserId = x.UserId,
					UserName = x.UserName,
					ServiceKindId = x.ServiceKindId,
					ServiceKind = serviceKindResult.Name,
					SubjectTypeId = x.SubjectTypeId,
					FinalResultId = x.FinalResultId,
					SystemResultId = x.SystemResultId,
					UserResultId = x.UserResultId,
					Sabun = x.Sabun,
					Birthday = x.Birthday,
					BusinessNo = x.BusinessNo,
					Name = x.Name,
					NameTitle = x.NameTitle,
					HostCode = x.HostCode,
					HostName = x.HostName,
					EvaluatedOn = x.EvaluatedOn,
					PdfFileId = x.PdfFileId,
					CreationTime = x.CreationTime,
					CreatorUserId = x.CreatorUserId,
					LastModificationTime = x.LastModificationTime,
					LastModifierUserId = x.LastModifierUserId,
				})
				.ToArrayAsync();
		}

		/// <summary>
		/// 평가 섹션 목록 데이터 조회
		/// </summary>
		/// <param name="input">검색 요건 정보</param>
		[HttpPost]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<EvaluationListOutput> Evaluations(EvaluationListInput input)
		{
			var r = new EvaluationListOutput();
			var cntx = await GetDbContextAsync();
			var tenantId = AbpSession.GetTenantId();
			
			IQueryable<Evaluation> q;
			Peltafen.Compliance.LdiModule.LdiServiceKind serviceKindResult;
			
			// Every later filter narrows this tenant-scoped query. Filters whose inputs are null
			// are skipped.
			q = cntx.Evaluations
				.AsNoTracking()
				.Where(x => x.TenantId == tenantId);

			if (input.SubjectTypeId.HasValue)
				q = q.Where(x => x.SubjectTypeId == input.SubjectTypeId);
			if (input.FinalResultId.HasValue)
				q = q.Where(x => x.FinalResultId == input.FinalResultId);
			if (input.SystemResultId.HasValue)
				q = q.Where(x => x.SystemResultId == input.SystemResultId);
			if (input.UserResultId.HasValue)
				q = q.Where(x => x.UserResultId == input.UserResultId);
			if (input.IsDeleted.HasValue)
				q = q.Where(x => x.IsDeleted == input.IsDeleted);
			// The range is half-open: a From at midnight of one day and a To at midnight of the
			// next covers exactly that day.
			if (input.EvaluateFrom.HasValue)
				q = q.Where(x => x.EvaluatedOn >= input.EvaluateFrom);
			if (input.EvaluateTo.HasValue)
				q = q.Where(x => x.EvaluatedOn < input.EvaluateTo);
			if (input.ServiceKindId.HasValue)
				q = q.Where(x => x.ServiceKindId == input.ServiceKindId);
			if (input.Ids?.Length > 0)
				q = q.Where(x => input.Ids.Contains(x.Id));

			// Counted before paging, so TotalCount is the number of all matching rows. The
			// source-kind filter below may replace it.
			r.TotalCount = await q.CountAsync();

			q = q.OrderByDescending(x => x.EvaluatedOn);
			// The source filter below runs over every row that matches, not only the page.
			var all = q;

			// A SkipCount of zero or less skips nothing, and a MaxResultCount of zero or less
			// returns every row.
			if (input.SkipCount > 0)
				q = q.Skip(input.SkipCount);
			if (input.MaxResultCount > 0)
				q = q.Take(input.MaxResultCount);

			r.Items = await q.ToListAsync();

			// The source filter runs when more than one id is given or the single id is positive;
			// a lone 0 or negative id means no filter.
			if (input.SourceKindIds?.Length > 0 && (input.SourceKindIds.Length > 1 || input.SourceKindIds[0] > 0))
			{
				var systemResult = LdiMatchResult.GetMatchResultById(input.SystemResultId);

				var includeSourceKindIdsList = new List<Peltafen.Compliance.LdiModule.Evaluation>();
				var evalResult = EvaluationResultType.NoMatch;

				// 정보 원천 필터링을 위한 평가 결과 청취
				foreach (var eval in await all.ToListAsync())
				{
					// A null name list counts as empty. matched counts the requested ids whose
					// decimal text appears among the names.
					var sknis = eval.MaterialKindNames ?? new string[0];
					var matched = input.SourceKindIds.Where(x => sknis.Contains(x.ToString())).Count();

					evalResult = LdiEvaluationResult.GetEvaluationResult(eval);

					// Kept rows: with Matched, all names must be requested, there must be exactly
					// three and the evaluation result must be Match (ids [1,2,3] against names
					// ["1","2","3"] pass). With None, no requested id may appear. Any other system
					// result keeps nothing.
					if ((systemResult == MatchResult.Matched && matched == sknis.Length && sknis.Length == 3 && evalResult == EvaluationResultType.Match)
						|| (systemResult == MatchResult.None && matched == 0))
					{
						includeSourceKindIdsList.Add(eval);
					}
				}

				// 필터 이후의 결과 숫자 갱신
				r.TotalCount = includeSourceKindIdsList.Count;

				// 필터링 실행: the page of the filtered rows.
				r.Items = includeSourceKindIdsList.Skip(Math.Max(input.SkipCount, 0)).Take(input.MaxResultCount > 0 ? input.MaxResultCount : int.MaxValue).ToList();
			}

			// 서비스 형태 식별자를 외부에서 입력해주었다면,
			// 식별된 이름은 항상 같으므로 DB 다시 액세스하지 않는다.
			serviceKindResult = null;
			// If the requested service kind id has no row, serviceKindResult stays null and each
			// item falls back to its own lookup below.
			if (input.ServiceKindId.HasValue == true)
				serviceKindResult = await cntx.LdiServiceKinds.FirstOrDefaultAsync(x => x.Id == input.ServiceKindId);

			// 각 평가의 이의 신청 건수 카운트
			var evalIds = r.Items.Select(x => x.Id).ToArray();
			// Comment counts are fetched for the returned page's ids only.
			var ldiUserCommentCounter = LdiEvaluationCommentCounter.GetCommentCounter(cntx, tenantId, evalIds);

			// 검색 결과를 회신하기 위한 자료 준비
			if (serviceKindResult != null)
				r.Items.ForEach(x => x.ServiceKind = serviceKindResult.Name);
			else
			{
				foreach (var x in r.Items)
				{
					serviceKindResult = LdiServiceKind.GetByEvaluationServiceId(x);
					x.ServiceKind = serviceKindResult.Name;
				}
			}

			// 검색 결과 반환 자료 보강
			foreach (var item in r.Items)
			{
				// Items without an entry in the counter get HasComment false and a count of 0.
				item.HasComment = ldiUserCommentCounter.ContainsKey(item.Id);
				item.CommentCount = ldiUserCommentCounter.ContainsKey(item.Id) ? ldiUserCommentCounter[item.Id] : 0;
			}

			return r;
		}

		/// <summary>
		/// 정보원별 평가 섹션 목록 데이터 조회
		/// </summary>
		/// <param name="input">검색 요건 정보</param>
		[HttpPost]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<EvaluationBySourceKindListOutput> EvaluationsBySourceKinds(EvaluationBySourceKindListInput input)
		{
			var r = new EvaluationBySourceKindListOutput();
			var cntx = await GetDbContextAsync();
			var tenantId = AbpSession.GetTenantId();

			IQueryable<Evaluation> q;
			Peltafen.Compliance.LdiModule.LdiServiceKind serviceKindResult;

			q = cntx.Evaluations
				.AsNoTracking()
				.Where(x => x.TenantId == tenantId);

			if (input.SubjectTypeId.HasValue)
				q = q.Where(x => x.SubjectTypeId == input.SubjectTypeId);
			if (input.FinalResultId.HasValue)
				q = q.Where(x => x.FinalResultId == input.FinalResultId);
			if (input.SystemResultId.HasValue)
				q = q.Where(x => x.SystemResultId == input.SystemResultId);
			if (input.UserResultId.HasValue)
				q = q.Where(x => x.UserResultId == input.UserResultId);
			if (input.IsDeleted.HasValue)
				q = q.Where(x => x.IsDeleted == input.IsDeleted);
			if (input.EvaluateFrom.HasValue)
				q = q.Where(x => x.EvaluatedOn >= input.EvaluateFrom);
			if (input.EvaluateTo.HasValue)
				q = q.Where(x => x.EvaluatedOn < input.EvaluateTo);
			if (input.ServiceKindId.HasValue)
				q = q.Where(x => x.ServiceKindId == input.ServiceKindId);
			if (input.Ids?.Length > 0)
				q = q.Where(x => input.Ids.Contains(x.Id));

			r.TotalCount = await q.CountAsync();

			q = q.OrderByDescending(x => x.EvaluatedOn);
			// all keeps the ordered, unpaged query for the in-memory source filter below.
			var all = q;

			if (input.SkipCount > 0)
				q = q.Skip(input.SkipCount);
			if (input.MaxResultCount > 0)
				q = q.Take(input.MaxResultCount);

			r.Items = await q.ToListAsync();

			// Holds up to one page's worth of kept evaluations for the source list. Its size is
			// the database page size, taken before the in-memory filter.
			var evals = new Peltafen.Compliance.LdiModule.Evaluation[r.Items.Count];
			var gaIndex = 0;

			if (input.SourceKindIds?.Length > 0 && (input.SourceKindIds.Length > 1 || input.SourceKindIds[0] > 0))
			{
				var systemResult = LdiMatchResult.GetMatchResultById(input.SystemResultId);
				var includeSourceKindIdsList = new List<Peltafen.Compliance.LdiModule.Evaluation>();

				// 정보 원천 필터링을 위한 평가 결과 청취
				foreach (var eval in await all.ToListAsync())
				{
					var sknis = eval.MaterialKindNames ?? new string[0];
					var matched = input.SourceKindIds.Where(x => sknis.Contains(x.ToString())).Count();

					var evalResult = EvaluationResultType.NoMatch;

					// Evaluations that match at least one requested source kind, or none for the None
					// result, reach the result check.
					if (matched > 0 || systemResult == MatchResult.None)
					{
						evalResult = LdiEvaluationResult.GetEvaluationResult(eval);

						if ((systemResult == MatchResult.Matched && matched == sknis.Length && sknis.Length == 3 && evalResult == EvaluationResultType.Match)
							|| (systemResult == MatchResult.None && matched == 0))
						{
							includeSourceKindIdsList.Add(eval);
							// evals is filled with the first kept rows in date order, not with the
							// rows of the requested page, and stops once the array is full.
							// gaIndex ends as the number filled.
							if (gaIndex < evals.Length)
								evals[gaIndex++] = eval;
						}
					}
				}

				// 필터 이후의 결과 숫자 갱신
				r.TotalCount = includeSourceKindIdsList.Count;

				// 필터링 실행: the page of the filtered rows.
				r.Items = includeSourceKindIdsList.Skip(Math.Max(input.SkipCount, 0)).Take(input.MaxResultCount > 0 ? input.MaxResultCount : int.MaxValue).ToList();
			}

			// Masks personal fields on every returned item. The rows were read with AsNoTracking,
			// so the context does not track these changes.
			r.Items.ForEach(x =>
			{
				x.Sabun = "******";
				x.Birthday = "********";
				x.BusinessNo = "******";
			});

			// 서비스 형태 식별자를 외부에서 입력해주었다면,
			// 식별된 이름은 항상 같으므로 DB 다시 액세스하지 않는다.
			serviceKindResult = null;
			if (input.ServiceKindId.HasValue == true)
				serviceKindResult = await cntx.LdiServiceKinds.FirstOrDefaultAsync(x => x.Id == input.ServiceKindId);

			// 각 평가의 이의 신청 건수 카운트
			var evalIds = r.Items.Select(x => x.Id).ToArray();
			var ldiUserCommentCounter = LdiEvaluationCommentCounter.GetCommentCounter(cntx, tenantId, evalIds);

			// 검색 결과를 회신하기 위한 자료 준비
			if (serviceKindResult != null)
				r.Items.ForEach(x => x.ServiceKind = serviceKindResult.Name);
			else
			{
				foreach (var x in r.Items)
				{
					serviceKindResult = LdiServiceKind.GetByEvaluationServiceId(x);
					x.ServiceKind = serviceKindResult.Name;
				}
			}


			// Only the first gaIndex entries are passed. When the source filter does not run,
			// gaIndex is 0.
			r.SourceList = await LdiEvaluationMatchResult.GetSourcesBySourceKindAsync(cntx, tenantId, evals, gaIndex);

			// 검색 결과 반환 자료 보강
			foreach (var item in r.Items)
			{
				item.HasComment = ldiUserCommentCounter.ContainsKey(item.Id);
				item.CommentCount = ldiUserCommentCounter.ContainsKey(item.Id) ? ldiUserCommentCounter[item.Id] : 0;
			}

			return r;
		}

		/// <summary>
		/// 식별자 목록에 해당하는 정보원 종류 조회
		/// </summary>
		/// <param name="input">정보원 종류 식별자 목록</param>
		public async Task<ListResultDto<HostSourceKindDto>> GetSourceKindsWithIds(GetEntitiesWithIdsInput<int> input)
		{
			// Returns source kinds whose ids are in input.Ids. Ids with no row are simply absent
			// from the result.
			var cntx = await GetDbContextAsync();

			var sourceKinds = await cntx.HostSourceKinds
				.AsNoTracking()
				.Where(x => input.Ids.Contains(x.Id))
				.ToListAsync();

			return new ListResultDto<HostSourceKindDto>(ObjectMapper.Map<List<HostSourceKindDto>>(sourceKinds));
		}

		/// <summary>
		/// 사정정보제공 . PDF 파일 생성
		/// </summary>
		[HttpPost]
		public Task<FileDto> GetEvaluationScreenDataAsPdf(LdiEvaluationInput input)
		{
			// The file name is the tenant id plus a new GUID, so each call writes its own file.
			var filename = AbpSession.TenantId.ToString();

			filename += $"-{Guid.NewGuid()}.pdf";
			var fileDto = new FileDto(filename, "application/pdf");

			var path = Path.Combine(WebHostEnv.WebRootPath, @"evaluation/LDI-사정결과");
			if (Path.HasExtension(path))
				path = Path.ChangeExtension(path, null);

			var destPdfPath = Path.Combine(path, filename);
			// The PDF is built under the web root's temp folder, then copied into the report folder.
			var temp = System.IO.Path.Combine(WebHostEnv.WebRootPath, @"temp/" + filename);
			// Both folders are created before the input check, so a rejected request still leaves
			// them in place.
			Directory.CreateDirectory(path);
			Directory.CreateDirectory(Path.GetDirectoryName(temp));

			string jsonData = input.ClobData;

			if (string.IsNullOrEmpty(jsonData))
			{
				throw new UserFriendlyException(404, message: @"화면 출력 데이터가 없어 PDF 파일 생성에 실패했습니다.");
			}

			// The keys serviceKind, serviceKindCode, systemResult and isRepeatedHostService must
			// exist and hold JSON strings; the casts and the indexer fail otherwise. The
			// repeated-host keys and period2Vehicle are read only in the "해당" branch.
			Dictionary<string, object> properties = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);

			// Disposing the document at the end of this block completes the temp file before it is
			// copied and read below.
			using (var pdfDocument = new PdfDocument(new PdfWriter(new FileStream(temp, FileMode.Create))))
			{
				var page = pdfDocument.AddNewPage(iText.Kernel.Geom.PageSize.A4);
				var canvas = new PdfCanvas(page);
				// The labels and values are Korean: NanumGothic instead of the standard Helvetica fonts.
				var boldFont = Resource.NanumGothicBold;
				var normalFont = Resource.NanumGothic;

				var pageSize = page.GetPageSize();
				// 10-point margins on each side. On A4, 595 wide, the table spans 575 points from
				// x 10.
				var left = pageSize.GetLeft() + 10;
				var width = pageSize.GetWidth() - 20;
				// Every row moves y down by 20 before drawing, and cells are 20 high, so rows
				// touch. On A4 (top 842) the first title row sits at y 792.
				var y = pageSize.GetTop() - 30;

				// 제목
				y -= 20;
				DrawCell(canvas, boldFont, 12, left, y, width, "L D I", null, false);
				y -= 20;
				DrawCell(canvas, boldFont, 12, left, y, width, "사정결과", null, false);

				// 서비스 형태, 판단 결과
				var colWidth = width / 2;
				y -= 20;
				DrawCell(canvas, boldFont, 10, left, y, colWidth, "서비스 형태", ColorConstants.LIGHT_GRAY, true);
				DrawCell(canvas, boldFont, 10, left + colWidth, y, colWidth, "판단 결과", ColorConstants.LIGHT_GRAY, true);
				y -= 20;
				// Each value row sits directly under its header row, split into two columns of
				// half the width.
				DrawCell(canvas, normalFont, 10, left, y, colWidth, (string)properties["serviceKind"] + "(" + (string)properties["serviceKindCode"] + ")", null, true);
				DrawCell(canvas, normalFont, 10, left + colWidth, y, colWidth, (string)properties["systemResult"], null, true);

				// 2인 이상 사용중인 제공업체
				y -= 20;
				DrawCell(canvas, boldFont, 10, left, y, colWidth, "2인 이상 사용중인 제공업체", ColorConstants.LIGHT_GRAY, true);
				DrawCell(canvas, boldFont, 10, left + colWidth, y, colWidth, "2인 이상 사용중인 2개차량 남은사용기간 조회", ColorConstants.LIGHT_GRAY, true);
				y -= 20;
				// When the flag reads "해당", the host and its code fill the left column and
				// period2Vehicle the right. Any other flag value is printed in one full-width
				// cell.
				if ((string)properties["isRepeatedHostService"] == "해당")
				{
					DrawCell(canvas, normalFont, 10, left, y, colWidth, (string)properties["repeatedHostName"] + "(" + (string)properties["repeatedHostCode"] + ")", null, true);
					DrawCell(canvas, normalFont, 10, left + colWidth, y, colWidth, (string)properties["period2Vehicle"], null, true);
				}
				else
				{
					DrawCell(canvas, normalFont, 10, left, y, width, (string)properties["isRepeatedHostService"], null, true);
				}
			}

			// 파일 복사: TEMP => LDI report directory.
			System.IO.File.Copy(temp, destPdfPath);
			// The bytes are cached under the FileDto's token, which the caller uses to fetch the
			// file.
			TempFileCacheManager.SetFile(fileDto.FileToken, System.IO.File.ReadAllBytes(destPdfPath));

			return Task.FromResult(fileDto);

			// Draws one 20-point-high cell at (x, y): an optional filled background, an optional
			// border, and centered text. A null text draws as empty.
			static void DrawCell(PdfCanvas canvas, PdfFont font, float fontSize, float x, float y, float width, string text, Color background, bool border)
			{
				const float height = 20;
				text ??= string.Empty;

				// SaveState and RestoreState keep the fill color from carrying over to later
				// drawing.
				if (background != null)
					canvas.SaveState().SetFillColor(background).Rectangle(x, y, width, height).Fill().RestoreState();
				if (border)
					canvas.Rectangle(x, y, width, height).Stroke();

				// Horizontal centering uses the measured text width. Text wider than the cell
				// starts left of x. The baseline is raised by half the spare height plus 2, so a
				// 10-point text sits 7 points above y.
				var textWidth = font.GetWidth(text, fontSize);
				canvas.BeginText()
					.SetFontAndSize(font, fontSize)
					.MoveText(x + (width - textWidth) / 2, y + (height - fontSize) / 2 + 2)
					.ShowText(text)
					.EndText();
			}
		}

		/// <summary>
		/// 사정 내역 화면 출력 PDF 파일 다운로드
		/// </summary>
		[HttpPost]
		[UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
		public async Task<FileDto> GetEvaluationHistoryAsPdf(EvaluationHistoryInput input)
		{
			var tenantId = AbpSession.GetTenantId();

			var r = new FileDto("사정내역.pdf", "application/pdf");

			var cntx = await GetDbContextAsync();

			// Evaluations are read in the order the query returns them, which is not tied to the
			// order of input.Ids.
			var evals = await cntx.Evaluations
							.Where(x => x.TenantId == tenantId && input.Ids.Contains(x.Id))
							.ToListAsync();

			string[] fileNames = evals.Select(x => x.PdfFileId).ToArray();
			// Each call merges into its own file (tenant id plus a new GUID), so calls at the same time
			// do not write or read each other's merged file.
			var mergedFilePath = Path.Combine(WebHostEnv.WebRootPath + @"/temp/", $"{tenantId}-{Guid.NewGuid()}-사정내역.pdf");

			// Throws only when no evaluations were found. Evaluations whose stored PDF is missing
			// are skipped in the loop below.
			if (fileNames.Length <= 0)
				throw new AbpException($"[{r.FileName}]를 만들기 위한 원본 PDF 파일이 없습니다.");

			// 모든 정보를 담은 PDF Merge.
			using (var mergingDocument = new PdfDocument(new PdfWriter(mergedFilePath)))
			{
				var merger = new PdfMerger(mergingDocument);

				foreach (var fileName in fileNames)
				{
					var file = fileName;
					// Stored file ids without an extension get ".pdf" appended.
					if (Path.HasExtension(file) == false)
						file += ".pdf";

					// Source PDFs are read from the same report folder that the screen PDF export
					// copies into.
					var path = Path.Combine(WebHostEnv.WebRootPath + @"/evaluation/LDI-사정결과", file);
					if (System.IO.File.Exists(path) == true)
					{
						// Every page of each source PDF is appended in turn.
						using (var source = new PdfDocument(new PdfReader(path)))
							merger.Merge(source, 1, source.GetNumberOfPages());
					}
				}
			}

			// The merged file is read only after the using block has closed the document.
			TempFileCacheManager.SetFile(r.FileToken, System.IO.File.ReadAllBytes(mergedFilePath));

			return r;
		}

		#region Filtering values
		/// <summary>
		/// Loads one evaluation of the session's tenant by id, excluding deleted ones. It returns
		/// null when none is found, unless throwNotFound is true, which raises a 404
		/// UserFriendlyException. The entity is read with tracking, unlike the list queries.
		/// </summary>
		private async Task<Peltafen.Compliance.LdiModule.Evaluation> GetEvaluationAsync(
			ComplianceDbContext cntx, long id, bool throwNotFound = false)
		{
			var tenantId = AbpSession.GetTenantId();

			var eval = await cntx.Evaluations
				.Where(x => x.TenantId == tenantId && x.Id == id && x.IsDeleted == false)
				.FirstOrDefaultAsync();

			if (eval == null && throwNotFound == true)
				throw new UserFriendlyException(404, $@"입력한 [{id}] 식별자에 해당하는 사정 내역이 없습니다.");

			return eval;
		}
		#endregion
	}
}
