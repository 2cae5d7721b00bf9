/*
 * Builds expression-tree nodes for the parser. Static factory methods turn scanner tokens into
 * literal, identifier, member-access, context and function-call nodes, and parse numeric text with
 * the invariant culture. The instance part keeps a stack of pending operands.
 * BuildBinaryExpression, BuildNegationExpression and BuildNotExpression pop their operands and
 * push the new node back, so the caller must push operands in source order before asking for an
 * operator node. Global member access looks up a scope name through the evaluation context and
 * reports a missing or ambiguous scope through the error manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Synetors.Reports.Expressions
{
    internal class AstBuilder
    {
        private const string AtSymbol = "@";
        /// <summary>
        /// Pending operands for the operator builders. Push drops nulls, so the stack never holds
        /// null, and a null from Pop means the stack was empty.
        /// </summary>
        private readonly Stack<Expression> _operands;

        public AstBuilder()
        {
            _operands = new Stack<Expression>();
        }

        internal static BooleanLiteral BuildBooleanLiteral(Token token, bool value)
        {
            return new BooleanLiteral
            {
                Value = value,
                Token = token
            };
        }

        internal static IntegerLiteral BuildIntegerLiteral(Token token)
        {
            // Accepts a leading sign and surrounding whitespace, but not a decimal point or group
            // separators. For example " -42 " gives -42; text beyond the Int64 range makes
            // Int64.Parse throw OverflowException.
            return new IntegerLiteral
            {
                Value =
                    Int64.Parse(token.val,
                                NumberStyles.AllowLeadingSign |
                                NumberStyles.AllowTrailingWhite |
                                NumberStyles.AllowLeadingWhite,
                                CultureInfo.InvariantCulture),
                Token = token
            };
        }

        internal static DoubleLiteral BuildDoubleLiteral(Token token)
        {
            // NumberStyles.Float allows a sign, a decimal point and an exponent, and the invariant
            // culture fixes '.' as the separator, so "1.5e3" gives 1500 on any machine locale.
            return new DoubleLiteral()
            {
                Value =
                    Double.Parse(token.val,
                                    NumberStyles.Float, CultureInfo.InvariantCulture),
                Token = token
            };
        }

        internal static StringLiteral BuildStringLiteral(Token token)
        {
            bool isVerbatim = token.val.StartsWith(AtSymbol,
                                                   StringComparison.
                                                       OrdinalIgnoreCase);
            // Strips the delimiters. A verbatim literal loses '@' plus both quotes, so @"ab"
            // (length 5) becomes Substring(2, 2) = ab; a regular literal loses only the quotes, so
            // "ab" (length 4) becomes Substring(1, 2) = ab.
            var val = token.val.Substring(isVerbatim ? 2 : 1, token.val.Length -
                                                              (isVerbatim ? 3 : 2));


            return new StringLiteral()
            {
                Value = isVerbatim
                            ? StringHelper.ParseVerbatimStringLiteral
                                  (val)
                            : StringHelper.ParseLiteral(val),
                Token = token
            };
        }

        internal static CharacterLiteral BuildCharacterLiteral(Token token)
        {
            // Drops the surrounding single quotes, so 'x' (length 3) becomes Substring(1, 1) = x
            // before conversion.
            var val =
                StringHelper.ToChar(token.val.Substring(1,
                                                        token.val.Length - 2));
            return new CharacterLiteral() { Value = val, Token = token };
        }

        internal static Expression BuildIdentifierLiteral(Token token)
        {
            return new IdentifierLiteral() { Value = token.val, Token = token };
        }

        /// <summary>
        /// The parser passes a null orExpression when no operator followed, and the plain operand
        /// is then returned unchanged.
        /// </summary>
        internal static Expression BuildOrExpression(Expression unaryExpression, Expression orExpression)
        {
            if (orExpression == null)
                return unaryExpression;
            else
                return orExpression;
        }

        internal static MemberAccessExpression BuildMemberAccessExpression(Expression member)
        {
            var result = new MemberAccessExpression();
            result.AddMember(member);
            return result;
        }

        /// <summary>
        /// A context expression becomes the receiver of the member chain. Any other node is
        /// inserted at index 0 of Members, so it is evaluated before the members already collected
        /// and the left-to-right order of the chain is kept.
        /// </summary>
        internal static void SetInnerExpressionToMemberAccess(MemberAccessExpression expression, Expression innerExpression)
        {
            var isContextExpression = innerExpression as ContextExpression;
            if (isContextExpression != null)
            {
                expression.InnerExpression = isContextExpression;
            }
            else //If we find something other than a context expression
            {
                //It may be a keyword that we registered as an identifier
                //Let's insert it into the member of the member access expression
                expression.Members.Insert(0, innerExpression);
            }
        }

        internal static MemberAccessExpression BuildGlobalMemberAccessExpression(Expression member, IEvaluationContext evaluationContext, ErrorManager errorManager)
        {
            // A bare member is wrapped in a new access. The first member must be an
            // IdentifierLiteral, because the cast below throws InvalidCastException otherwise.
            var result = member as MemberAccessExpression ?? BuildMemberAccessExpression(member);

            //Set global context
            var scopeName = ((IdentifierLiteral)result.Members[0]).Value;
            var contexts = evaluationContext.GetContextScopes(scopeName);

            //Detect when the given variable was declared in severals scopes
            //Or when it couldn't be found in none
            var count = contexts.Count();
            // Only exactly one matching scope sets InnerExpression. With zero or several matches a
            // semantic error is recorded, InnerExpression stays unset, and the result is still
            // returned so parsing can go on.
            if (count > 1)
            {
                errorManager.SemErr(SR.AmbiguousScopeErrorMsg
                                        (member));
            }
            else if (count < 1)
            {
                errorManager.SemErr(SR.UnableToFindScopeErrorMsg
                                        (member));
            }
            else
            {
                result.InnerExpression =
                    new ContextExpression(contexts.First());
            }

            return result;
        }

        internal static Expression BuildFunctionCall(IdentifierLiteral functionName, ArgumentList arguments)
        {
            return new FunctionCallExpression
            {
                FunctionName = functionName,
                Arguments = arguments
            };
        }

        internal static bool IsContextExpression(Expression expression)
        {
            return ContextExpression.IsContextExpression(expression);
        }

        internal static Expression BuildContextExpression(Expression expression)
        {
            // The argument must be an IdentifierLiteral; its text becomes the context name.
            var value = ((IdentifierLiteral)expression).Value;
            return new ContextExpression(value);
        }

        internal static Expression BuildUnaryExpression(Expression value, Expression call)
        {
            // The call must already be a FunctionCallExpression. The value becomes its receiver,
            // and the same object is returned.
            var callExpression = (FunctionCallExpression)call;
            callExpression.PrimaryExpression = value;
            return call;
        }

        internal Expression BuildNegationExpression(Expression innerExpression)
        {
            var expression = new NegationExpression
            {
                InternalExpression = innerExpression
            };

            // Replaces the operand on top of the stack, which should be innerExpression, with the
            // wrapping node, so a later binary build combines the negation and not the bare
            // operand. On an empty stack Pop removes nothing.
            Pop();
            Push(expression);

            return expression;
        }

        internal Expression BuildNotExpression(Expression innerExpression)
        {
            var expression = new NotExpression
            {
                InternalExpression = innerExpression
            };

            // Same swap as in BuildNegationExpression: the top operand gives way to the wrapping
            // node.
            Pop();
            Push(expression);

            return expression;
        }

        /// <summary>
        /// The right operand is pushed last, so it is popped first. If only one operand is on the
        /// stack, left is null and that single operand is pushed back and returned.
        /// </summary>
        internal Expression BuildBinaryExpression(string @operator)
        {
            // For a stack [a, b], b is popped first and then a, and the node pushed back is (a op
            // b).
            var right = Pop();
            var left = Pop();

            //If we only have one operand there's no need to build a 
            //binary expression
            if (left == null)
            {
                Push(right);
                return right;
            }

            // Create throws NotSupportedException for an unknown operator, and at that point both
            // operands have already been taken off the stack.
            var expression = BinaryExpression.Create(@operator);
            expression.LeftOperand = left;
            expression.RightOperand = right;

            Push(expression);

            return expression;
        }

        internal void Push(Expression expression)
        {
            if (expression != null)
            {
                // Nulls are never stored, which keeps Pop's null result unambiguous.
                _operands.Push(expression);
            }
        }

        internal Expression Pop()
        {
            //Check Stack is non-empty
            return _operands.Count > 0 ? _operands.Pop() : null;
        }
    }
}
