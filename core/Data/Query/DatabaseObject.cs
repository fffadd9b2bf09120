using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A table or view that can be searched and segmented.
    /// </summary>
    public abstract class DatabaseObject
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public Task<Control> MakeControlAsync(string controlId)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        public SearchResult Search(int? tenantId, string controlId, SearchCriteria criteria)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        public Task<Segment> MakeSegmentAsync(string controlId, Stack<SearchCondition> conditions)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        public Task<Segment> MakeSegmentAsync(string controlId, DataSetViewColumn[] columns, Stack<SearchCondition> conditions)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }
    }
}
