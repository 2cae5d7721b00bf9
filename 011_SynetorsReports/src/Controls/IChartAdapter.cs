/*
 * Contract pairing a data model with a Render call and a read-only Child, both typed as object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Synetors.Controls.Charts;
using System.ComponentModel;
using Synetors.Models.Presentation;
using Synetors.Models.Data;

namespace Synetors.Reports.Controls
{
    public interface IChartAdapter
    {
        Synetors.Models.Data.DataObject Model { get; set; }
        /// <summary>
        /// Returns a plain object, so callers must cast the result to whatever they expect.
        /// </summary>
        object Render();
        object Child { get; }
	}
}
