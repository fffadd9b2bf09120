/*
 * Serves the LDI data sets to the segmented rule engine. It lists the data sets tied to LDI host
 * sources, offers code-based pick lists for country, region and realm columns, and evaluates a
 * rule for one person. Evaluation goes through BuildSegmentFromRuleAsync, which turns each
 * predicate's groups into a stack of search conditions and a segment. A plain rule then needs one
 * search for the person's row; a rule with history uses ExecuteRuleAgainstSegmentAsync, which
 * steps back through dated variable values. The risk-assessment methods block on async calls
 * through Task.Run and Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Extensions;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiSegmentedInfoService : SegmentedInfoServiceBase, ITransientDependency
    {
        public override string ServiceName => "LdiSegmentedInfoService";

        /// <summary>
        /// Returns an empty array when the session lacks the LDI feature. Otherwise each data set
        /// referenced by an LDI host source gets its column count as Takes and its data source
        /// count as Matches. A set with, say, 5 columns and 0 sources is still returned but marked
        /// not Compatible.
        /// </summary>
        public override async Task<DataSet[]> GetDataSetsAsync(int? tenantId)
        {
            var dts = new List<DataSet>();

            if (!await AbpSession.HasFeatureAsync(Feature.Compliance.Ldi))
                return dts.ToArray();

            Logger.Info($"{nameof(LdiSegmentedInfoService)}.{nameof(GetDataSetsAsync)}: Take");

            // Host sources are fetched for the list { "LDI" }; their DataSetId values pick the
            // data sets loaded next.
            var hostSources = await GetLdiHostSourcesAsync(tenantId, new List<string>() { "LDI" });

            // Create data sets
            var dsts = await DataSetRepository.GetAllListAsync(x => hostSources.Select(s => s.DataSetId).Any(ds => ds == x.Id));
            foreach (var dst in dsts)
            {
                var dt = new DataSet(dst);
                dt.Takes = await DataSetColumnRepository.CountAsync(x => x.DataSetId == dst.Id);
                dt.Matches = await DataSourceRepository.CountAsync(x => x.DataSetId == dst.Id);
                // Exclusions are not counted here and are reported as zero for every set.
                dt.Exclusions = 0;
                dt.Compatible = true;

                if (dt.Takes == 0 || dt.Matches == 0)
                {
                    dt.Compatible = false;
                }

                dts.Add(dt);
            }

            Logger.Info($"{nameof(LdiSegmentedInfoService)}.{nameof(GetDataSetsAsync)}: Give");

            return dts.ToArray();
        }

        /// <summary>
        /// Handles only the country, region and realm columns, matched without regard to case, and
        /// only when a data set name is given; every other request goes to the base class. The
        /// answer lists every data source of the set as a name/code pair rather than distinct
        /// column values, so all three columns get the same list.
        /// </summary>
        public override async Task<NameValue[]> GetDataSetColumnValueOptions(int? tenantId, string dataSetName, string columnName)
        {
            var needsDistValues = new string[] { "country", "region", "realm" };
            if (string.IsNullOrEmpty(dataSetName) || needsDistValues.Any(c => string.Equals(columnName, c, StringComparison.OrdinalIgnoreCase)) == false)
                return await base.GetDataSetColumnValueOptions(tenantId, dataSetName, columnName);

            var dataSet = await GetDataSetByName(tenantId, dataSetName);

            // The switch matches the lower-cased name, as the filter above ignores case.
            switch (columnName.ToLowerInvariant())
            {
                case "country":
                case "region":
                case "realm":
                    return (await DataSourceRepository.GetAllListAsync(x => x.DataSetId == dataSet.Id)).Select(x => new NameValue(x.Name, x.Code)).ToArray();

            }
            return null;
        }

        /// <summary>
        /// Builds one level of a code hierarchy in which each level is two characters of a data
        /// source code. Step 0 reads every source of the set. A later step reads only sources whose
        /// code starts with the selected values joined together, so selectedValues must be non-null
        /// then. Empty names, a negative step or a column other than country, region and realm go
        /// to the base class.
        /// </summary>
        public override async Task<NameValue[]> GetDataSetColumnBuildStepOptions(int? tenantId, string dataSetName, string dataSetColumnName, int step, string[] selectedValues)
        {
            var needsOptions = new string[] { "country", "region", "realm" };

            if ((string.IsNullOrEmpty(dataSetName) || string.IsNullOrEmpty(dataSetColumnName) || step < 0))
                return await base.GetDataSetColumnBuildStepOptions(tenantId, dataSetName, dataSetColumnName, step, selectedValues);

            if (needsOptions.Any(c => string.Equals(dataSetColumnName, c, StringComparison.OrdinalIgnoreCase)) == false)
                return await base.GetDataSetColumnBuildStepOptions(tenantId, dataSetName, dataSetColumnName, step, selectedValues);

            var dataSet = await GetDataSetByName(tenantId, dataSetName);
            var dataSetColumn = await DataSetColumnRepository.FirstOrDefaultAsync(x => x.DataSetId == dataSet.Id && x.Name.ToLower() == dataSetColumnName.ToLower());

            if (needsOptions.Any(c => string.Equals(dataSetColumnName, c, StringComparison.OrdinalIgnoreCase)))
            {
                var sources = new List<NameValue>();
                IQueryable<Data.InfoServices.DataSource> result = null;
                // Ordering by code makes the first source of each two-character group supply the
                // shown name. With codes "NLNH01" (name A) and "NLZH01" (name B) at step 0, only
                // "NL" with name A is returned.
                if (step == 0)
                    result = DataSourceRepository.GetAll().Where(x => x.DataSetId == dataSet.Id).OrderBy(x => x.Code);
                else
                    result = DataSourceRepository.GetAll().Where(x => x.DataSetId == dataSet.Id && x.Code.StartsWith(string.Join("", selectedValues))).OrderBy(x => x.Code);

                var items = result?.ToArray();

                if (items != null)
                    foreach (var item in items)
                    {
                        // The value is the two characters of the step; with step 1 and code
                        // "NLZH01" the value is "ZH". A code that ends before the step is skipped.
                        if (item.Code.Length < (step + 1) * 2) continue;
                        var trgCode = item.Code.Substring(step * 2, 2);
                        // Values are compared as text, so a fragment already offered is dropped
                        // and each fragment appears once.
                        if (sources.Any(x => x.Value.ToString() == trgCode)) continue;
                        sources.Add(new NameValue(item.Name, trgCode));
                    }

                return sources.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Builds the rule's segment, then decides Passed in one of two ways. In both cases Hits
        /// comes from CreateRuleResultData over the finished result.
        /// </summary>
        public override async Task<RuleResult> ExecuteRuleAsync(int? tenantId, long personId, Rule rule)
        {
            RuleResult result = new RuleResult(rule);

            var segment = await BuildSegmentFromRuleAsync(tenantId, personId, rule);

            if (rule.WithHistory == true)
            {
                // The history search returns a boxed DateTime or null. A null fails the rule, and
                // so does default(DateTime), which marks a missing column.
                result.Passed = await ExecuteRuleAgainstSegmentAsync(segment, tenantId, personId, rule) is DateTime found && found != default(DateTime);
            }
            else
            {
                // A null segment, which BuildSegmentFromRuleAsync returns for a rule with no
                // predicates, fails the rule.
                if (segment != null)
                {
                    // Only return result if the entity is part of the segment
                    var control = await segment.Owner.MakeControlAsync(GetSearchDataControlId());

                    // The search keeps the row whose Id is personId and joins the segment under
                    // the key formed by the rule id, an underscore and the owner code; rule 42 on
                    // owner code "LDI" gives "42_LDI". Passed needs exactly one row, so zero or
                    // duplicate rows fail.
                    var data = segment.Owner.Search(tenantId, control.Id,
                        SearchCriteria.Build(
                            new SearchCondition(SearchCondition.LeftBracket, true),
                            new SearchCondition("Id", SearchOperator.EqualTo, personId),
                            SearchCondition.And,
                            new SearchCondition(SearchCondition.Parameter, "@Person", true),
                            new SearchCondition(SearchCondition.Parameter, "@Segment", true),
                            new SearchCondition(SearchCondition.JoinSegmentByRule, rule.Id + "_" + segment.Owner.Code),
                            new SearchCondition(SearchCondition.RightBracket, true)
                        ));

                    // Only one row should be returned for given personId
                    result.Passed = data.Rows.Length == 1;
                }
                else
                    result.Passed = false;
            }

            result.Hits = await CreateRuleResultData(tenantId, result);

            return result;
        }

        /// <summary>
        /// Walks the rule's predicates in order, turning each predicate's groups into a stack of
        /// SearchConditions. A group gets a bracket, each parameter a bracketed join-by-rule block,
        /// and AND or OR entries go between them. The stack and the data set feed
        /// CreateOrUpdateDataSetViewColumns. The first predicate creates the segment from the
        /// chosen owner, and later predicates add their conditions to it.
        /// </summary>
        private async Task<Segment> BuildSegmentFromRuleAsync(int? tenantId, long personId, Rule rule)
        {
            DatabaseObject owner = null;
            DatabaseObject parent = null;
            Segment segment = null;
            var setIndex = 0;
            var dataSet = default(DataSet);
            var segmentCriteria = string.Empty;

            // dataSet lives outside the loop, so a predicate with no source of its own and no rule
            // source reuses the previous predicate's data set.
            foreach (var ps in rule.Predicates)
            {
                // ruleCondition only joins the predicate's expressions as "[a] AND [b]" for the
                // log lines and warning below; the search conditions are built separately.
                var ruleCondition = string.Empty;
                foreach (var ruleParameter in ps.Parameters)
                {
                    if (ruleCondition != string.Empty)
                        ruleCondition += " AND ";

                    ruleCondition += "[" + ruleParameter.Expression + "]";
                }

                Logger.Info($"{nameof(LdiSegmentedInfoService)}.ExecuteSegmentedRuleAsync: EvaluateSegmentPredicate [{ps.Id}] {ruleCondition}");

                if (rule.Source != null)
                {
                    dataSet = GetRuleSourceDataSet(rule);
                }
                else if (ps.Source != null)
                {
                    dataSet = await GetDataSetByName(tenantId, ps.Source.Kind);
                }

                SearchCondition ssc = null;
                var sscs = new Stack<SearchCondition>();
                var excludeForGroup = false;
                foreach (var ruleGroup in ps.Groups)
                {
                    // A group with no criteria adds nothing to the stack, not even brackets.
                    if (ruleGroup.Criteria.Count == 0) continue;

                    ssc = new SearchCondition(SearchCondition.LeftBracket, true);
                    sscs.Push(ssc);

                    foreach (var ruleParameter in ruleGroup.Parameters)
                    {
                        // Parameters with an empty value are skipped before any condition or OR is
                        // pushed.
                        if (ruleParameter.Value == string.Empty) continue;

                        Logger.Info($"{nameof(LdiSegmentedInfoService)}.ExecuteSegmentedRuleAsync: EvaluateRule {rule.Id} => Segment Parameter [{ps.Id}] {ruleParameter.Expression}");

                        // The predicate whose Expression appears inside any of the group's
                        // criteria strings decides the branch below. When none matches,
                        // rulePredicate is null and the bracketed block is built.
                        var rulePredicate = rule.Predicates.FirstOrDefault(x => ruleGroup.Criteria.Exists(c => c.Contains(x.Expression)));

                        // HACK
                        // If we have two rules in one group, we are dealing with a OR condition.
                        if (ruleGroup.Parameters.Count(x => x.Value != string.Empty) == 2 && (excludeForGroup == false))
                        {
                            // The OR goes in only when the group has exactly two non-empty values
                            // and the current condition has criteria text; a group with three
                            // non-empty values gets no OR.
                            if (ssc.Criteria != string.Empty)
                            {
                                ssc = new SearchCondition(SearchCondition.Or, true);
                                sscs.Push(ssc);
                            }
                        }

                        // Condition and Snomed predicates, compared without regard to case, give a
                        // bare Boolean comparison with no brackets or join, then move on to the
                        // next parameter.
                        if ((safeEquals(rulePredicate?.Source?.Kind, "Condition")) || (safeEquals(rulePredicate?.Source?.Kind, "Snomed")))
                        {
                            if ((string.Equals(ruleParameter.Operator, SearchOperator.In.ToString(), StringComparison.OrdinalIgnoreCase)) && (ruleParameter.Values != null) && (ruleParameter.Values.Length > 0))
                            {
                                ssc = new SearchCondition(DataSetViewColumnType.Boolean.ToString(), SearchOperator.In, ruleParameter.Values);
                                sscs.Push(ssc);

                                // ssc is set to And but not pushed; it only feeds the OR check for
                                // the next parameter.
                                if (ruleGroup.Criteria.Count > 1) ssc = SearchCondition.And;
                            }

                            if ((string.Equals(ruleParameter.Operator, SearchOperator.EqualTo.ToString(), StringComparison.OrdinalIgnoreCase))
                                && (ruleParameter.Value != null))
                            {
                                // The value test is ordinal and case-sensitive, so "true" gives
                                // true while "True" or "1" give false.
                                ssc = new SearchCondition(DataSetViewColumnType.Boolean.ToString(), SearchOperator.EqualTo, ruleParameter.Value == "true");
                                sscs.Push(ssc);

                                if (ruleGroup.Criteria.Count > 1) ssc = SearchCondition.And;
                            }

                            continue;
                        }

                        // Record wrapped condition
                        ssc = new SearchCondition(SearchCondition.LeftBracket, true);
                        sscs.Push(ssc);
                        {
                            // HACK
                            if (ssc.Criteria != string.Empty) sscs.Push(SearchCondition.And);
                            // The join key is the rule id and the data set code joined by an
                            // underscore, the same form the search in ExecuteRuleAsync uses.
                            sscs.Push(new SearchCondition(SearchCondition.JoinSegmentByRule, rule.Id + "_" + dataSet.Code));

                            // A Database parameter compares a column named after a query parameter
                            // with personId, which ties the row to the person being evaluated.
                            if (ruleParameter.Source == SegmentSources.Database)
                            {
                                // QUERY
                                var ruleParamter = rule.Source?.Query.Parameters.FirstOrDefault(x => ruleParameter.Expression.Contains(x));
                                // The rule's query parameters are tried first. The predicate's are
                                // used when the rule has no source or none of its names occurs in
                                // the expression.
                                if ((ruleParamter == null) || (rule.Source == null))
                                {
                                    // QUERY
                                    ruleParamter = ps.Source?.Query.Parameters.FirstOrDefault(x => ruleParameter.Expression.Contains(x));
                                }

                                // The column is the parameter name plus "ID", so "Patient" gives
                                // "PatientID", and an empty operator means EqualTo. When no name
                                // matches, only a warning is logged and ssc still holds the left
                                // bracket pushed above.
                                if (ruleParamter != null)
                                    ssc = new SearchCondition(ruleParamter + "Id".ToUpper(),
                                        !string.IsNullOrEmpty(ruleParameter.Operator)
                                        ? ruleParameter.Operator.ToSearchOperator()
                                        : SearchOperator.EqualTo,
                                        personId);
                                else
                                    Logger.Warn($"{nameof(LdiSegmentedInfoService)}.ExecuteSegmentedRuleAsync: {ruleCondition} {ruleParamter} not found in {rule.Source}");
                            }
                            else if (ruleParameter.Source == SegmentSources.Constant)
                            {
                                // The column is matched by exact name within the current data set.
                                // ConvertValue turns the text value into the column's type before
                                // comparison.
                                var dataSetColumn = await DataSetColumnRepository.FirstOrDefaultAsync(x => x.DataSetId == dataSet.Id && x.Name == ruleParameter.Expression);
                                // A parameter whose column is missing in the data set is skipped
                                // with a warning, its left bracket closed on the stack.
                                if (dataSetColumn == null)
                                {
                                    Logger.Warn($"{nameof(LdiSegmentedInfoService)}.ExecuteSegmentedRuleAsync: Column not found for Rule [{ruleParameter.Id}]");
                                    sscs.Push(new SearchCondition(SearchCondition.RightBracket, true));
                                    continue;
                                }

                                ssc = new SearchCondition(dataSetColumn.Name,
                                    !string.IsNullOrEmpty(ruleParameter.Operator)
                                    ? ruleParameter.Operator.ToSearchOperator()
                                    : SearchOperator.EqualTo,
                                    ConvertValue(dataSetColumn.ColumnType, ruleParameter.Value));
                            }

                            // A comparison is recorded; an empty condition takes off the top stack
                            // entry instead of adding an AND.
                            if (ssc.Column != null) sscs.Push(ssc);
                            if (ssc.Criteria != string.Empty) sscs.Push(SearchCondition.And);
                            else if (sscs.Count > 0) sscs.Pop(); // HACK, we have a extra configuration that we should not have

                            if (excludeForGroup)
                                sscs.Push(new SearchCondition(SearchCondition.Not, true));

                            // Each parameter block ends with its own right bracket, matching the
                            // left bracket pushed at its start.
                            ssc = new SearchCondition(SearchCondition.RightBracket, true);
                            sscs.Push(ssc);
                        }
                        // After a parameter, ssc becomes And when the group has more than one
                        // criterion and null otherwise; the next parameter's OR check reads it.
                        if (ruleGroup.Criteria.Count > 1) ssc = SearchCondition.And;
                        else ssc = null;
                    }

                    // Store Rule id to segment
                    segmentCriteria += ruleGroup.Id + " ";
                    // This right bracket closes the group's opening bracket.
                    ssc = new SearchCondition(SearchCondition.RightBracket, true);
                    sscs.Push(ssc);

                    // Whatever ssc holds after the last group also steers the owner choice below,
                    // where only a column of "Number" selects a table.
                    if (ruleGroup.Rules.Count > 1) ssc = SearchCondition.And;
                    else ssc = null;
                }

                // The stack is turned into stored view columns for the data set. Each is copied
                // into a new DataSetViewColumn, so the flags and expressions set below change only
                // the copies.
                var dataSetViewColumns = await CreateOrUpdateDataSetViewColumns(sscs, dataSet.Id);
                var viewColumns = new List<DataSetViewColumn>();
                foreach (var dataSetViewColumn in dataSetViewColumns)
                {
                    var viewColumn = new DataSetViewColumn()
                    {
                        Owner = dataSetViewColumn.Owner,
                        Name = dataSetViewColumn.Name,
                        DatabaseObjectPropertyInfo = new DatabaseObjectPropertyInfo()
                        {
                            Name = dataSetViewColumn.Name,
                            Type = dataSetViewColumn.Type,
                            PropertyInfoKind = dataSetViewColumn.PropertyInfoKind,
                            DatabaseObjectPropertyValueInfo = new DatabaseObjectPropertyValueInfo()
                            {
                                Min = dataSetViewColumn.DatabaseObjectPropertyInfo.DatabaseObjectPropertyValueInfo.Min,
                                Max = dataSetViewColumn.DatabaseObjectPropertyInfo.DatabaseObjectPropertyValueInfo.Max,
                            }
                        },
                        Options = dataSetViewColumn.Options,
                        Modifier = dataSetViewColumn.Modifier,
                        Alias = dataSetViewColumn?.Alias,
                        IsTracked = dataSetViewColumn.IsTracked,
                        IsDefault = dataSetViewColumn.IsDefault,
                        IsAggregated = dataSetViewColumn.IsAggregated,
                        WithAggregateCount = dataSetViewColumn.WithAggregateCount,
                        MakeDistribution = dataSetViewColumn.MakeDistribution,
                        IsHighlighted = dataSetViewColumn.IsHighlighted                                    
                    };

                    // A transposed column borrows the expression of the view column named by its
                    // Expression. When no column has that name, it is left out of the segment.
                    if (dataSetViewColumn.DatabaseObjectPropertyInfo.PropertyInfoKind == PropertyInfoKind.TransposedColumn)
                    {
                        // Resolve source pivot column
                        var sourceViewColumn = dataSetViewColumns.FirstOrDefault(x => x.Name == dataSetViewColumn.DatabaseObjectPropertyInfo.DatabaseObjectPropertyValueInfo.Expression);
                        if(sourceViewColumn == null)
                        {
                            Logger.Info($"Could not resolve source pivot column for dataset view column '{dataSetViewColumn.Name}', skip adding view column '{viewColumn.Name}' to segment.");
                            continue;
                        }

                        viewColumn.ColumnExpr = sourceViewColumn.ColumnExpr;                        
                    }

                    if (dataSetViewColumn.DatabaseObjectPropertyInfo.PropertyInfoKind == PropertyInfoKind.Value)
                    {
                        viewColumn.ColumnExpr = QueryGeneratorHelper.BuildDataSetViewColumnExpression(dataSetViewColumn);
                    }

                    #region FixedProperties
                    // Any modifier marks the copy aggregated. Because IsAggregated is set just
                    // before the Count test, a Count column's expression is always wrapped:
                    // "[Flag]" becomes "SUM(CAST([Flag] AS INT))".
                    if (dataSetViewColumn.Modifier != DataSetViewColumnModifiers.None)
                    {
                        Logger.Info($"Adding fixed property for aggregation column '{dataSetViewColumn.Name}'");

                        viewColumn.IsAggregated = true;

                        if (dataSetViewColumn.Modifier == DataSetViewColumnModifiers.Count)
                            viewColumn.ColumnExpr = (viewColumn.IsAggregated == true)
                                ? $"SUM(CAST({viewColumn.ColumnExpr} AS INT))"
                                : viewColumn.ColumnExpr;
                    }
                    #endregion

                    // Top row defines key and alias
                    if (viewColumns.Count == 0)
                    {
                        // The first column actually added, not the first one read, becomes the key
                        // with alias "Person.Id", replacing any alias it had. A skipped transposed
                        // column passes the key on to the next column.
                        viewColumn.IsKey = true;
                        viewColumn.Alias = "Person.Id";
                    }

                    if (viewColumn.IsDefault == true && viewColumn.Alias == null)
                        viewColumn.Alias = viewColumn.Name;

                    viewColumns.Add(viewColumn);
                }

                // Resolve owner
                {
                    // The owner is a Table over the data set when the last ssc names the Number
                    // column type (ignoring case) or the rule has its own source; otherwise it is
                    // a View over the data set.
                    if (parent != null) owner = parent;
                    else
                        if (string.Compare(ssc?.Column, DataSetViewColumnType.Number.ToString(), true) == 0) owner = new Data.Query.Table(dataSet);
                    else if (rule.Source != null) owner = new Data.Query.Table(dataSet);
                    else
                        owner = new View(dataSet);
                }

                // Only the first predicate creates the segment. A user-defined rule source builds
                // it from the conditions alone; otherwise the view columns are passed too.
                if (setIndex == 0)
                {
                    if (rule.Source != null) // User defined
                    {
                        segment = await owner.MakeSegmentAsync(GetSearchDataControlId(), sscs);
                    }
                    else
                    {
                        segment = await owner.MakeSegmentAsync(GetSearchDataControlId(), viewColumns.ToArray(), sscs);
                    }

                    owner = new View(segment);
                }
                else
                {
                    // Merge rule segment conditions
                    sscs.Pop();
                    // A later predicate first drops the top entry of its stack, normally its last
                    // group's closing bracket, then pushes the rest onto the segment's conditions.
                    // Enumerating a Stack runs newest first, so the entries arrive in reverse push
                    // order.
                    foreach (var ssct in sscs)
                        segment.Conditions.Push(ssct);
                }

                // This predicate's group ids are appended to the segment's Criteria, separated by
                // spaces, and the buffer is reset for the next predicate.
                segment.Criteria += segmentCriteria;
                segmentCriteria = string.Empty;
                parent = default(DatabaseObject);
                setIndex += 1;
            }

            return segment;
        }

        /// <summary>
        /// Finds the latest dated variable value at which the person belongs to the segment and
        /// returns that row's second column as a DateTime. It returns default(DateTime) when the
        /// rule's column is absent and null when no date hits.
        /// </summary>
        private async Task<object> ExecuteRuleAgainstSegmentAsync(Segment segment, int? tenantId, long personId, Rule rule)
        {
            Debug.Assert(rule != null);
            var ruleOwner = await segment.Owner.MakeControlAsync(GetVariableQueryControlId());
            // The column name is the text after the last '-', then after the last '='. A name
            // containing "FieldDate" loses its last nine characters, so "q-v=VisitFieldDate" gives
            // "Visit". The match against segment columns ignores case.
            var ruleExpr = ruleOwner.Query.Split('-').Last().Split('=').Last();
            var ruleName = ruleExpr.Contains("FieldDate") ? ruleExpr.Substring(0, ruleExpr.Length - 9) : ruleExpr;

            var dataSetViewColumn = segment.Columns.FirstOrDefault(x =>
                        string.Equals(x.Name, ruleName, StringComparison.OrdinalIgnoreCase));

            if (dataSetViewColumn == null)
                return default(DateTime);

            // Build control for full rule segment
            // VariableQueries
            var v = rule.Predicates.SelectMany(p => p.Groups.SelectMany(g => g.Parameters.Where(v => v.Expression == "Date"))).FirstOrDefault();
            // The start date comes from the first parameter named "Date" and the step from the
            // last "Weeks" value. Text that doesn't parse leaves w at 0 and d at
            // DateTime.MinValue.
            var w = 0;
            if (rule.Predicates.SelectMany(p => p.Groups.SelectMany(g => g.Parameters.Where(v => (v.Expression == "Weeks")).Select(x => x.Value))).Any() == true)
            {
                int.TryParse(rule.Predicates.SelectMany(p => p.Groups.SelectMany(g => g.Parameters.Where(v => (v.Expression == "Weeks")).Select(x => x.Value))).LastOrDefault(), out w);
            }
            DateTime.TryParse(v?.Value, out var d);

            // Get rule historys
            var historys = new List<DateTime>();
            // The loop collects 53 dates: the start date and 52 steps back of w weeks each. With w
            // = 2 each date is 14 days before the previous one; with w = 0 all 53 are the same.
            // Stepping back from DateTime.MinValue with w above 0 throws
            // ArgumentOutOfRangeException.
            while (historys.Count <= 52)
            {
                historys.Add(d);
                d = d.AddDays(w * 7 * -1);
            }

            var result = default(DateTime?);

            // Try each history to find results
            foreach (var h in historys)
            {
                // Each date gets a new search control with the rule variable set to that date. The
                // first row whose first column equals personId ends the loop, so the newest hit
                // wins.
                var variableQueryControl = await segment.Owner.MakeControlAsync(GetSearchDataControlId());
                variableQueryControl.Variables.Set(ruleOwner.Name, h);

                var csc = new SearchCondition[]
                {
                    new SearchCondition(SearchCondition.LeftBracket, true),
                    new SearchCondition(SearchCondition.Parameter, "@" + segment.Owner.Name, true),
                    new SearchCondition(SearchCondition.Parameter, "@Segment", true),
                    new SearchCondition(SearchCondition.JoinSegmentByRule, rule.Id + "_" + segment.Owner.Code),
                    new SearchCondition(SearchCondition.RightBracket, true)
                };

                var control = segment.Owner.Search(tenantId, variableQueryControl.Id, SearchCriteria.Build(csc));

                // Get row for current history
                var row = control?.Rows.FirstOrDefault(x => Convert.ToInt64(x[0]) == personId);
                if (row != null)
                {
                    result = Convert.ToDateTime(row[1]);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the entity's rows in the named data set that join the segment of ReservedRuleId.
        /// Each Task.Run reads the previous task's Result, so the calls run in order and the method
        /// blocks until the search ends.
        /// </summary>
        public override int GetRiskAssessmentSegmentedDataCount(int? tenantId, string dataSetName, string entityIdKind, object entityId, DateTime? from, DateTime? to)
        {
            var dataSet = Task.Run(() => GetDataSetByName(tenantId, dataSetName));
            var control = Task.Run(() => dataSet.Result.MakeControlAsync(GetSearchDataControlId()));
            var data = Task.Run(() => dataSet.Result.Search(tenantId, control.Result.Id,
                SearchCriteria.Build(
                    new SearchCondition(SearchCondition.LeftBracket, true),
                    new SearchCondition("Id", SearchOperator.EqualTo, entityId),
                    SearchCondition.And,
                    new SearchCondition(SearchCondition.Parameter, "@Person", true),
                    new SearchCondition(SearchCondition.Parameter, "@Segment", true),
                    new SearchCondition(SearchCondition.JoinSegmentByRule, ReservedRuleId + "_" + dataSet.Result.Code),
                    new SearchCondition(SearchCondition.RightBracket, true)
                )));

            return data.Result.Rows.Length;
        }

        public override IEnumerable<IDataModel> GetRiskAssessmentSegmentedData(int? tenantId, string dataSetName, string entityIdKind, object entityId, DateTime? from, DateTime? to)
        {
            var dataSet = Task.Run(() => GetDataSetByName(tenantId, dataSetName));
            var control = Task.Run(() => dataSet.Result.MakeControlAsync(GetSearchDataControlId()));

            var result = new List<IDataModel>();

            // With neither bound given, every row of the data set whose Id equals entityId is
            // returned. With either bound given, only rows joined with the reserved rule's segment
            // are returned.
            if (from == null && to == null)
            {
                var data = Task.Run(() => dataSet.Result.Search(tenantId, control.Result.Id, SearchCriteria.Build(new SearchCondition("Id", SearchOperator.EqualTo, entityId))));
                foreach (var row in data.Result.Rows)
                {
                    result.Add(new DataModel(row, false));
                }
            }
            else
            {

                var data = Task.Run(() => dataSet.Result.Search(tenantId, control.Result.Id,
                    SearchCriteria.Build(
                        new SearchCondition(SearchCondition.LeftBracket, true),
                        new SearchCondition("Id", SearchOperator.EqualTo, entityId),
                        SearchCondition.And,
                        new SearchCondition(SearchCondition.Parameter, "@Person", true),
                        new SearchCondition(SearchCondition.Parameter, "@Segment", true),
                        new SearchCondition(SearchCondition.JoinSegmentByRule, ReservedRuleId + "_" + dataSet.Result.Code),
                        new SearchCondition(SearchCondition.RightBracket, true)
                    )));

                foreach (var row in data.Result.Rows)
                {
                    result.Add(new DataModel(row, false));
                }

            }

            return result;
        }

        #region LDI specific methods

        /// <summary>
        /// Compares two strings ignoring case.
        /// </summary>
        private static bool safeEquals(string ruleSource, string expression)
            => string.Compare(ruleSource, expression, comparisonType: StringComparison.OrdinalIgnoreCase) == 0;

        #endregion
    }
}
