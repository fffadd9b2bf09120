using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Runtime.Session;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;

namespace Peltafen.Compliance.Data.InfoServices
{
    /// <summary>
    /// Base of the services that offer data sets to segments and evaluate segment rules for a person.
    /// </summary>
    public abstract class SegmentedInfoServiceBase : DomainService
    {
        /// <summary>
        /// Id of the rule whose segment the risk assessment reads.
        /// </summary>
        protected const string ReservedRuleId = "0";

        public IAbpSession AbpSession { get; set; }

        public IRepository<DataSetDefinition> DataSetRepository { get; set; }

        public IRepository<DataSetColumn> DataSetColumnRepository { get; set; }

        public IRepository<DataSource> DataSourceRepository { get; set; }

        public abstract string ServiceName { get; }

        public abstract Task<DataSet[]> GetDataSetsAsync(int? tenantId);

        public virtual Task<NameValue[]> GetDataSetColumnValueOptions(int? tenantId, string dataSetName, string columnName)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        public virtual Task<NameValue[]> GetDataSetColumnBuildStepOptions(int? tenantId, string dataSetName, string dataSetColumnName, int step, string[] selectedValues)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        public abstract Task<RuleResult> ExecuteRuleAsync(int? tenantId, long personId, Rule rule);

        public abstract int GetRiskAssessmentSegmentedDataCount(int? tenantId, string dataSetName, string entityIdKind, object entityId, DateTime? from, DateTime? to);

        public abstract IEnumerable<IDataModel> GetRiskAssessmentSegmentedData(int? tenantId, string dataSetName, string entityIdKind, object entityId, DateTime? from, DateTime? to);

        /// <summary>
        /// The data sources of the given host source kinds.
        /// </summary>
        protected Task<List<DataSource>> GetLdiHostSourcesAsync(int? tenantId, List<string> kinds)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        protected async Task<DataSet> GetDataSetByName(int? tenantId, string name)
        {
            var definition = await DataSetRepository.FirstOrDefaultAsync(x => x.Name == name);
            return definition == null ? null : new DataSet(definition);
        }

        /// <summary>
        /// The data set the rule's own source reads.
        /// </summary>
        protected DataSet GetRuleSourceDataSet(Rule rule)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        protected string GetSearchDataControlId()
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        protected string GetVariableQueryControlId()
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        /// <summary>
        /// The value as the column's type holds it.
        /// </summary>
        protected object ConvertValue(DataSetViewColumnType columnType, string value)
        {
            switch (columnType)
            {
                case DataSetViewColumnType.Boolean:
                    return bool.Parse(value);
                case DataSetViewColumnType.Number:
                    return decimal.Parse(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        /// <summary>
        /// Creates or updates the data set's view columns named by the conditions.
        /// </summary>
        protected Task<List<DataSetViewColumn>> CreateOrUpdateDataSetViewColumns(Stack<SearchCondition> conditions, int dataSetId)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        /// <summary>
        /// The rows that show the rule's result.
        /// </summary>
        protected Task<IEnumerable<IDataModel>> CreateRuleResultData(int? tenantId, RuleResult result)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }
    }
}
