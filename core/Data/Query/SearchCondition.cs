/*
 * Immutable term read by DatabaseObject and SegmentEvaluator. The bracket, operator and join texts
 * are its constants. The constructor chosen decides whether a term is a keyword, a named value or
 * a column comparison.
 */
namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// One term of a search: a bracket or keyword (Criteria), a named parameter or join, or a
    /// comparison of a column with a value.
    /// </summary>
    public class SearchCondition
    {
        public const string LeftBracket = "(";
        public const string RightBracket = ")";
        public const string Or = "OR";
        public const string Not = "NOT";
        public const string Parameter = "PARAMETER";
        public const string JoinSegmentByRule = "JOIN_SEGMENT_BY_RULE";

        /// <summary>
        /// One shared instance stands for every AND; its properties have no setters, so no caller
        /// can alter it.
        /// </summary>
        public static readonly SearchCondition And = new SearchCondition("AND", true);

        public SearchCondition(string criteria, bool isKeyword)
        {
            Criteria = criteria;
            IsKeyword = isKeyword;
        }

        public SearchCondition(string criteria, string value)
            : this(criteria, value, false)
        {
        }

        public SearchCondition(string criteria, string value, bool isKeyword)
        {
            Criteria = criteria;
            Value = value;
            IsKeyword = isKeyword;
        }

        public SearchCondition(string column, SearchOperator @operator, object value)
        {
            // Criteria repeats the column name, but BuildWhere tests Column first, so the term is
            // read as a comparison.
            Criteria = column;
            Column = column;
            Operator = @operator;
            Value = value;
        }

        public string Criteria { get; }

        public string Column { get; }

        public SearchOperator Operator { get; }

        public object Value { get; }

        public bool IsKeyword { get; }
    }
}
