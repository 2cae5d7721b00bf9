/*
 * Turns expression text into a typed tree in one recursive-descent pass. The constructor scans the
 * whole text into a token list up front. Get and Peek then walk that list with one token of
 * lookahead, and the production methods build nodes through a shared AstBuilder stack:
 * ParsePrimary pushes every operand, and callers pop finished subexpressions. Each node gets its
 * ResultType as soon as it is built, from its literal kind, the context's variables and functions,
 * or the operator rules in GetResultType. A syntax error throws a private exception that unwinds
 * straight to ParseExpression, while semantic errors are only recorded and parsing goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Parses expression text into a tree with <see cref="AstBuilder"/>, and checks and types it
    /// against the evaluation context. Operators from the lowest precedence to the highest:
    /// <code>
    /// Expression     = ["="] Xor EOF
    /// Xor            = Or { "Xor" Or }
    /// Or             = And { ("Or" | "OrElse") And }
    /// And            = Not { ("And" | "AndAlso") Not }
    /// Not            = "Not" Not | Comparison
    /// Comparison     = Shift { ("=" | "&lt;&gt;" | "&gt;=" | "&lt;=" | "&lt;" | "&gt;" | "Like" | "Is") Shift }
    /// Shift          = Additive { ("&lt;&lt;" | "&gt;&gt;") Additive }
    /// Additive       = Modulus { ("+" | "-") Modulus }
    /// Modulus        = IntDivision { "Mod" IntDivision }
    /// IntDivision    = Multiplicative { "\" Multiplicative }
    /// Multiplicative = Unary { ("*" | "/") Unary }
    /// Unary          = "-" Unary | Primary
    /// Primary        = (integer | real | string | char | "True" | "False" | "(" Xor ")" | Name)
    ///                  { ("." | "!") ident [Arguments] }
    /// Name           = ident [Arguments]
    /// Arguments      = "(" [Xor { "," Xor }] ")"
    /// </code>
    /// A name is a call when arguments follow it, a scope (Fields, Parameters, Global, Variables,
    /// Custom), a type name (as in "x Is String"), or else a member of the scope that the
    /// context finds it in. A keyword followed by "(" names a function, as in Like(a, b).
    /// Parsing stops at the first syntax error.
    /// </summary>
    internal class Parser
    {
        /// <summary>
        /// Index in BinaryLevels where ParseBinary hands over to ParseNot, so Not binds looser than
        /// comparisons but tighter than And: "Not a = b" parses as Not (a = b).
        /// </summary>
        private const int NotLevel = 3;

        /// <summary>
        /// One row per binary precedence level, lowest first; ParseBinary(level) parses its
        /// operands at level + 1, so later rows bind tighter. Word operators are uppercase because
        /// GetOperator uppercases identifiers before matching. The null row is never read, since
        /// ParseBinary diverts that level to ParseNot.
        /// </summary>
        private static readonly string[][] BinaryLevels =
        {
            new[] { "XOR" },
            new[] { "OR", "ORELSE" },
            new[] { "AND", "ANDALSO" },
            null,
            new[] { "=", "<>", ">=", "<=", "<", ">", "LIKE", "IS" },
            new[] { "<<", ">>" },
            new[] { "+", "-" },
            new[] { "MOD" },
            new[] { "\\" },
            new[] { "*", "/" }
        };

        /// <summary>
        /// Operator words that cannot start an operand; ParsePrimary rejects them unless a "("
        /// follows. True and False are handled before that check and are not listed.
        /// </summary>
        private static readonly string[] Keywords = { "XOR", "OR", "ORELSE", "AND", "ANDALSO", "NOT", "LIKE", "IS", "MOD" };

        /// <summary>
        /// Every token of the text, filled once by the constructor; the last one is the end-of-file
        /// or invalid token that stopped the scan.
        /// </summary>
        private readonly List<Token> _tokens = new List<Token>();
        private readonly IEvaluationContext _context;
        private readonly ErrorManager _errorManager = new ErrorManager();
        /// <summary>
        /// Holds the stack of nodes being built; ParsePrimary pushes to it and the callers of
        /// ParseBinary pop from it.
        /// </summary>
        private readonly AstBuilder _builder = new AstBuilder();

        /// <summary>
        /// t is the token most recently consumed and la is the lookahead; both are null until the
        /// first Get, and _next is the index of the token just after la.
        /// </summary>
        private Token t;
        private Token la;
        private int _next;

        private Parser(string text, IEvaluationContext context)
        {
            // Scanning stops after the first invalid token, so Get reports it as a syntax error
            // once it becomes the lookahead.
            var scanner = new Scanner(text);
            Token token;
            do
            {
                token = scanner.Scan();
                this._tokens.Add(token);
            }
            while (token.kind != Scanner.EofKind && token.kind != Scanner.InvalidKind);

            this._context = context;
            // Stays empty unless parsing finishes without any error.
            this.AggregateExpressions = Enumerable.Empty<FunctionCallExpression>();
        }

        internal Expression Result { get; private set; }

        internal IEnumerable<ExpressionError> Errors
        {
            get { return this._errorManager.Errors; }
        }

        internal IEnumerable<FunctionCallExpression> AggregateExpressions { get; private set; }

        /// <summary>
        /// Parses the text. Without errors, field references outside aggregates are wrapped in
        /// First(...) when the context asks for it, and the aggregate calls are collected.
        /// </summary>
        internal static Parser ParseExpression(string text, IEvaluationContext context)
        {
            var parser = new Parser(text, context);
            try
            {
                // Primes la with the first token; a single leading "=" is allowed and ignored, so
                // "=1+2" parses like "1+2".
                parser.Get();
                if (parser.IsSymbol("="))
                    parser.Get();
                parser.ParseBinary(0);
                // ParseBinary(0) stops at the first token it cannot use, so leftover input such as
                // the ")" in "1)" is caught here.
                if (parser.la.kind != Scanner.EofKind)
                    parser.SynErr("EOF expected");
                // The finished tree is the one node left on the builder stack.
                parser.Result = parser._builder.Pop();
            }
            catch (SyntaxAbortException)
            {
                // After a syntax error Result stays null and AggregateExpressions stays empty.
                return parser;
            }

            // Semantic errors leave Result set but skip the rewriting and collecting below.
            if (parser._errorManager.Errors.Count == 0)
            {
                if (context.ReplaceMembersWithAggregates)
                    parser.Result = new AggregateInjectorMemberAccessVisitor().Visit(parser.Result);
                parser.AggregateExpressions = new AggregateFunctionCollector().GetAggregateFunctions(parser.Result);
            }

            return parser;
        }

        #region Productions

        /// <summary>
        /// Parses one precedence level left-associatively: "a - b - c" builds (a - b) - c, with
        /// each loop pass combining the tree so far with the next operand. Trace of "1 + 2 * 3":
        /// level 6 parses 1 through the higher levels and sees "+". ParseBinary(7) then consumes
        /// all of "2 * 3" at level 9 before the Plus node is built.
        /// </summary>
        private Expression ParseBinary(int level)
        {
            if (level == NotLevel)
                return this.ParseNot();
            if (level == BinaryLevels.Length)
                return this.ParseUnary();

            Expression result = this.ParseBinary(level + 1);
            string @operator;
            while ((@operator = this.GetOperator(BinaryLevels[level])) != null)
            {
                this.Get();
                // BuildBinaryExpression is given only the operator, so the operands reach it
                // through the builder stack that ParsePrimary pushes to.
                this.ParseBinary(level + 1);
                result = this._builder.BuildBinaryExpression(@operator);
                result.ResultType = GetResultType((BinaryExpression)result);
            }

            return result;
        }

        /// <summary>
        /// Not may repeat, as in "Not Not x", and its node is typed bool whatever the operand's
        /// type.
        /// </summary>
        private Expression ParseNot()
        {
            if (!this.IsKeyword("NOT"))
                return this.ParseBinary(NotLevel + 1);

            this.Get();
            var result = this._builder.BuildNotExpression(this.ParseNot());
            result.ResultType = ReflectionType.GetBoolType();
            return result;
        }

        private Expression ParseUnary()
        {
            if (!this.IsSymbol("-"))
                return this.ParsePrimary();

            this.Get();
            var operand = this.ParseUnary();
            var result = this._builder.BuildNegationExpression(operand);
            var helper = ReflectionTypeHelper.Instance;
            // An integer operand of any width gives long, any other scalar (float, decimal or
            // bool) gives double, and a non-scalar keeps its own type, so negating a DateTime
            // stays DateTime.
            result.ResultType = helper.IsInteger(operand.ResultType) ? ReflectionType.GetLongType()
                : helper.IsScalar(operand.ResultType) ? ReflectionType.GetDoubleType()
                : operand.ResultType;
            return result;
        }

        private Expression ParsePrimary()
        {
            Expression result;
            // Marks a result whose member access still awaits typing against the context; typing
            // waits until the whole "." chain is read, so the context sees the full path.
            bool untyped = true;
            switch (this.la.kind)
            {
                case Scanner.IntKind:
                    this.Get();
                    result = AstBuilder.BuildIntegerLiteral(this.t);
                    // Integer literals are long whatever their size; CanConvertTo still lets a
                    // long pass where an int is expected.
                    result.ResultType = ReflectionType.GetLongType();
                    break;
                case Scanner.RealKind:
                    this.Get();
                    result = AstBuilder.BuildDoubleLiteral(this.t);
                    result.ResultType = ReflectionType.GetDoubleType();
                    break;
                case Scanner.StringKind:
                    this.Get();
                    result = AstBuilder.BuildStringLiteral(this.t);
                    result.ResultType = ReflectionType.GetStringType();
                    break;
                case Scanner.CharKind:
                    this.Get();
                    try
                    {
                        // A char token that the builder cannot turn into a character becomes a
                        // syntax error at that token.
                        result = AstBuilder.BuildCharacterLiteral(this.t);
                    }
                    catch (FormatException e)
                    {
                        this.SynErr(this.t, e.Message);
                        return null;
                    }
                    result.ResultType = new ReflectionType(typeof(char));
                    break;
                case Scanner.IdentKind:
                    if (this.IsKeyword("TRUE") || this.IsKeyword("FALSE"))
                    {
                        this.Get();
                        result = AstBuilder.BuildBooleanLiteral(this.t, this.IsKeyword(this.t, "TRUE"));
                        result.ResultType = ReflectionType.GetBoolType();
                    }
                    else if (Keywords.Contains(this.la.val.ToUpperInvariant()) && !(this.Peek().kind == Scanner.SymbolKind && this.Peek().val == "("))
                    {
                        this.SynErr("invalid expression");
                        return null;
                    }
                    else
                    {
                        result = this.ParseName();
                    }
                    break;
                default:
                    // Anything else must open a parenthesized expression; SynErr throws, so the
                    // Get below runs only on "(".
                    if (!this.IsSymbol("("))
                    {
                        this.SynErr("invalid expression");
                    }
                    this.Get();
                    this.ParseBinary(0);
                    this.ExpectSymbol(")");
                    result = this._builder.Pop();
                    // The inner expression was already typed while it was parsed, so it needs no
                    // further member typing.
                    untyped = false;
                    break;
            }

            // Each "." or "!" adds a member or a method call to what has been parsed so far, as in
            // Fields.Name.Trim().
            while (this.IsSymbol(".") || this.IsSymbol("!"))
            {
                this.Get();
                if (this.la.kind != Scanner.IdentKind)
                    this.SynErr("identifier expected");
                this.Get();
                Token nameToken = this.t;
                var name = (IdentifierLiteral)AstBuilder.BuildIdentifierLiteral(nameToken);

                // A method call first types its receiver if that is still pending, attaches it to
                // the call, and then resolves the method on the receiver's type.
                if (this.IsSymbol("("))
                {
                    var call = (FunctionCallExpression)AstBuilder.BuildFunctionCall(name, this.ParseArguments());
                    AstBuilder.BuildUnaryExpression(untyped ? this.TypeMemberAccess(result, nameToken) : result, call);
                    this.ResolveMethod(call, nameToken);
                    result = call;
                    untyped = false;
                }
                else
                {
                    // Consecutive members extend one MemberAccessExpression instead of nesting a
                    // new one per step, so TypeMemberAccess later resolves the whole path at once.
                    var access = result as MemberAccessExpression;
                    if (access == null)
                    {
                        access = AstBuilder.BuildMemberAccessExpression(name);
                        AstBuilder.SetInnerExpressionToMemberAccess(access, result);
                    }
                    else
                    {
                        access.AddMember(name);
                    }
                    result = access;
                    untyped = true;
                }
            }

            // A pending access is typed with the last consumed token as its error position;
            // results that are not accesses pass through TypeMemberAccess unchanged.
            if (untyped)
                result = this.TypeMemberAccess(result, this.t);
            // This push is what puts every operand on the builder stack for the binary builders
            // and the Pop calls.
            this._builder.Push(result);
            return result;
        }

        /// <summary>
        /// Decides what a bare name is, in this order: a call when "(" follows, a scope keyword, a
        /// supported type name when no member follows, and otherwise a member looked up in the
        /// context. For example, "Int32" alone is a type name, but "Int32.x" is looked up as a
        /// member.
        /// </summary>
        private Expression ParseName()
        {
            this.Get();
            Token nameToken = this.t;
            var name = (IdentifierLiteral)AstBuilder.BuildIdentifierLiteral(nameToken);

            if (this.IsSymbol("("))
            {
                var call = (FunctionCallExpression)AstBuilder.BuildFunctionCall(name, this.ParseArguments());
                this.ResolveFunction(call, nameToken);
                return call;
            }

            if (AstBuilder.IsContextExpression(name))
                return AstBuilder.BuildContextExpression(name);

            if (ReflectionTypeHelper.Instance.ParseType(name.Value) != null && !this.IsSymbol(".") && !this.IsSymbol("!"))
                return name;

            // Errors that BuildGlobalMemberAccessExpression records from here on are given the
            // name token's line and column.
            int errorCount = this._errorManager.Errors.Count;
            var access = AstBuilder.BuildGlobalMemberAccessExpression(name, this._context, this._errorManager);
            this.SetPosition(errorCount, nameToken);
            return access;
        }

        /// <summary>
        /// Each argument is a full expression from the lowest level and is popped off the builder
        /// stack at once, so it does not stay under the caller's nodes; "f()" yields an empty list.
        /// </summary>
        private ArgumentList ParseArguments()
        {
            this.ExpectSymbol("(");
            var arguments = new ArgumentList();
            if (!this.IsSymbol(")"))
            {
                this.ParseBinary(0);
                arguments.Add(this._builder.Pop());
                while (this.IsSymbol(","))
                {
                    this.Get();
                    this.ParseBinary(0);
                    arguments.Add(this._builder.Pop());
                }
            }

            this.ExpectSymbol(")");
            return arguments;
        }

        #endregion

        #region Semantic checks

        /// <summary>
        /// Types a scope member access from the context's variables. A member that the context
        /// does not know is an error when type checking is enabled.
        /// </summary>
        private Expression TypeMemberAccess(Expression expression, Token token)
        {
            // Only an access with an inner expression is typed; other expressions, and accesses
            // without one, come back unchanged.
            var access = expression as MemberAccessExpression;
            if (access == null || access.InnerExpression == null)
                return expression;

            var variable = this._context.GetMemberAccessData(access);
            if (variable != null)
            {
                access.ResultType = variable.VariableType;
            }
            else if (this._context.TypeCheckingEnabled)
            {
                this.SemErr(SR.UnableToFindScopeErrorMsg(access), token);
            }

            return access;
        }

        /// <summary>
        /// Finds the function a call names among the context's functions. A call whose
        /// arguments fit no overload, or several alike, is an error only when type checking is
        /// enabled; a name that no function has always is.
        /// </summary>
        private void ResolveFunction(FunctionCallExpression call, Token token)
        {
            FunctionCall function;
            var error = FunctionHelper.TryGetFunction(call, this._context, out function);
            if (error == null)
            {
                call.ResultType = function.ReturnType;
                call.IsAggregate = function is AggregateFunctionCall;
            }
            else
            {
                // The Functions lookup uses the uppercased name, so a function name matches in any
                // letter case.
                if (this._context.TypeCheckingEnabled || !this._context.Functions.ContainsKey(call.FunctionName.Value.ToUpperInvariant()))
                    this.AddError(error, token);
                // Without a resolved function, the aggregate flag falls back to a check on the
                // name alone.
                call.IsAggregate = FunctionHelper.IsValidAggregateFunction(call.FunctionName.Value);
            }

            // The second argument of an aggregate names the data source it runs over.
            var scope = call.IsAggregate && call.Arguments.Arguments.Count == 2 ? call.Arguments.Arguments[1] as StringLiteral : null;
            // Example: Sum(Fields.Amount, "Orders") sets Scope to "Orders"; a second argument that
            // is not a string literal, or any other argument count, leaves Scope unset.
            if (scope != null)
                call.Scope = scope.Value;
        }

        /// <summary>
        /// Finds the method a call names on its receiver's type, when type checking is enabled
        /// and that type is known.
        /// </summary>
        private void ResolveMethod(FunctionCallExpression call, Token token)
        {
            // A method on a receiver of unknown or object type is left unresolved, with no error
            // and no result type.
            var receiverType = call.PrimaryExpression.ResultType;
            if (!this._context.TypeCheckingEnabled || receiverType == null || receiverType.ToType() == typeof(object))
                return;

            FunctionCall function;
            var error = FunctionHelper.TryGetFunction(call, this._context, out function);
            if (error == null)
                call.ResultType = function.ReturnType;
            else
                this.AddError(error, token);
        }

        /// <summary>
        /// Traces: "a" + 1 gives string, and Int32 + Double gives Double, the wider scalar.
        /// DateTime - DateTime gives double and DateTime + 1 keeps DateTime, but DateTime * 2 and 1
        /// + DateTime fall to object. Division, integer division and Mod always give double, shifts
        /// keep the left type, and every other operator gives bool.
        /// </summary>
        private static IType GetResultType(BinaryExpression expression)
        {
            var left = expression.LeftOperand.ResultType;
            var right = expression.RightOperand.ResultType;
            var helper = ReflectionTypeHelper.Instance;
            switch (expression.Operator)
            {
                case Operators.Plus:
                case Operators.Minus:
                case Operators.Multiplication:
                    if (expression.Operator == Operators.Plus && (IsText(left) || IsText(right)))
                        return ReflectionType.GetStringType();
                    if (helper.IsScalar(left) && helper.IsScalar(right))
                        return helper.GetLargerScalar(left, right);
                    if (IsDate(left) && expression.Operator != Operators.Multiplication)
                        return IsDate(right) ? ReflectionType.GetDoubleType() : left;
                    return new ReflectionType(typeof(object));
                case Operators.Division:
                case Operators.IntegerDivision:
                case Operators.Mod:
                    return ReflectionType.GetDoubleType();
                case Operators.LeftShift:
                case Operators.RightShift:
                    return left;
                default:
                    return ReflectionType.GetBoolType();
            }
        }

        private static bool IsText(IType type)
        {
            // char counts as text, so 'x' + 1 types as string.
            return type != null && (type.ToType() == typeof(string) || type.ToType() == typeof(char));
        }

        private static bool IsDate(IType type)
        {
            return type != null && type.ToType() == typeof(DateTime);
        }

        #endregion

        #region Tokens and errors

        /// <summary>
        /// Advances one token: the old lookahead becomes t and Peek supplies the next one. Reaching
        /// the invalid token that ended the scan aborts with a syntax error.
        /// </summary>
        private void Get()
        {
            this.t = this.la;
            this.la = this.Peek();
            this._next++;
            if (this.la.kind == Scanner.InvalidKind)
                this.SynErr("invalid symbol");
        }

        private Token Peek()
        {
            // Clamped to the last token, so reading past the end keeps returning the end-of-file
            // or invalid token instead of indexing out of range.
            return this._tokens[Math.Min(this._next, this._tokens.Count - 1)];
        }

        private void ExpectSymbol(string symbol)
        {
            // SynErr throws, so Get consumes the token only when it matches.
            if (!this.IsSymbol(symbol))
                this.SynErr("\"" + symbol + "\" expected");
            this.Get();
        }

        private bool IsSymbol(string symbol)
        {
            return this.la.kind == Scanner.SymbolKind && this.la.val == symbol;
        }

        private bool IsKeyword(string keyword)
        {
            return this.IsKeyword(this.la, keyword);
        }

        private bool IsKeyword(Token token, string keyword)
        {
            // Matches in any letter case, as in "and" or "AND", but only on identifier tokens, so
            // a string literal "True" is not a keyword.
            return token.kind == Scanner.IdentKind && string.Equals(token.val, keyword, StringComparison.OrdinalIgnoreCase);
        }

        private string GetOperator(string[] operators)
        {
            if (this.la.kind != Scanner.SymbolKind && this.la.kind != Scanner.IdentKind)
                return null;

            // Identifiers are uppercased before the lookup so that word operators match in any
            // case, while symbols must match exactly; the original spelling is what is returned.
            return operators.Contains(this.la.kind == Scanner.IdentKind ? this.la.val.ToUpperInvariant() : this.la.val) ? this.la.val : null;
        }

        /// <summary>
        /// Records a syntax error at the lookahead token, or the given one, and stops parsing.
        /// </summary>
        private void SynErr(string message)
        {
            this.SynErr(this.la, message);
        }

        private void SynErr(Token token, string message)
        {
            // The throw unwinds every production at once and ParseExpression catches it, so at
            // most one syntax error is recorded.
            this._errorManager.SynErr(token.line, token.col, message);
            throw new SyntaxAbortException();
        }

        private void SemErr(string message, Token token)
        {
            int errorCount = this._errorManager.Errors.Count;
            // ErrorManager.SemErr takes no position, so the error it adds is stamped afterwards
            // through SetPosition.
            this._errorManager.SemErr(message);
            this.SetPosition(errorCount, token);
        }

        private void AddError(ExpressionError error, Token token)
        {
            // The token's position overwrites the error's before the error is added.
            error.Line = token.line;
            error.Column = token.col;
            this._errorManager.Errors.Add(error);
        }

        /// <summary>
        /// Gives the errors recorded since <paramref name="errorCount"/> the token's position.
        /// </summary>
        private void SetPosition(int errorCount, Token token)
        {
            foreach (var error in this._errorManager.Errors.Skip(errorCount))
            {
                error.Line = token.line;
                error.Column = token.col;
            }
        }

        /// <summary>
        /// Serves only to unwind from SynErr to ParseExpression; it carries no data because the
        /// error is already recorded.
        /// </summary>
        private class SyntaxAbortException : Exception
        {
        }

        #endregion
    }
}
