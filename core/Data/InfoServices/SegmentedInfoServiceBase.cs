using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Runtime.Session;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.LdiModule;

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

        public IRepository<HostSource> HostSourceRepository { get; set; }

        public abstract string ServiceName { get; }

        public abstract Task<DataSet[]> GetDataSetsAsync(int? tenantId);

        /// <summary>
        /// The distinct values the data set's rows hold in the column.
        /// </summary>
        public virtual async Task<NameValue[]> GetDataSetColumnValueOptions(int? tenantId, string dataSetName, string columnName)
        {
            var dataSet = await GetDataSetByName(tenantId, dataSetName);
            if (dataSet == null)
                return new NameValue[0];
            var data = dataSet.Search(tenantId, GetSearchDataControlId(), SearchCriteria.Build());
            var index = Array.FindIndex(data.Columns, x => string.Equals(x, columnName, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? new NameValue[0] : data.Rows.Select(x => Convert.ToString(x[index], CultureInfo.InvariantCulture)).Distinct().Select(x => new NameValue(x, x)).ToArray();
        }

        /// <summary>
        /// The column's values that start with the values picked in the earlier steps.
        /// </summary>
        public virtual async Task<NameValue[]> GetDataSetColumnBuildStepOptions(int? tenantId, string dataSetName, string dataSetColumnName, int step, string[] selectedValues)
        {
            var prefix = string.Concat(selectedValues ?? new string[0]);
            return (await GetDataSetColumnValueOptions(tenantId, dataSetName, dataSetColumnName)).Where(x => x.Value.StartsWith(prefix)).ToArray();
        }

        public abstract Task<RuleResult> ExecuteRuleAsync(int? tenantId, long personId, Rule rule);

        public abstract int GetRiskAssessmentSegmentedDataCount(int? tenantId, string dataSetName, string entityIdKind, object entityId, DateTime? from, DateTime? to);

        public abstract IEnumerable<IDataModel> GetRiskAssessmentSegmentedData(int? tenantId, string dataSetName, string entityIdKind, object entityId, DateTime? from, DateTime? to);

        /// <summary>
        /// The data sources of the given host source kinds.
        /// </summary>
        protected async Task<List<DataSource>> GetLdiHostSourcesAsync(int? tenantId, List<string> kinds)
        {
            var sources = (await HostSourceRepository.GetAllListAsync(x => kinds.Contains(x.Kind.Name) && (x.TenantId == null || x.TenantId == tenantId))).Select(x => x.Name).ToList();
            return await DataSourceRepository.GetAllListAsync(x => sources.Contains(x.Code));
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
            var definition = DataSetRepository.FirstOrDefault(x => x.Name == rule.Source.Kind);
            return definition == null ? null : new DataSet(definition);
        }

        protected string GetSearchDataControlId()
        {
            return "SearchData";
        }

        protected string GetVariableQueryControlId()
        {
            return "VariableQuery";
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
        /// Creates or updates the data set's view columns named by the conditions. The first is the key column "Id";
        /// a column the data set lacks is added to it, typed by the condition's value.
        /// </summary>
        protected async Task<List<DataSetViewColumn>> CreateOrUpdateDataSetViewColumns(Stack<SearchCondition> conditions, int dataSetId)
        {
            var owner = (await DataSetRepository.GetAsync(dataSetId)).Code;
            var result = new List<DataSetViewColumn> { ViewColumn(owner, "Id", DataSetViewColumnType.Number) };
            foreach (var condition in conditions.Reverse().Where(x => x.Column != null).GroupBy(x => x.Column).Select(x => x.First()))
            {
                var column = await DataSetColumnRepository.FirstOrDefaultAsync(x => x.DataSetId == dataSetId && x.Name == condition.Column)
                    ?? await DataSetColumnRepository.InsertAsync(new DataSetColumn
                    {
                        DataSetId = dataSetId,
                        Name = condition.Column,
                        ColumnType = condition.Value is bool ? DataSetViewColumnType.Boolean : DataSetViewColumnType.Number
                    });
                result.Add(ViewColumn(owner, column.Name, column.ColumnType));
            }
            return result;
        }

        private static DataSetViewColumn ViewColumn(string owner, string name, DataSetViewColumnType type)
        {
            return new DataSetViewColumn
            {
                Owner = owner,
                Name = name,
                Type = type,
                PropertyInfoKind = PropertyInfoKind.Value,
                DatabaseObjectPropertyInfo = new DatabaseObjectPropertyInfo
                {
                    Name = name,
                    Type = type,
                    PropertyInfoKind = PropertyInfoKind.Value,
                    DatabaseObjectPropertyValueInfo = new DatabaseObjectPropertyValueInfo { Expression = name }
                },
                IsDefault = true
            };
        }

        /// <summary>
        /// The rows that show the rule's result.
        /// </summary>
        protected Task<IEnumerable<IDataModel>> CreateRuleResultData(int? tenantId, RuleResult result)
        {
            return Task.FromResult<IEnumerable<IDataModel>>(new[] { new DataModel(new object[] { result.Rule.Id, result.Passed }, result.Passed) });
        }
    }
}
