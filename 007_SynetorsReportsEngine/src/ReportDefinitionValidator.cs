/*
 * Validates a report definition and gathers EngineError objects rather than throwing them.
 * Validate always checks parameters whose valid values come from a data source for recursive
 * definitions. Unless the validator is parameters-only, it also checks section sizes and data
 * source filters, then parses the report's filters, sort expressions, groups, section bindings and
 * child items. All parsing goes through the parser shared by ItemValidatorFactory. Each step
 * temporarily sets ActiveDataSource and ReplaceMembersWithAggregates on that parser's context, so
 * the order of the steps decides what context each expression and child validator sees.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Synetors.Reports.Expressions;
using System.Linq;

#endregion // Using Directives

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Defines behavior for validating Report Item definitions in the domain model.
    /// </summary>
    internal class ReportDefinitionValidator : GroupValidatorBase, IReportItemValidator
    {
        #region Private Members

        /// <summary>
        /// The definition under validation. The constructor rejects null for it.
        /// </summary>
        private readonly Report _reportDefinition;
        /// <summary>
        /// When true, Validate runs only the parameter recursion check, so no bindings are parsed
        /// or stored.
        /// </summary>
        private readonly bool _parametersOnly;

        #endregion // Private Members

        #region Constructor

        /// <summary>
        /// Constructor of the ReportDefinitionValidator class
        /// </summary>
        /// <param name="reportDefinition">The Report Definition Object Model</param>
        /// <param name="itemValidatorFactory">The Report Item Factory</param>
        /// <param name="parametersOnly">Defines if only the report parameter should be validated (parameters validation does not violate the report structure).</param>
        public ReportDefinitionValidator(Report reportDefinition, IReportItemValidatorFactory itemValidatorFactory, bool parametersOnly)
            : base(reportDefinition, itemValidatorFactory)
        {
            DataContract.NotNull(reportDefinition, "reportDefinition");
            _reportDefinition = reportDefinition;
            _parametersOnly = parametersOnly;
        }

        #endregion // Constructor

        #region Implementation of IReportItemValidator

        /// <summary>
        /// Validates this Report Item's definition.
        /// </summary>
        /// <returns>Returns an <see cref="IEnumerable{EngineError}"/> that contains the occured errors</returns>
        public IEnumerable<EngineError> Validate()
        {
            List<EngineError> errors = new List<EngineError>();

            if (_parametersOnly)
            {
                errors.AddRange(this.ValidateReportParameters(_reportDefinition.Parameters));
            }
            else
            {
                // Order matters here. ValidateReportStructure leaves ActiveDataSource null, and
                // ValidateReportBindings then sets its own active data source.
                errors.AddRange(this.ValidateReportParameters(_reportDefinition.Parameters));
                errors.AddRange(this.ValidateReportStructure());
                errors.AddRange(this.ValidateReportBindings());
            }

            // An empty list means the definition passed every check that ran.
            return errors;
        }

        #endregion // Implementation of IReportItemValidator

        #region Private Methods

        private IEnumerable<EngineError> ValidateReportBindings()
        {
            List<EngineError> errors = new List<EngineError>();
            DataSource reportDataSource = null;
            // An empty DataSourceName adds no error; report-level expressions are then parsed with
            // no active data source set here.
            if (!string.IsNullOrEmpty(_reportDefinition.DataSourceName))
            {
                // This name match is case-sensitive, unlike the OrdinalIgnoreCase lookups
                // elsewhere. A name that differs only in case produces
                // InvalidDataSourceReferenceEngineError.
                reportDataSource = _reportDefinition.DataSources.Where(ds => ds.Name.Equals(_reportDefinition.DataSourceName)).FirstOrDefault();
                if (reportDataSource == null)
                {
                    errors.Add(new InvalidDataSourceReferenceEngineError(_reportDefinition, _reportDefinition.DataSourceName));
                }
            }

            IExpressionParser parser = ItemValidatorFactory.Parser;
            IEvaluationContext parseContext = parser.ParseContext;

            // Validation continues after a bad reference, so one pass can report further parse
            // errors as well.
            if (reportDataSource != null)
            {
                parseContext.ActiveDataSource = reportDataSource;
            }
            errors.AddRange(this.ParseFilters(_reportDefinition.Filters));
            errors.AddRange(this.ParseSortExpressions(_reportDefinition.SortExpressions));
            foreach (Section section in _reportDefinition.Sections)
            {
                // Members are wrapped as aggregates in every section except a DetailSection,
                // including group sections and any other section type.
                bool membersToAggregates = false;
                if (section is GroupSection)
                {
                    // Every group tree is flattened again for each group section, so nested groups
                    // can be found by name.
                    List<Group> allGroups = new List<Group>();
                    foreach (Group g in _reportDefinition.Groups)
                    {
                        allGroups.AddRange(g.Flatten(grp => grp.Children));
                    }
                    // The match ignores case, and the first group with the name wins if names
                    // repeat.
                    Group currentGroup = allGroups.Where(g => g.Name.Equals(((GroupSection)section).GroupName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (currentGroup == null)
                    {
                        // A missing group adds an error, but the section's bindings and items are
                        // still validated below.
                        InvalidGroupReferenceEngineError invalidGroupError = new InvalidGroupReferenceEngineError(((GroupSection)section).GroupName, section);
                        errors.Add(invalidGroupError);
                    }
                    else
                    {
                        errors.AddRange(ParseGroup(currentGroup));
                    }
                }
                if (!(section is DetailSection))
                {
                    membersToAggregates = true;
                }
                errors.AddRange(this.ValidateSectionBindings(section, membersToAggregates));
                // Cast<ReportItem> throws InvalidCastException on enumeration if a child is not a
                // ReportItem.
                errors.AddRange(this.ValidateReportItems(((ModelItem)section).Children.Cast<ReportItem>(), membersToAggregates));
            }

            // Resets to null rather than to the value the context held before the method ran.
            parseContext.ActiveDataSource = null;
            return errors;
        }

        private IEnumerable<EngineError> ValidateReportStructure()
        {
            List<EngineError> errors = new List<EngineError>();

            // An oversized layout adds one structure error, and data source filters are still
            // checked.
            if (!_reportDefinition.ValidateSectionsSize())
            {
                errors.Add(new ReportStructureEngineError(SR.NotEnoughSpaceForContentErrorMsg));
            }

            IExpressionParser parser = ItemValidatorFactory.Parser;
            IEvaluationContext parseContext = parser.ParseContext;

            foreach (var ds in _reportDefinition.DataSources)
            {
                // Each data source's filters are parsed with that data source active, so member
                // references resolve against its own fields.
                parseContext.ActiveDataSource = ds;
                errors.AddRange(this.ParseFilters(ds.Filters));
            }

            parseContext.ActiveDataSource = null;

            return errors;
        }

        /// <summary>
        /// Validates the supplied section's internal validation.
        /// </summary>
        /// <param name="section">The section to validate.</param>
        /// <param name="membersToAggregates">wrap all bindings as aggregates or not</param>
        /// <returns>An <see cref="IEnumerable{EngineError}"/> of engine errors.</returns>
        private IEnumerable<EngineError> ValidateSectionBindings(Section section, bool membersToAggregates)
        {
            List<EngineError> errors = new List<EngineError>();

            // The caller's setting is saved and put back afterwards. When membersToAggregates is
            // false, an inherited true setting stays in force instead of being forced off.
            bool originalParsingSetting = ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;
            if (membersToAggregates)
            {
                ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = true;
            }
            foreach (Binding binding in section.Bindings)
            {
                //Parse and save Binding.Expression as ParseResult
                ParseResult result = ItemValidatorFactory.Parser.ParseExpression(binding.Source, false);
                // Each ExpressionError becomes its own ParseExpressionEngineError tied to the
                // section, so one binding can add several errors.
                if (result.Errors.Any())
                {
                    foreach (ExpressionError error in result.Errors)
                    {
                        ParseExpressionEngineError engineError = new ParseExpressionEngineError(binding.Source, error.Message, section);
                        errors.Add(engineError);
                    }
                }
                // The ParseResult is stored even when it has errors, so each binding holds the
                // result of its latest parse.
                Binding.SetExpression(binding, result);
            }
            // This restore is not in a finally block, so an exception thrown while parsing leaves
            // the flag as set.
            ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = originalParsingSetting;
            return errors;
        }

        /// <summary>
        /// Validates the supplied report items' internal validation.
        /// </summary>
        /// <param name="reportItems">The report items to validate.</param>
        /// <param name="membersToAggregates">wrap all bindings as aggregates or not</param>
        /// <returns>An <see cref="IEnumerable{EngineError}"/> of engine errors.</returns>
        private IEnumerable<EngineError> ValidateReportItems(IEnumerable<ReportItem> reportItems, bool membersToAggregates)
        {
            List<EngineError> reportItemsErrors = new List<EngineError>();
            // The flag stays set while every item validator runs, so any of them parsing through
            // ItemValidatorFactory.Parser sees member references turned into aggregates.
            bool originaParsingSetting = ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;

            if (membersToAggregates)
            {
                ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = true;
            }
            foreach (ReportItem reportItem in reportItems)
            {
                // The factory picks a validator for each item, and its errors are merged into one
                // list.
                var validator = ItemValidatorFactory.GetValidator(reportItem);
                reportItemsErrors.AddRange(validator.Validate());
            }
            ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = originaParsingSetting;

            return reportItemsErrors;
        }

        /// <summary>
        /// Validates the <see cref="Parameter"/>s of a <see cref="Report"/>.
        /// </summary>
        /// <param name="reportParameters">The collection of report parameters to validate.</param>
        /// <returns>An <see cref="IEnumerable{EngineError}"/> of engine errors.</returns>
        private IEnumerable<EngineError> ValidateReportParameters(IEnumerable<Synetors.Reports.Parameter> reportParameters)
        {
            List<EngineError> errors = new List<EngineError>();

            foreach (Synetors.Reports.Parameter param in reportParameters)
            {
                // Parameters without valid values, or with static valid values, add no errors
                // here.
                if (param.ValidValues != null && param.ValidValues.DataSourceReference != null)
                {
                    ParameterDataSourceReference dataSourceReference = param.ValidValues.DataSourceReference;
                    // The lookup ignores case. A reference to an unknown data source is skipped
                    // without an error in this method.
                    DataSource dataSource = _reportDefinition.DataSources.Where(x => x.Name.Equals(dataSourceReference.DataSourceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (dataSource != null)
                    {
                        // The check receives every report parameter and data source, so recursion
                        // through other parameters' data sources can be found.
                        bool causesRecursion = Utilities.CheckIfDataSourceCausesRecursion(param.Name,
                                                                                          ItemValidatorFactory.Parser.ParseContext,
                                                                                          _reportDefinition.Parameters,
                                                                                          _reportDefinition.DataSources,
                                                                                          dataSource.Name);
                        if (causesRecursion)
                        {
                            // Each recursive parameter adds one error naming the parameter and its
                            // data source.
                            RecursiveParameterDefinitionEngineError error =
                                new RecursiveParameterDefinitionEngineError(param.Name, dataSource.Name);
                            errors.Add(error);
                        }
                    }
                }
            }

            return errors;
        }

        #endregion // Private Methods
    }
}
