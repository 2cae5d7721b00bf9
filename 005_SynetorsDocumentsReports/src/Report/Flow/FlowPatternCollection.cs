/*
 * A plain list of FlowPattern items that adds no members of its own.
 */
using System.Collections.Generic;

namespace Synetors.Documents.Reports.Report.Flow
{
  internal class FlowPatternCollection : List<FlowPattern>
  {
    public FlowPatternCollection()
    {
    }
  }
}
