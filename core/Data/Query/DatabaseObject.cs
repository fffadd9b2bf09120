/*
 * Turns search terms into a parameterized SQL condition, runs it on the Code table or view,
 * optionally for one tenant, and returns every row with its column names. Segments made through
 * MakeSegmentAsync stay on the instance. They are spliced into every later search wherever a
 * JoinSegmentByRule term appears. BuildWhere feeds each term to Add, which keeps the term list
 * well formed. BuildWhere also numbers the values @p0, @p1 and so on, which Search then binds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A table or view that can be searched and segmented: <see cref="Code"/> names the table or view of the
    /// current tenant's database, with an "Id" column (the person) and a "TenantId" column.
    /// </summary>
    public abstract class DatabaseObject
    {
        /// <summary>
        /// BuildWhere matches these by Criteria text; a term's IsKeyword flag is never consulted.
        /// </summary>
        private static readonly string[] Keywords = { SearchCondition.LeftBracket, SearchCondition.RightBracket, "AND", SearchCondition.Or, SearchCondition.Not };

        /// <summary>
        /// The segments made over this object, joined by <see cref="SearchCondition.JoinSegmentByRule"/>.
        /// </summary>
        private readonly List<Segment> segments = new List<Segment>();

        public string Code { get; set; }

        public string Name { get; set; }

        public Task<Control> MakeControlAsync(string controlId)
        {
            // Selects every row and column of Code, with no tenant condition.
            return Task.FromResult(new Control { Id = controlId, Name = Name, Query = $"SELECT * FROM \"{Code}\"" });
        }

        /// <summary>
        /// The rows of the tenant that meet the criteria; each segment join adds the conditions of this object's segments.
        /// </summary>
        public SearchResult Search(int? tenantId, string controlId, SearchCriteria criteria)
        {
            var values = new List<object>();
            // Values are numbered in the order BuildWhere appends them, so it must finish before
            // any parameter is bound.
            var where = BuildWhere(criteria.Conditions, values, true);
            using var context = IocManager.Instance.Resolve<ComplianceDbContextFactory>().Create();
            var connection = context.Database.GetDbConnection();
            connection.Open();
            using var command = connection.CreateCommand();
            // With tenant 5 and terms A=1, OR, B=2 the text is: SELECT * FROM "X" WHERE "TenantId"
            // = @tenantId AND ("A" = @p0 OR "B" = @p1). The brackets keep the OR from escaping the
            // tenant filter.
            command.CommandText = $"SELECT * FROM \"{Code}\" WHERE " + (tenantId.HasValue ? "\"TenantId\" = @tenantId AND " : "") + "(" + where + ")";
            // Always bound, as 0 when there is no tenant, even though the text then does not refer
            // to it.
            AddParameter(command, "tenantId", tenantId ?? 0);
            for (var i = 0; i < values.Count; i++)
                AddParameter(command, "p" + i, values[i]);

            var rows = new List<object[]>();
            using var reader = command.ExecuteReader();
            // Column names are read once, in reader order. Each row array uses the same order,
            // with DBNull for null fields.
            var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            return new SearchResult { Rows = rows.ToArray(), Columns = columns };
        }

        public Task<Segment> MakeSegmentAsync(string controlId, Stack<SearchCondition> conditions)
        {
            return MakeSegmentAsync(controlId, new DataSetViewColumn[0], conditions);
        }

        public Task<Segment> MakeSegmentAsync(string controlId, DataSetViewColumn[] columns, Stack<SearchCondition> conditions)
        {
            // The stack is kept as given, so terms pushed onto it later still reach later
            // searches.
            var segment = new Segment { Owner = this, Conditions = conditions, Columns = columns.ToList() };
            // Segments are never removed, so each one made here joins every later search on this
            // object.
            segments.Add(segment);
            return Task.FromResult(segment);
        }

        /// <summary>
        /// The SQL condition of the terms, in order; a stray AND/OR/NOT or bracket is dropped, an unclosed bracket
        /// closed, and an empty bracket reads TRUE.
        /// </summary>
        private string BuildWhere(IEnumerable<SearchCondition> conditions, List<object> values, bool withSegments)
        {
            var sql = new List<string>();
            foreach (var condition in conditions)
            {
                if (condition.Column != null)
                {
                    // The placeholder takes the count before the value is added, so the first
                    // column term gets @p0 and value index 0.
                    var op = condition.Operator == SearchOperator.In ? "= ANY(@p{0})" : "= @p{0}";
                    Add(sql, $"\"{condition.Column}\" " + string.Format(op, values.Count));
                    values.Add(condition.Value);
                }
                else if (Keywords.Contains(condition.Criteria))
                    Add(sql, condition.Criteria);
                else if (condition.Criteria == SearchCondition.JoinSegmentByRule && withSegments)
                    foreach (var segment in segments)
                        Add(sql, "(" + BuildWhere(segment.Conditions.Reverse(), values, false) + ")");
            }
            // Closes any bracket left open: "(", A=1 becomes ( "A" = @p0 ).
            while (sql.Count(x => x == SearchCondition.LeftBracket) > sql.Count(x => x == SearchCondition.RightBracket))
                Add(sql, SearchCondition.RightBracket);
            // Drops a trailing AND, OR or NOT: A=1, OR gives "A" = @p0.
            while (sql.Count > 0 && IsOperator(sql[sql.Count - 1]))
                sql.RemoveAt(sql.Count - 1);
            // When no usable terms remain, for example with an empty list, the condition is TRUE
            // and keeps every row.
            return sql.Count == 0 ? "TRUE" : string.Join(" ", sql);
        }

        /// <summary>
        /// Appends one term while keeping the list valid. An operator goes in only after a complete
        /// term, and two adjacent terms are joined by an AND. An empty list counts as if it
        /// followed an opening bracket.
        /// </summary>
        private static void Add(List<string> sql, string term)
        {
            var last = sql.Count == 0 ? SearchCondition.LeftBracket : sql[sql.Count - 1];
            var opens = last == SearchCondition.LeftBracket || IsOperator(last);
            if (term == "AND" || term == SearchCondition.Or)
            {
                if (!opens)
                    sql.Add(term);
                // A leading AND, an AND right after "(", or two operators in a row leave no trace.
                return;
            }
            // A closing bracket is dropped when none is open. Otherwise trailing operators go
            // first, so "(", A=1, OR, ")" gives ( "A" = @p0 ).
            if (term == SearchCondition.RightBracket)
            {
                if (sql.Count(x => x == SearchCondition.LeftBracket) <= sql.Count(x => x == SearchCondition.RightBracket))
                    return;
                while (sql.Count > 0 && IsOperator(sql[sql.Count - 1]))
                    sql.RemoveAt(sql.Count - 1);
                // Empty brackets get TRUE, so "(", ")" gives ( TRUE ).
                if (sql.Count > 0 && sql[sql.Count - 1] == SearchCondition.LeftBracket)
                    sql.Add("TRUE");
            }
            else if (!opens)
                sql.Add("AND");
            // Here every other term lands after the implicit AND; A=1, NOT, B=2 gives "A" = @p0
            // AND NOT "B" = @p1.
            sql.Add(term);
        }

        private static bool IsOperator(string term)
        {
            return term == "AND" || term == SearchCondition.Or || term == SearchCondition.Not;
        }

        private static void AddParameter(System.Data.Common.DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
