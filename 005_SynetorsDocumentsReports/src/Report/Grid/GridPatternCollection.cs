/*
 * A plain list of GridPattern items that adds no members of its own.
 */
using System.Collections.Generic;

namespace Synetors.Documents.Reports.Report.Grid
{
  internal class GridPatternCollection : List<GridPattern>
  {
    public GridPatternCollection()
    {
    }
  }
}
