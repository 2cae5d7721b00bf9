/*
 * Tests the report expression language: text is parsed into expression trees and then evaluated
 * directly, through generated delegates or as LINQ expressions over groups, reading fields,
 * parameters, globals, custom functions and aggregates from an evaluation context. The helpers
 * build a context around an optional data source accessor and parameters, parse with no errors
 * allowed, and then evaluate. RecordsAccessor supplies the data. GetValue reads the first record
 * by reflection, and GetValues projects either all records or the "Other" list. Its dictionary is
 * the aggregate cache, which a precalculator fills and a later evaluation reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports;
using Synetors.Reports.Expressions;
using Xunit;
using EngineParameter = Synetors.Reports.Engine.Parameter;

namespace Synetors.Tests.Reports
{
    public class ExpressionTests
    {
        /// <summary>
        /// Plain record shape whose property names are what "Fields.X" resolves to, both by
        /// reflection in RecordsAccessor.GetValue and through the parse context's ResultType in the
        /// error test.
        /// </summary>
        public class Record
        {
            public string Name { get; set; }
            public string Region { get; set; }
            public int Amount { get; set; }
            public decimal Price { get; set; }
            public int Quantity { get; set; }
        }

        /// <summary>
        /// A custom function that the tests register through TypeInspector.
        /// </summary>
        public static int Twice(int value)
        {
            // Found by name through TypeInspector after registration; Twice(Fields.Quantity) with
            // Quantity 4 yields the int 8.
            return value * 2;
        }

        /// <summary>
        /// Plays the engine's data source accessor over a list of records; the first record is the
        /// current one. The scope "Other" names a second list.
        /// </summary>
        private class RecordsAccessor : IReportDataSourceAccessor
        {
            /// <summary>
            /// Keyed by the expression object itself, so a cached aggregate is found only for the
            /// same parsed expression instance.
            /// </summary>
            private readonly Dictionary<object, object> _cache = new Dictionary<object, object>();

            internal RecordsAccessor(params Record[] records)
            {
                // ToList makes a new list, so Records.Clear in the precalculation test empties
                // only this accessor and leaves the shared static array intact.
                this.Records = records.ToList();
            }

            internal List<Record> Records { get; private set; }

            /// <summary>
            /// Must be set before an aggregate with scope "Other" runs; left null, the Select in
            /// GetValues throws.
            /// </summary>
            internal List<Record> Other { get; set; }

            public DataSource CurrentDataSource
            {
                get { return null; }
            }

            public IEnumerable<object> CurrentGroupPath
            {
                get { return Enumerable.Empty<object>(); }
            }

            public object GetValue(string fieldName)
            {
                // Field lookup always reads the first record; an unknown field name leaves
                // GetProperty null and an empty list has no index 0, so both throw here.
                return typeof(Record).GetProperty(fieldName).GetValue(this.Records[0], null);
            }

            public IEnumerable<object> GetValues(Func<object, object> selector)
            {
                return this.Records.Select(selector);
            }

            public IEnumerable<object> GetValues(Func<object, object> selector, string scope)
            {
                // Any scope name other than "Other" yields an empty sequence rather than an error.
                return scope == "Other" ? this.Other.Select(selector) : Enumerable.Empty<object>();
            }

            public void AddCachedValue(object expression, object value)
            {
                // The indexer overwrites an existing key, so precalculating the same expression
                // twice keeps the last value instead of throwing.
                this._cache[expression] = value;
            }

            public bool TryGetCachedValue(object expression, out object value)
            {
                return this._cache.TryGetValue(expression, out value);
            }
        }

        /// <summary>
        /// Amounts sum to 80, North is 10 + 20 = 30 and South is 20 + 30 = 50; names run b, a, c,
        /// d, so First is "b" and Last is "d" by list order, not alphabetically.
        /// </summary>
        private static readonly Record[] Records =
        {
            new Record { Name = "b", Region = "North", Amount = 10 },
            new Record { Name = "a", Region = "South", Amount = 20 },
            new Record { Name = "c", Region = "North", Amount = 20 },
            new Record { Name = "d", Region = "South", Amount = 30 }
        };

        private static IEvaluationContext NewContext(IReportDataSourceAccessor accessor = null, params EngineParameter[] parameters)
        {
            return new EvaluationContextFactory().GetEvaluationContext(
                new DataEvaluationContext { DataSourceAccessor = accessor, Parameters = parameters }, false);
        }

        private static Expression Parse(string text, IEvaluationContext context)
        {
            var result = new ExpressionParser(context).ParseExpression(text);
            // Any parse error fails the test here, before evaluation starts.
            Assert.Empty(result.Errors);
            return result.Expression;
        }

        private static object Evaluate(string text, IEvaluationContext context = null)
        {
            context = context ?? NewContext();
            var result = new ExpressionEvaluator(context).Evaluate(Parse(text, context));
            Assert.Empty(result.Errors);
            return result.Value;
        }

        private static object EvaluateGenerated(string text, IEvaluationContext context, IReportDataSourceAccessor accessor = null)
        {
            // Builds a delegate that takes the accessor and calls it at once; unlike Evaluate,
            // errors are not checked and the raw value is returned.
            return new ExpressionEvaluator(context).GenerateEvaluator(Parse(text, context))(accessor);
        }

        [Fact]
        public void OperatorsFollowTheirPrecedence()
        {
            // Integer literals evaluate to long: 1 + 2 * 3 multiplies first and gives 7L.
            Assert.Equal(7L, Evaluate("=1+2*3"));
            Assert.Equal(9L, Evaluate("=(1+2)*3"));
            Assert.Equal(-5L, Evaluate("=2 - 3 - 4"));
            // Mod comes before subtraction and yields double: 7 Mod 4 = 3, 2 * 2 = 4, and 3 - 4 =
            // -1d.
            Assert.Equal(-1d, Evaluate("=7 Mod 4 - 2 * 2"));
            Assert.Equal(3d, Evaluate("=7 \\ 2"));
            // Arithmetic binds before comparison, comparison before Not, and Not before And: 3 = 3
            // And Not False.
            Assert.Equal(true, Evaluate("=1 + 2 = 3 And Not 4 < 3"));
            Assert.Equal(true, Evaluate("=True Or False And False"));
            // The false result shows the left Or is applied first: (True Or True) Xor True.
            Assert.Equal(false, Evaluate("=True Or True Xor True"));
            // With a string on the left, + concatenates from left to right, turning the number
            // into text.
            Assert.Equal("ab3", Evaluate("=\"a\" + \"b\" + 3"));
        }

        [Fact]
        public void LiteralsKeepTheirTextAndType()
        {
            // A verbatim @"..." string doubles its quotes, and single quotes also delimit a
            // string.
            Assert.Equal("say \"hi\"x", Evaluate("=@\"say \"\"hi\"\"\" + 'x'"));
            Assert.Equal("a\"b\tc", Evaluate("=\"a\\\"b\\tc\""));
            Assert.Equal(15d, Evaluate("=1.5e1"));
            // Text with a leading apostrophe is not an expression and comes back as "=1", without
            // the apostrophe.
            Assert.Equal("=1", Evaluate("'=1"));
        }

        [Fact]
        public void BuiltInFunctionsAndLikeEvaluate()
        {
            Assert.Equal("low", Evaluate("=If(3 < 10, \"low\", \"ok\")"));
            Assert.Equal(true, Evaluate("=IsNull(Fields.Missing)"));
            // Like is case-insensitive here, since "rep%" matches "Report".
            Assert.Equal(true, Evaluate("=\"Report\" Like \"rep%\""));
            Assert.Equal(true, Evaluate("=Like(\"Report\", \"Rep%\")"));
            Assert.Equal(2.57, Convert.ToDouble(Evaluate("=Round(2.567, 2)")));
            Assert.Equal(100000d, Convert.ToDouble(Evaluate("=Abs(-100000)")));
            Assert.Equal(2000.5, Convert.ToDouble(Evaluate("=Max(1000, 2000.5)")));
            Assert.Equal(true, Evaluate("=IsLeapYear(2024) And Today.AddDays(1) > Today"));
            Assert.Equal("a-b", Evaluate("=Format(\"{0}-{1}\", \"a\", \"b\")"));
            Assert.Equal("ABC", Evaluate("=\"abc\".ToUpper()"));

            var context = NewContext();
            Assert.Equal(true, EvaluateGenerated("=Like(\"Report\", \"Rep%\")", context));
            // In the generated path % matches any run of characters, and the pattern must cover
            // the whole string, so "R%r" fails on "Reports" and "port" fails without wildcards.
            Assert.Equal(true, EvaluateGenerated("=Like(\"Report\", \"R%t\")", context));
            Assert.Equal(false, EvaluateGenerated("=Like(\"Rapport\", \"Rep%\")", context));
            Assert.Equal(false, EvaluateGenerated("=Like(\"Reports\", \"R%r\")", context));
            Assert.Equal(false, EvaluateGenerated("=Like(\"Reports\", \"port\")", context));
            Assert.Equal("ok", EvaluateGenerated("=If(IsNull(1), \"null\", \"ok\")", context));
        }

        [Fact]
        public void FieldsParametersAndCustomFunctionsReadTheirContext()
        {
            var accessor = new RecordsAccessor(new Record { Name = "abcd", Price = 2.5m, Quantity = 4 });
            var region = new EngineParameter { Name = "Region", ParameterType = typeof(string), SelectedValues = new List<object> { "North" } };
            var context = NewContext(accessor, region);
            foreach (var function in TypeInspector.Instance.InspectMethods(new ReflectionType(typeof(ExpressionTests)), new[] { "Twice" }))
            {
                context.AddFunction(function);
            }

            Assert.Equal(10m, Evaluate("=Fields.Price * Fields.Quantity", context));
            // The parameter resolves both as Parameters.Region and as a bare Region, each to its
            // selected value "North".
            Assert.Equal("North-North", Evaluate("=Parameters.Region + \"-\" + Region", context));
            // Quantity 4 + 1 = 5, and Twice keeps the int type, so the result is 10.
            Assert.Equal(10, EvaluateGenerated("=Twice(Fields.Quantity + 1)", context, accessor));
            Assert.Equal(8, Evaluate("=Twice(Fields.Quantity)", context));
            // Member calls chain on field values: "abcd".Substring(1) is "bcd", of length 3.
            Assert.Equal(3, Evaluate("=Fields.Name.Substring(1).Length", context));

            context.Globals.CurrentPage = 3;
            // Before the post-processing step, page globals evaluate to a placeholder message
            // rather than a number.
            Assert.Equal(Synetors.Reports.SR.ExpressionsPostProcessingRequired, Evaluate("=Global.CurrentPage + 1", context));
            context.IsInPostProcessingStep = true;
            // Once post-processing is on, CurrentPage 3 + 1 gives 4L.
            Assert.Equal(4L, Evaluate("=CurrentPage + 1", context));
        }

        [Fact]
        public void AggregatesRunOverTheRecordsAndOverEachGroup()
        {
            var accessor = new RecordsAccessor(Records) { Other = new List<Record> { new Record { Amount = 5 } } };
            var context = NewContext(accessor);
            Assert.Equal(80, Evaluate("=Sum(Fields.Amount)", context));
            // The scope argument sends the aggregate to the accessor's "Other" list, whose single
            // Amount is 5.
            Assert.Equal(5, Evaluate("=Sum(Fields.Amount, \"Other\")", context));
            // Count returns long and Average returns double: 80 / 4 = 20d.
            Assert.Equal(4L, Evaluate("=Count(Fields.Amount)", context));
            Assert.Equal(20d, Evaluate("=Average(Fields.Amount)", context));
            Assert.Equal(10, Evaluate("=Min(Fields.Amount)", context));
            Assert.Equal(30, Evaluate("=Max(Fields.Amount)", context));
            Assert.Equal("b", Evaluate("=First(Fields.Name)", context));
            Assert.Equal("d", Evaluate("=Last(Fields.Name)", context));

            var sum = Parse("=Sum(Fields.Amount * 2)", context);
            var perGroup = (Func<IGrouping<object, Record>, object>)new ExpressionEvaluator(context)
                .GenerateLinqExpression(sum, typeof(Record), typeof(IGrouping<object, Record>), true).Compile();
            // GroupBy keeps the order in which keys first appear, North then South: (10 + 20) * 2
            // = 60L and (20 + 30) * 2 = 100L.
            Assert.Equal(new object[] { 60L, 100L }, Records.GroupBy(record => (object)record.Region).Select(perGroup).ToArray());
        }

        [Fact]
        public void PrecalculatedAggregatesAreReadFromTheCache()
        {
            var accessor = new RecordsAccessor(Records);
            var context = NewContext(accessor);
            var sum = Parse("=Sum(Fields.Amount) + 1", context);
            // The precalculator computes Sum(Fields.Amount) = 80 and stores it through
            // AddCachedValue on the accessor.
            new ExpressionEvaluator(context).GeneratePrecalculator(sum)(accessor);
            accessor.Records.Clear();

            // The records are already cleared, so 81 can only come from the cached 80 + 1.
            Assert.Equal(81L, new ExpressionEvaluator(context).Evaluate(sum).Value);
        }

        [Fact]
        public void FieldsOutsideAggregatesReadTheFirstRecordWhenReplaced()
        {
            var accessor = new RecordsAccessor(Records);
            var context = NewContext(accessor);
            context.ReplaceMembersWithAggregates = true;
            // With member replacement on, the bare Fields.Amount is wrapped in First, so the parse
            // reports two aggregates, First and Sum.
            var result = new ExpressionParser(context).ParseExpression("=Fields.Amount + Sum(Fields.Amount)");

            Assert.Equal(new[] { "First", "Sum" }, result.AggregateExpressions.Select(call => call.FunctionName.Value).OrderBy(name => name));
            // First reads record "b" with Amount 10, and 10 + 80 gives 90.
            Assert.Equal(90, new ExpressionEvaluator(context).Evaluate(result.Expression).Value);
        }

        [Fact]
        public void ErrorsHaveTheirPlaceAndParsesAreCached()
        {
            var sales = new ObjectDataSource { Name = "Sales", ResultType = typeof(Record).AssemblyQualifiedName };
            // The parse context resolves fields against Record through the data source's
            // ResultType, with a ParserCache for repeated parses.
            var context = new EvaluationContextFactory().GetParseContext(
                new DataParseContext { DataSources = new DataSource[] { sales }, Cache = new ParserCache() }, new ReflectionTypeFactory(), true);
            context.ActiveDataSource = sales;
            var parser = new ExpressionParser(context);
            // A bare Amount resolves against the active data source, and the int sum plus the int
            // field types as long.
            Assert.Equal(typeof(long), parser.ParseExpression("=Sum(Fields.Amount) + Amount").Expression.ResultType.ToType());
            // Max(1, 2.5) picks a double overload, and the Round overload makes the whole sum
            // double.
            var overloads = parser.ParseExpression("=Max(1, 2.5) + Round(Amount / 3, 1)");
            Assert.Empty(overloads.Errors);
            Assert.Equal(typeof(double), overloads.Expression.ResultType.ToType());

            var syntax = parser.ParseExpression("=1 +\n * 2");
            var error = Assert.Single(syntax.Errors);
            Assert.IsType<SyntaxError>(error);
            Assert.Equal(2, error.Line);
            Assert.Equal(2, error.Column);
            Assert.Null(syntax.Expression);
            // Columns count the leading '=': the quote of 'ab' is character 6.
            Assert.Equal(6, Assert.Single(parser.ParseExpression("=1 + 'ab'").Errors).Column);

            var unknownFunction = parser.ParseExpression("=1 + Foo(1)");
            error = Assert.Single(unknownFunction.Errors);
            Assert.Equal(Synetors.Reports.SR.ExpressionsFunctionNotFound(((BinaryExpression)unknownFunction.Expression).RightOperand), error.Message);
            // The unknown function is placed at its name, column 6, and its message is built from
            // the right operand of the parsed tree.
            Assert.Equal(6, error.Column);

            var unknownField = parser.ParseExpression("=Fields.Amout");
            Assert.Equal(Synetors.Reports.SR.UnableToFindScopeErrorMsg(unknownField.Expression), Assert.Single(unknownField.Errors).Message);
            unknownField = parser.ParseExpression("=Amout");
            Assert.Equal(Synetors.Reports.SR.UnableToFindScopeErrorMsg(new IdentifierLiteral { Value = "Amout" }), Assert.Single(unknownField.Errors).Message);

            var owner = new object();
            // Parsing the same text for the same owner returns the very same cached result object.
            Assert.Same(parser.ParseExpression("=1 + 2", owner), parser.ParseExpression("=1 + 2", owner));
        }

        [Fact]
        public void ShortCircuitSkipsTheRightOperand()
        {
            // Not "x" would fail, so these results show the right operand is never evaluated.
            Assert.Equal(false, Evaluate("=False AndAlso Not \"x\""));
            Assert.Equal(true, Evaluate("=True OrElse Not \"x\""));

            var context = NewContext();
            var filtered = new Synetors.Reports.Engine.Data.Linq.LinqDataManager<Record>(context);
            filtered.SetItemsSource(Records);
            var filters = new[] { Parse("=Fields.Amount < 15 OrElse Fields.Region = \"South\"", context), Parse("=Fields.Amount > 10 AndAlso Fields.Name <> \"d\"", context) };
            // Both filters must hold: the first keeps b, a and d, the second keeps a and c,
            // leaving only "a".
            Assert.Equal(new[] { "a" }, filtered.ProcessFilters(filters).Cast<Record>().Select(record => record.Name));

            var result = new ExpressionEvaluator(context).Evaluate(Parse("=False And Not \"x\"", context));
            // Plain And evaluates both sides, so Not "x" makes the result the error placeholder
            // with one error.
            Assert.Equal(Synetors.Reports.SR.ExpressionsErrorResult, result.Value);
            Assert.Single(result.Errors);
        }

        [Fact]
        public void RightShiftIsNotTakenForAMultiplication()
        {
            var context = NewContext();
            Assert.Equal(16L, Evaluate("=8 * 2", context));
            // The tokenizer reads ">>" as a shift: 8 >> 2 = 2L.
            Assert.Equal(2L, Evaluate("=8 >> 2", context));
        }
    }
}
