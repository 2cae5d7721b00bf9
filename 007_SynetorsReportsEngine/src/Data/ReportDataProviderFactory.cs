/*
 * Creates the data provider for a report data source. Only object data sources are handled, with
 * parameter values resolved from the evaluation context's Parameters variable; any other kind
 * raises NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine.Data
{
    public static class ReportDataProviderFactory
	{
		internal static IReportDataProvider CreateReportDataProvider(DataSource dataSource, IEvaluationContext evaluationContext)
		{
			var objectDataSource = dataSource as ObjectDataSource;
			if (objectDataSource != null)
			{
			    var parameterValues = new Dictionary<string, object>();
                
                // First throws InvalidOperationException if the context has no variable named
                // Parameters.
                var parameters = evaluationContext.Variables.Where(v => v.Name.Equals("Parameters")).First();
			    foreach (var param in dataSource.Parameters)
			    {
			        var key = Utilities.GetParameterName(param.Value, evaluationContext);
                    Variable parameter;
			        // Children are looked up by the upper-cased invariant name; parameters with no
			        // resolvable name or no match are left out of the dictionary.
			        if(!string.IsNullOrEmpty(key) && parameters.Children.TryGetValue(key.ToUpper(CultureInfo.InvariantCulture), out parameter))
			            parameterValues.Add(param.Name, parameter.Value());
			    }

			    return new ObjectDataProvider(objectDataSource, parameterValues);
			}

			throw new NotImplementedException(SR.UnknownDataProviderErrorMsg);
		}
    }
}
