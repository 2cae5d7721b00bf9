namespace Synetors.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Media;
    using Synetors.Models.Data;
    using Synetors.Reports.Expressions;
    using DataObject = Synetors.Models.Data.DataObject;

    /// <summary>
    /// Helpers shared by the report core, the engine, the exporters and the viewer.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// A page range: "*" for all pages, one page number, or "from-to".
        /// </summary>
        private static readonly Regex PageRangeFormat = new Regex(@"^\s*(\*|(?<from>\d+)(\s*-\s*(?<to>\d+))?)\s*$");

        /// <summary>
        /// The colour that a colour text names ("Black", "#FF000000", "#000000").
        /// </summary>
        internal static ArgbColor ParseColor(string color)
        {
            return ArgbColor.Parse(color);
        }

        /// <summary>
        /// Whether the text is a page range whose first page is not after its last.
        /// </summary>
        internal static bool ValidatePageRange(string range)
        {
            var match = PageRangeFormat.Match(range);
            if (!match.Success)
                return false;
            if (!match.Groups["to"].Success)
                return true;
            int from, to;
            return int.TryParse(match.Groups["from"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out from)
                && int.TryParse(match.Groups["to"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out to)
                && from <= to;
        }

        /// <summary>
        /// The first and last page of a page range among the pages 1 to totalPages; false when the
        /// range is not one or lies outside them.
        /// </summary>
        internal static bool RetrieveFromAndToBoundariesFromPageRange(string range, int totalPages, out int from, out int to)
        {
            from = 0;
            to = 0;
            if (range == null || !ValidatePageRange(range))
                return false;

            var match = PageRangeFormat.Match(range);
            if (!match.Groups["from"].Success)
            {
                from = 1;
                to = totalPages;
            }
            else
            {
                from = int.Parse(match.Groups["from"].Value, CultureInfo.InvariantCulture);
                to = match.Groups["to"].Success ? int.Parse(match.Groups["to"].Value, CultureInfo.InvariantCulture) : from;
            }
            return from >= 1 && to <= totalPages && from <= to;
        }

        /// <summary>
        /// The report that holds the item, or null when the item is in none.
        /// </summary>
        internal static Report GetReport(DataObject item)
        {
            var modelItem = item as ModelItem;
            while (modelItem != null && !(modelItem is Report))
                modelItem = modelItem.Parent;
            return modelItem as Report;
        }

        /// <summary>
        /// The nearest ancestor of the element in the visual tree that is a T, or null.
        /// </summary>
        internal static T FindVisualParent<T>(System.Windows.DependencyObject element) where T : System.Windows.DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return (T)parent;
        }

        /// <summary>
        /// The name of the parameter that an expression such as "=Parameters.Year" reads, or null
        /// when the expression reads no parameter.
        /// </summary>
        internal static string GetParameterName(string value, IEvaluationContext evaluationContext)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            var parseResult = new ExpressionParser(evaluationContext).ParseExpression(value);
            if (parseResult.Errors.Any())
                return null;
            var memberAccess = GetParametersMemberAccessExpression(parseResult.Expression).FirstOrDefault();
            var identifier = memberAccess == null ? null : memberAccess.Members.FirstOrDefault() as IdentifierLiteral;
            return identifier == null ? null : identifier.Value;
        }

        /// <summary>
        /// The member accesses of the Parameters scope in an expression, in the order they appear.
        /// </summary>
        internal static IEnumerable<MemberAccessExpression> GetParametersMemberAccessExpression(Expression expression)
        {
            var collector = new ParametersMemberAccessCollector();
            if (expression != null)
                expression.Accept(collector);
            return collector.Found;
        }

        /// <summary>
        /// Whether the data source reads the parameter through its own parameters, directly or
        /// through parameters whose valid values come from other data sources.
        /// </summary>
        internal static bool CheckIfDataSourceCausesRecursion(string parameterName, IEvaluationContext parseContext,
            IEnumerable<Parameter> parameters, IEnumerable<DataSource> dataSources, string dataSourceName)
        {
            return CausesRecursion(parameterName, parseContext, parameters, dataSources, dataSourceName,
                new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        private static bool CausesRecursion(string parameterName, IEvaluationContext parseContext,
            IEnumerable<Parameter> parameters, IEnumerable<DataSource> dataSources, string dataSourceName, HashSet<string> visitedDataSources)
        {
            var dataSource = dataSources.FirstOrDefault(ds => string.Equals(ds.Name, dataSourceName, StringComparison.OrdinalIgnoreCase));
            if (dataSource == null || !visitedDataSources.Add(dataSource.Name))
                return false;

            foreach (var dataSourceParameter in dataSource.Parameters)
            {
                var name = GetParameterName(dataSourceParameter.Value, parseContext);
                if (string.IsNullOrEmpty(name))
                    continue;
                if (name.Equals(parameterName, StringComparison.OrdinalIgnoreCase))
                    return true;

                var parameter = parameters.FirstOrDefault(p => name.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
                if (parameter != null && parameter.ValidValues != null && parameter.ValidValues.DataSourceReference != null
                    && CausesRecursion(parameterName, parseContext, parameters, dataSources, parameter.ValidValues.DataSourceReference.DataSourceName, visitedDataSources))
                    return true;
            }
            return false;
        }

        private class ParametersMemberAccessCollector : ExpressionVisitorBase
        {
            internal readonly List<MemberAccessExpression> Found = new List<MemberAccessExpression>();

            public override void VisitEnter(MemberAccessExpression expression)
            {
                if (expression.InnerExpression != null && expression.InnerExpression.Scope == ContextScope.Parameters)
                    this.Found.Add(expression);
            }
        }
    }
}
