using Peltafen.Compliance.RiskMatrix;
using Abp.Domain.Repositories;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Evaluations;
using System;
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

        public ComputationResult ComputeIgr(ComplianceDbContext cntx, int tenantId, long personId, DateTime? fromPeriod, DateTime? toPeriod, FunctionParameterCollection parameters, RangeConceptItemCollection rangeItems, FunctionConceptIgrMapOptionCollection igrMapOptions)
        {
            return null;
        }

        public FunctionIgrMapOptionDescriptor[] GetIgrMapOptions(int? tenantId)
        {
            return null;
        }

        public NameValue[] GetParameterOptions(int? tenantId, ComplianceDbContext cntx, string parameterName, NameValue[] parameters)
        {
            return null;
        }

        public FunctionParameterDescriptor[] GetParameters(int? tenantId, ComplianceDbContext cntx)
        {
            return null;
        }
    }
}
