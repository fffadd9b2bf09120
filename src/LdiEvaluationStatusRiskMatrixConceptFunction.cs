/*
 * Risk matrix concept function that grades a person by the final result of their latest LDI
 * evaluation. ComputeIgr reads evaluations through the given database context, and
 * GetIgrMapOptions offers the evaluation result names that the map is keyed on, so both sides use
 * the same names. The function declares no parameters.
 */
using Peltafen.Compliance.RiskMatrix;
using Abp.Domain.Repositories;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Evaluations;
using System;
using System.Linq;
using Peltafen.Compliance.RiskMatrix.Functions;
using Peltafen.Compliance.RiskMatrix.Parametrization;
using Microsoft.EntityFrameworkCore;
using Abp.Extensions;
using Abp;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.Chart;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiEvaluationStatusRiskMatrixConceptFunction : ComplianceDomainServiceBase, IRiskMatrixConceptFunction
    {
        public string FunctionName => "LdiEvaluationsRiskIndicator";

        public string DisplayName => "Indicador baseado em LDI";

        public string Description => "Indicador com graduação de risco do status de avaliações LDI";

        public IgrMapMode IgrMapMode => IgrMapMode.FunctionIgrMap;

        /// <summary>
        /// The final result of the person's latest LDI evaluation in the period, graded by the concept's map.
        /// </summary>
        public ComputationResult ComputeIgr(ComplianceDbContext cntx, int tenantId, long personId, DateTime? fromPeriod, DateTime? toPeriod, FunctionParameterCollection parameters, RangeConceptItemCollection rangeItems, FunctionConceptIgrMapOptionCollection igrMapOptions)
        {
            // Deleted evaluations and those without a final result are skipped, and a null period
            // bound leaves that side of the range open. The newest EvaluatedOn wins, with the
            // higher Id breaking ties, and no matching row gives a null status.
            var status = cntx.Evaluations
                .Where(x => x.TenantId == tenantId && x.CandidatClientId == personId && !x.IsDeleted && x.FinalResultId != null
                    && (fromPeriod == null || x.EvaluatedOn >= fromPeriod) && (toPeriod == null || x.EvaluatedOn <= toPeriod))
                .OrderByDescending(x => x.EvaluatedOn).ThenByDescending(x => x.Id)
                .Select(x => x.FinalResultId).FirstOrDefault();

            // The status becomes its enum name, the same text GetIgrMapOptions offers, so a map
            // entry with that name sets Igr. A final result of Yes gives Value "Yes" and the Igr
            // mapped to "Yes". A value with no enum member turns into its number as text and
            // matches no option.
            var result = new ComputationResult { Value = status == null ? null : ((EvaluationResultType)status).ToString() };
            if (result.Value != null && igrMapOptions != null && igrMapOptions.TryGetValue(result.Value, out var igr))
                result.Igr = igr;
            return result;
        }

        /// <summary>
        /// One option for each evaluation result.
        /// </summary>
        public FunctionIgrMapOptionDescriptor[] GetIgrMapOptions(int? tenantId)
        {
            // Each option uses the enum member name as both its Name and its Value, which is the
            // text ComputeIgr looks up.
            return Enum.GetNames<EvaluationResultType>().Select(x => new FunctionIgrMapOptionDescriptor { Name = x, Value = x }).ToArray();
        }

        /// <summary>
        /// The function takes no parameters.
        /// </summary>
        public NameValue[] GetParameterOptions(int? tenantId, ComplianceDbContext cntx, string parameterName, NameValue[] parameters)
        {
            return new NameValue[0];
        }

        /// <summary>
        /// No parameters are declared, matching the empty options returned above.
        /// </summary>
        public FunctionParameterDescriptor[] GetParameters(int? tenantId, ComplianceDbContext cntx)
        {
            return new FunctionParameterDescriptor[0];
        }
    }
}
