/*
 * Contract for a risk matrix concept function. The function names and describes itself and states
 * how its result maps to an IGR. It computes a person's IGR over an optional period from
 * parameters, range items and map options. It also lists the map options and parameters it
 * accepts, along with the selectable values of each parameter.
 */
using System;
using Abp;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.RiskMatrix.Functions;
using Peltafen.Compliance.RiskMatrix.Parametrization;

namespace Peltafen.Compliance.RiskMatrix
{
    /// <summary>
    /// A function the risk matrix uses to grade a concept for a person.
    /// </summary>
    public interface IRiskMatrixConceptFunction
    {
        string FunctionName { get; }

        string DisplayName { get; }

        string Description { get; }

        IgrMapMode IgrMapMode { get; }

        ComputationResult ComputeIgr(ComplianceDbContext cntx, int tenantId, long personId, DateTime? fromPeriod, DateTime? toPeriod, FunctionParameterCollection parameters, RangeConceptItemCollection rangeItems, FunctionConceptIgrMapOptionCollection igrMapOptions);

        FunctionIgrMapOptionDescriptor[] GetIgrMapOptions(int? tenantId);

        NameValue[] GetParameterOptions(int? tenantId, ComplianceDbContext cntx, string parameterName, NameValue[] parameters);

        FunctionParameterDescriptor[] GetParameters(int? tenantId, ComplianceDbContext cntx);
    }
}
