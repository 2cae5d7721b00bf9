/*
 * Ordered list of path commands that Path replays from first to last.
 */
using System.Collections.Generic;

namespace Synetors.Documents.Reports.Graphics
{
	internal class CommandCollection : System.Collections.Generic.List<IPathCommand>
	{
	}
}
