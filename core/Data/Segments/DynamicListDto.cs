/*
 * Carries a dynamic list's attributes as segment data; the list stays null until set.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Segments
{
    public class DynamicListDto
    {
        public List<SegmentDto> Attributes { get; set; }
    }
}
