using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Represents the context in which expressions are evaluated.
    /// </summary>
    /// <unmanaged-user_comments>
    /// It provides access to the names of all the variables that are visible
    /// in the current context. Also provides access to a data source accessor,
    /// which when provided is used to get and set the values of the data fields.
    /// </unmanaged-user_comments>
    internal sealed class EvaluationContext : IEvaluationContext
    {
        #region Tokens Class
        /// <summary>
        /// Names of the root scope variables and of the built-in global values. The root tokens
        /// must match ContextScope member names, because GetContextScopes parses a root variable's
        /// name back into a ContextScope, ignoring case.
        /// </summary>
        internal static class Tokens
        {
            internal const string DataSources = "DataSources";
            internal const string Fields = "Fields";
            internal const string Global = "Global";
            internal const string Parameters = "Parameters";
            internal const string Variables = "Variables";
            internal const string Custom = "Custom";

            internal const string TotalPages = "TotalPages";
            internal const string CurrentPage = "CurrentPage";
            internal const string ExecutionTime = "ExecutionTime";
            internal const string UserId = "UserId";
            internal const string Culture = "Culture";

            /// <summary>
            /// Each of these becomes a root variable in the constructor. DataSources is added
            /// separately and is not a root token, so it never appears as a scope of its own here.
            /// </summary>
            internal readonly static string[] RootTokens = new string[]
            {
                Fields, Global, Parameters, Variables, Custom
            };
        }
        #endregion

        #region ExpressionComparer Class
        /// <summary>
        /// Treats two keys as equal when their ToString results are equal, so different expression
        /// objects with the same text share one cached evaluator. Null is never equal to anything,
        /// not even to another null.
        /// </summary>
        private class ExpressionComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return x != null && y != null && x.ToString() == y.ToString();
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return obj == null ? 0 : obj.ToString().GetHashCode();
            }
        }
        #endregion

        private bool _isAggregateScopeSet;
        private DataSource _previousDataSource;
        private DataSource _activeDataSource;
        private readonly ICollection<DataSource> _dataSources;
        private readonly ITypeFactory _typeFactory;

        /// <summary>
        /// Evaluators are keyed by expression text through ExpressionComparer, so every expression
        /// that prints the same way reuses the first delegate stored for it.
        /// </summary>
        private readonly IDictionary<object, Func<IReportDataSourceAccessor, object>> _evaluatorsCache =
          new Dictionary<object, Func<IReportDataSourceAccessor, object>>(new ExpressionComparer());

        #region Constructor
        internal EvaluationContext(ITypeFactory typeFactory, bool enableTypeChecking)
        {
            this._typeFactory = typeFactory;
            this.TypeCheckingEnabled = enableTypeChecking;

            this.Globals = new Globals();
            this.ExpressionCache = new ExpressionCache();
            this.InternalVariables = new Dictionary<string, Variable>();
            this.Functions = new Dictionary<string, ICollection<FunctionCall>>();

            // Every root scope and DataSources gets a non-null Children dictionary.
            // GetContextScopes and AddVariable rely on this and do not check for null.
            foreach (string s in Tokens.RootTokens)
                this.InternalVariables.Add(s, new Variable() { Name = s, Children = new Dictionary<string, Variable>() });

            this.InternalVariables.Add(Tokens.DataSources, new Variable() { Name = Tokens.DataSources, Children = new Dictionary<string, Variable>() });

            // The global values are lambdas that read Globals when they are evaluated, so later
            // page or culture changes show up without re-registering anything.
            Variable totalPages = new Variable
            {
                Name = Tokens.TotalPages,
                VariableType = ReflectionType.GetIntType(),
                Value = () => this.Globals.TotalPages
            };

            Variable currentPage = new Variable
            {
                Name = Tokens.CurrentPage,
                VariableType = ReflectionType.GetIntType(),
                Value = () => this.Globals.CurrentPage
            };

            Variable executionTime = new Variable
            {
                Name = Tokens.ExecutionTime,
                VariableType = ReflectionType.GetDateTimeType(),
                Value = () => this.Globals.ExecutionTime
            };

            // Culture reads Globals.CultureResolver. Evaluating it while no resolver has been
            // assigned throws.
            Variable culture = new Variable
            {
                Name = Tokens.Culture,
                VariableType = new ReflectionType(typeof(CultureInfo)),
                Value = () => this.Globals.Culture
            };

            this.AddVariable(ContextScope.Global, totalPages);
            this.AddVariable(ContextScope.Global, currentPage);
            this.AddVariable(ContextScope.Global, executionTime);
            this.AddVariable(ContextScope.Global, culture);

            // This list backs SetAggregateScope lookups. The DataSources property is separate and
            // is not filled by AddDataSource.
            this._dataSources = new List<DataSource>();
        }
        #endregion

        internal IEnumerable<DataSource> DataSources
        {
            get;
            set;
        }

        internal IEnumerable<FunctionCall> CustomFunctions
        {
            get;
            set;
        }

        private Dictionary<string, Variable> InternalVariables
        {
            get;
            set;
        }

        #region GetMemberAccessData
        /// <summary>
        /// Given a member access expression, returns the type of the entity that is being accessed.
        /// </summary>
        /// <param name="expression">The member access expression.</param>
        /// <returns>The type of the field representing the value of the member access expression or null if the expression is invalid.</returns>
        public Variable GetMemberAccessData(MemberAccessExpression expression)
        {
            Variable current;
            var scopeString = expression.InnerExpression;
            // The root is looked up by the scope enum's ToString, so the enum names must match the
            // Tokens keys exactly, including case.
            if (scopeString == null || !this.InternalVariables.TryGetValue(scopeString.Scope.ToString(), out current)) return null;
            Variable previous = current;
            // Walks the member chain. Known children are reused; unknown members are resolved by
            // reflection on the previous type and cached as new children.
            foreach (IdentifierLiteral name in expression.Members.Cast<IdentifierLiteral>())
            {
                // A node without children forces the reflection path instead of a dictionary
                // lookup.
                if (current.Children == null)
                    current = null;
                // Children are keyed in upper case, so member lookup ignores case. When the lookup
                // fails, TryGetValue sets current to null, and the else branch then rebuilds it.
                if (current != null && current.Children.TryGetValue(name.Value.ToUpperInvariant(), out current))
                    previous = current;
                else
                {
                    // Reflection needs a known type. An untyped parent, for example when type
                    // checking is off, makes the whole access invalid.
                    if (previous == null || previous.VariableType == null)
                        return null;
                    IPropertyInfo pi = previous.VariableType.GetProperty(name.Value);
                    if (pi == null)
                        return null;

                    {
                        // Compiler makes a closure in this foreach loop
                        IPropertyInfo closedProperty = pi;
                        // Copies are taken so each lambda keeps the property and parent of its own
                        // iteration, not the final values of the loop variables.
                        Variable closedPrevious = previous;
                        current = new Variable()
                        {
                            Name = pi.Name,
                            VariableType = pi.PropertyType,
                            Value = () => closedProperty.GetValue(closedPrevious.Value(), null)
                        };
                    }
                    
                    if (previous.Children == null)
                        previous.Children = new Dictionary<string, Variable>();

                    // The resolved member is cached for later lookups. Add is safe here because
                    // the upper-case key was just found to be missing.
                    previous.Children.Add(current.Name.ToUpperInvariant(), current);

                    previous = current;
                }

                // Update the casing of the node to match the casing of the member
                if (current.Name != name.Value)
                    name.Value = current.Name;
            }

            // Returns the last member's variable. An empty member list returns the scope root
            // itself.
            return current;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Gets all the functions in the evaluation context.
        /// </summary>
        /// <returns>A sequence of the function names.</returns>
        public IDictionary<string, ICollection<FunctionCall>> Functions { get; private set; }
        #endregion

        #region Variables
        /// <summary>
        /// Gets all the variables that are available in the current evaluation context.
        /// </summary>
        /// <returns>The names of all the variables that are available in the current evaluation context.</returns>
        public IEnumerable<Variable> Variables
        {
            get { return this.InternalVariables.Values; }
        }
        #endregion

        #region CurrentLocalizableItem
        /// <summary>
        /// Gets or sets a reference to the target localizable item, used for resource resolution.
        /// </summary>
        /// <value>The current localizable item.</value>
        public ILocalizableItem CurrentLocalizableItem
        {
            // Write-only. It requires Globals.CultureResolver to be set, otherwise the setter
            // throws.
            set
            {
                Globals.CultureResolver.CurrentItem = value;
            }
        }
        #endregion

        #region DataSourceAccessor
        /// <summary>
        /// Gets or sets an object for setting and retrieving values from/to data rows.
        /// </summary>
        /// <value>The current data source accessor.</value>
        public IReportDataSourceAccessor DataSourceAccessor
        {
            get;
            set;
        }
        #endregion

        #region ParseCache
        /// <summary>
        /// Gets or sets the parse cache.
        /// </summary>
        /// <value>The parse cache.</value>
        public IParserCache ParseCache
        {
            get;
            set;
        }
        #endregion

        #region ExpressionCache
        /// <summary>
        /// Gets or sets the expression cache.
        /// </summary>
        /// <value>The expression cache.</value>
        public IExpressionCache ExpressionCache
        {
            get;
            set;
        }
        #endregion

        #region AddCachedValue
        /// <summary>
        /// Adds the caching.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="value">The value.</param>
        public void AddCachedValue(object expression, object value)
        {
            // Without an accessor the value is silently discarded.
            if (this.DataSourceAccessor != null)
            {
                this.DataSourceAccessor.AddCachedValue(expression, value);
            }
        }
        #endregion

        #region TryGetCachedValue
        /// <summary>
        /// Tries the get caching value.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool TryGetCachedValue(object expression, out object value)
        {
            // With no accessor set, this always reports a cache miss.
            if (this.DataSourceAccessor != null)
            {
                return this.DataSourceAccessor.TryGetCachedValue(expression, out value);
            }
            else
            {
                value = null;
                return false;
            }
        }
        #endregion

        #region Globals
        /// <summary>
        /// Gets the execution time and other general properties of the Global context.
        /// </summary>
        /// <value>The globals.</value>
        public Globals Globals { get; internal set; }
        #endregion

        #region TypeCheckingEnabled
        /// <summary>
        /// Gets or sets a value indicating whether type checking should be enabled for the current evaluation context.
        /// </summary>
        /// <value><c>true</c> if [type checking enabled]; otherwise, <c>false</c>.</value>
        public bool TypeCheckingEnabled { get; set; }
        #endregion

        #region IsParsing
        /// <summary>
        /// Gets or sets a value indicating whether this instance is parsing.
        /// </summary>
        /// <value><c>true</c> if this instance is parsing; otherwise, <c>false</c>.</value>
        public bool IsParsing { get; set; }
        #endregion

        #region IsInPostProcessingStep
        /// <summary>
        /// Gets or sets a value indicating whether this instance is in post processing step.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in post processing step; otherwise, <c>false</c>.
        /// </value>
        public bool IsInPostProcessingStep { get; set; }
        #endregion

        #region ReplaceMembersWithAggregates
        /// <summary>
        /// Gets or sets a value indicating whether references to members should be replaced by their appropriate aggregate expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if references to members should be replaced by their appropriate aggregate expression; otherwise, <c>false</c>.
        /// </value>
        public bool ReplaceMembersWithAggregates { get; set; }
        #endregion

        #region TypeFactory
        /// <summary>
        /// Gets an instance of a class implementing the ITypeFactory interface.
        /// </summary>
        /// <value>The type factory.</value>
        public ITypeFactory TypeFactory
        {
            get
            {
                return this._typeFactory;
            }
        }
        #endregion

        #region TryGetCachedEvaluator

        public bool TryGetCachedEvaluator(object expression, out Func<IReportDataSourceAccessor, object> evaluator)
        {
            return this._evaluatorsCache.TryGetValue(expression, out evaluator);
        }

        public void AddCachedEvaluator(object expression, Func<IReportDataSourceAccessor, object> evaluator)
        {
            // Overwrites any evaluator already stored under equal expression text.
            this._evaluatorsCache[expression] = evaluator;
        }
        #endregion

        #region IsDefined
        /// <summary>
        /// Given an unqualified member name, determines whether the identifier is defined as a variable.
        /// </summary>
        /// <param name="unqualifiedIdentifier">An identifier without a scope.</param>
        /// <returns>An enumeration of possible scopes that the identifier could be defined iin.</returns>
        /// <remarks>For identifiers with the implicit field's scope this method does not perform any actual testting
        /// since currently there is no specific list of field names. Thus fields scope is always be included in the result.
        /// </remarks>
        public IEnumerable<ContextScope> GetContextScopes(string unqualifiedIdentifier)
        {
            List<ContextScope> contextScopes = new List<ContextScope>();
            Variable result;

            var id = unqualifiedIdentifier.ToUpperInvariant();
            //first look in globals, parameters, variables
            foreach (var variable in this.InternalVariables.Values)
            {
                // Every root has non-null Children, so this lookup is safe. The scope name comes
                // from the variable's name, and DataSources has no ContextScope member, so a match
                // under it would make Enum.Parse throw.
                if (variable.Children.TryGetValue(id, out result))
                {
                    var scope = (ContextScope)Enum.Parse(typeof(ContextScope), variable.Name, true);
                    contextScopes.Add(scope);
                }
            }
            //then look for variablename
            if (!contextScopes.Any())
            {
                if(TypeCheckingEnabled)
                {
                    // Adds Fields once for each data source that defines the name, so duplicates
                    // are possible when several sources share a field.
                    foreach (Variable scopeVariable in this.InternalVariables[Tokens.DataSources].Children.Values)
                    {
                        if (scopeVariable.Children.TryGetValue(id, out result))
                        {
                            contextScopes.Add(ContextScope.Fields);
                        }
                    }
                }
                else //for reports wo types (NIL report) the fields do not exists
                {
                    // Without type checking there are no field lists, so Fields is always offered.
                    contextScopes.Add(ContextScope.Fields);
                }
            }

            return contextScopes;

        }
        #endregion

        #region AddDataSource
        /// <summary>
        /// Adds a data source to the data context.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <remarks>
        /// A report may have multiple report data sources. The data source is identified
        /// by a name. It is an error to try to add a data source with the same name
        /// as one that has been previously added.
        /// </remarks>
        public void AddDataSource(DataSource dataSource)
        {
            // Duplicate names are not rejected here. SetAggregateScope then picks the first
            // matching source.
            this._dataSources.Add(dataSource);

            Variable dataSourceVar = new Variable { Name = dataSource.Name, Children = new Dictionary<string, Variable>() };

            // Fields are registered only when type checking is on. Otherwise the data source entry
            // stays empty and the Fields scope cannot be filled from it.
            if (TypeCheckingEnabled)
            {
                ObjectDataSource objectDs = dataSource as ObjectDataSource;

                if (objectDs != null)
                {
                    // For object data sources the fields come from the result type's properties,
                    // not from the declared Fields.
                    IType type = this._typeFactory.GetTypeFromTypeName(objectDs.ResultType);
                    foreach (IPropertyInfo field in type.GetProperties())
                    {

                        // The name is copied into a local so each field's getter reads its own
                        // name.
                        string fieldName = field.Name;
                        var fieldVariable = new Variable
                            {
                                Name = fieldName,
                                VariableType = field.PropertyType,
                                Value = () => this.DataSourceAccessor == null ? null : this.DataSourceAccessor.GetValue(fieldName)
                            };
                        dataSourceVar.Children[fieldVariable.Name.ToUpperInvariant()] = fieldVariable;
                    }
                }
                else
                {
                    foreach (Field field in dataSource.Fields)
                    {
                        string fieldName = field.Name;
                        var fieldVariable = new Variable
                        {
                            Name = fieldName,
                            VariableType = this._typeFactory.GetTypeFromTypeName(field.FieldTypeString),
                            Value = () => this.DataSourceAccessor == null ? null : this.DataSourceAccessor.GetValue(fieldName)
                        };
                        dataSourceVar.Children[fieldVariable.Name.ToUpperInvariant()] = fieldVariable;
                    } 
                }
            }


            // Data sources are keyed by their name as given, not in upper case, unlike the fields
            // inside them. An indexer is used, so a later source with the same name replaces the
            // earlier entry.
            this.InternalVariables[Tokens.DataSources].Children[dataSourceVar.Name] = dataSourceVar;
        }
        #endregion

        #region AddParameter
        /// <summary>
        /// Adds a parameter to the data context.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void AddParameter(Synetors.Reports.Engine.Parameter parameter)
        {
            Synetors.Reports.Engine.Parameter currParam = parameter;
            var parameterVariable = new Variable
            {
                Name = currParam.Name,
                VariableType = new ReflectionType(parameter.ParameterType),
                Value = () => parameter.SelectedValues == null ? null : parameter.SelectedValues.FirstOrDefault()
            };

            this.AddVariable(ContextScope.Parameters, parameterVariable);
        }
        #endregion

        #region AddVariable
        /// <summary>
        /// Adds a variable to the specified scope.
        /// </summary>
        /// <param name="contextScope">The context scope to add the variable to.</param>
        /// <param name="variable">The variable.</param>
        public void AddVariable(ContextScope contextScope, Variable variable)
        {
            string scopeVariableName;
            switch (contextScope)
            {
                case ContextScope.Global: scopeVariableName = Tokens.Global; break;
                case ContextScope.Variables: scopeVariableName = Tokens.Variables; break;
                case ContextScope.Fields: scopeVariableName = Tokens.Fields; break;
                case ContextScope.Parameters: scopeVariableName = Tokens.Parameters; break;
                case ContextScope.Custom: scopeVariableName = Tokens.Custom; break;
                // Scopes without a root token, such as DataSources, are silently ignored.
                default: scopeVariableName = string.Empty; break;
            }

            if (string.IsNullOrEmpty(scopeVariableName)) return;

            // Uses Add, so a second variable whose name differs only in case throws.
            this.InternalVariables[scopeVariableName].Children.Add(variable.Name.ToUpperInvariant(), variable);
        }

        /// <summary>
        /// Adds the variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        public void AddVariable(Variable variable)
        {
            this.AddVariable(ContextScope.Variables, variable);
        }
        #endregion

        #region SetAggregateScope
        /// <summary>
        /// Changes the context so that the current data source becomes the one identified by <code>scope</code>.
        /// </summary>
        /// <param name="scope">Identifies the current data source.</param>
        /// <returns><c>true</c> if the aggregate scope was successfully changed; otherwise <c>false</c>.</returns>
        /// <remarks>
        /// <para>
        /// When this method is invoked, the scope of the data evaluation context
        /// will be changed and the set of fields that are available to be referenced
        /// (or which are currently visible) will change. More specifically,
        /// the "Fields" field is overwritten with a set of fields that represent
        /// the data source.
        /// </para>
        /// <para>
        /// Any value that is written to a field in a data source, will be written to
        /// the corresponding data source that was used when this method was called.
        /// <see cref="IEvaluationContext"/> for details on how these fields are made available for accessing.
        /// </para>
        /// <para>
        /// Note that method is cumulative. Invoking it multiple times will
        /// allow you to change the aggregate scope of the context to different
        /// data sources.
        /// </para>
        /// </remarks>
        public bool SetAggregateScope(string scope)
        {
            // Matching ignores case, while ActiveDataSource looks the field set up by exact name
            // in the DataSources scope.
            var ds = (from it in this._dataSources where it.Name.Equals(scope, StringComparison.OrdinalIgnoreCase) select it).FirstOrDefault();
            if (ds != null)
            {
                // Only one level is remembered. Nested calls overwrite the saved source, so
                // unsetting restores only the most recent one, not the original.
                this._previousDataSource = this.ActiveDataSource;
                this.ActiveDataSource = ds;
                this._isAggregateScopeSet = true;
                return true;
            }

            return false;
        }
        #endregion

        #region UnsetAggregateScope
        /// <summary>
        /// Restores the current data source to the one that was active when <see cref="SetAggregateScope"/> was called.
        /// </summary>
        public void UnsetAggregateScope()
        {
            // Calling this without a prior successful set does nothing.
            if (this._isAggregateScopeSet) // only unset agg scope if it was set previously
            {
                this.ActiveDataSource = this._previousDataSource;
                this._previousDataSource = null;
                this._isAggregateScopeSet = false;
            }
        }
        #endregion

        #region GetScopeItems
        /// <summary>
        /// Gets the variables that have been defined all in the specified scope.
        /// </summary>
        /// <param name="contextScope">The context scope.</param>
        /// <returns>
        /// A dictionary with the defined variables or an empty dictionary if there are no defined variables with that scope.
        /// </returns>
        public IDictionary<string, Variable> GetScopeItems(ContextScope contextScope)
        {
            switch (contextScope)
            {
                case ContextScope.Global: return this.InternalVariables[Tokens.Global].Children;
                case ContextScope.Variables: return this.InternalVariables[Tokens.Variables].Children;
                case ContextScope.Parameters: return this.InternalVariables[Tokens.Parameters].Children;
                case ContextScope.Custom: return this.InternalVariables[Tokens.Custom].Children;
                // Fields and any other scope get a new empty dictionary, so edits made to it are
                // not kept.
                default: return new Dictionary<string, Variable>();
            }
        }
        #endregion

        #region ActiveDataSource
        /// <summary>
        /// Gets or sets the active data source. This is the data source
        /// whose values will be changed upon row changes.
        /// </summary>
        public DataSource ActiveDataSource
        {
            get
            {
                return this._activeDataSource;
            }
            set 
            {
                this._activeDataSource = value;

                var fields = this.InternalVariables[Tokens.Fields];
                // The Fields scope is cleared and refilled on every assignment. Setting null, or a
                // source that was never registered, leaves it empty.
                fields.Children.Clear();

                if (value == null) return;

                Variable dataSourceVar;
                if (!this.InternalVariables[Tokens.DataSources].Children.TryGetValue(value.Name, out dataSourceVar)) return;

                foreach (Variable f in dataSourceVar.Children.Values)
                {
                    // Uses Add, so field names that differ only in case within one source throw.
                    fields.Children.Add(f.Name.ToUpperInvariant(), f);
                }
            }
        }
        #endregion
     
        #region AddFunction

        /// <summary>
        /// Adds the function.
        /// </summary>
        /// <param name="functionCall">The function call.</param>
        public void AddFunction(FunctionCall functionCall)
        {
            // Functions are keyed in upper case, and overloads with the same name collect in one
            // list.
            string functionName = functionCall.Name.ToUpperInvariant();
            ICollection<FunctionCall> funcs;
            if (!this.Functions.TryGetValue(functionName, out funcs))
            {
                this.Functions[functionName] = funcs = new List<FunctionCall>();
            }

            funcs.Add(functionCall);
        }

        /// <summary>
        /// Adds the functions.
        /// </summary>
        /// <param name="functions">The functions.</param>
        public void AddFunctions<T>(IEnumerable<T> functions) where T : FunctionCall
        {
            foreach (T functionCall in functions)
            {
                this.AddFunction(functionCall);
            }
        }
        #endregion
    }
}
