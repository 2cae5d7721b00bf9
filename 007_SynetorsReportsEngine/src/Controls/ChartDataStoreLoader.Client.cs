/*
 * Puts loaded data back onto chart series by parsing each dictionary key as an invariant-culture
 * integer index into the chart's ChartSeries, the reverse of the position strings that
 * ChartDataStoreRequirements produces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Controls
{
	internal class ChartDataStoreLoader : IDataStoreLoader
	{
		public void LoadDataRequirements(Instance.ReportItem reportItem, IDictionary<string, IEnumerable> dataPerRequirement)
		{
			Instance.Chart chart = reportItem as Instance.Chart;
			if (null == chart)
			{
				return;
			}

			foreach (KeyValuePair<string, IEnumerable> kvp in dataPerRequirement)
			{
				// int.Parse throws FormatException for a key that is not an integer.
				int key = int.Parse(kvp.Key, CultureInfo.InvariantCulture);
				// An index outside the series list throws, so keys must come from the matching
				// requirements.
				Instance.ChartSeries series = chart.ChartSeries[key];
				series.DataSource = kvp.Value;
			}
		}
	}
}
