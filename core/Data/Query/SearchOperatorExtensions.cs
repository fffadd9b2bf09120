using System;

namespace Peltafen.Compliance.Data.Query
{
    public static class SearchOperatorExtensions
    {
        /// <summary>
        /// The operator of the given name, ignoring case.
        /// </summary>
        public static SearchOperator ToSearchOperator(this string name)
        {
            return Enum.Parse<SearchOperator>(name, true);
        }
    }
}
