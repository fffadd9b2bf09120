/*
 * Keeps the search terms in an array made only through Build. With no terms the array is empty,
 * and Search reads that as TRUE.
 */
namespace Peltafen.Compliance.Data.Query
{
    public class SearchCriteria
    {
        private SearchCriteria(SearchCondition[] conditions)
        {
            Conditions = conditions;
        }

        public SearchCondition[] Conditions { get; }

        public static SearchCriteria Build(params SearchCondition[] conditions)
        {
            return new SearchCriteria(conditions);
        }
    }
}
