/*
 * Gives every expression node type an empty virtual VisitEnter and VisitLeave pair, so a subclass
 * overrides only the hooks it needs and every other node passes through with no effect. Each
 * node's Accept calls VisitEnter before visiting its children and VisitLeave after them, so a
 * visitor sees a tree in post-order through its Leave hooks. AggregateFunctionCollector overrides
 * one hook to gather aggregate calls. AggregateInjectorMemberAccessVisitor uses Leave hooks to
 * rebuild the tree on a stack, and any hook left empty here pushes nothing onto that stack.
 */
namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Base class for expression visitors.
    /// </summary>
    internal class ExpressionVisitorBase :
        IExpressionVisitor,
        IVisitor<IntegerLiteral>,
        IVisitor<DoubleLiteral>,
        IVisitor<BooleanLiteral>,
        IVisitor<IdentifierLiteral>,
        IVisitor<ContextExpression>,
        IVisitor<CharacterLiteral>,
        IVisitor<StringLiteral>,
        IVisitor<FunctionCallExpression>,
        IVisitor<ArgumentList>,
        IVisitor<NegationExpression>,
        IVisitor<MemberAccessExpression>,
        IVisitor<EqualExpression>,
        IVisitor<DifferentExpression>,
        IVisitor<EqualOrGreaterThanExpression>,
        IVisitor<EqualOrLessThanExpression>,
        IVisitor<GreaterThanExpression>,
        IVisitor<LessThanExpression>,
        IVisitor<AddExpression>,
        IVisitor<SubstractExpression>,
        IVisitor<MultiplyExpression>,
        IVisitor<DivideExpression>,
        IVisitor<ModulusExpression>,
        IVisitor<LeftShiftExpression>,
        IVisitor<RightShiftExpression>,
        IVisitor<LikeExpression>,
        IVisitor<IsExpression>,
        IVisitor<AndExpression>,
        IVisitor<OrExpression>,
        IVisitor<XorExpression>,
        IVisitor<NotExpression>
    {
        /// <summary>
        /// Called when expression is visited.         
        /// </summary>
        /// <param name="expression">The expression.</param>
        public virtual void VisitEnter(IntegerLiteral expression) { }
        /// <summary>
        /// Literal nodes have no children, so their Accept fires Enter and then Leave back to back,
        /// and a stack-building visitor can push the literal as soon as Leave fires.
        /// </summary>
        public virtual void VisitLeave(IntegerLiteral expression) { }
        public virtual void VisitEnter(DoubleLiteral expression) { }
        public virtual void VisitLeave(DoubleLiteral expression) { }
        public virtual void VisitEnter(BooleanLiteral expression) { }
        public virtual void VisitLeave(BooleanLiteral expression) { }
        /// <summary>
        /// AggregateInjectorMemberAccessVisitor leaves this hook empty, so identifiers inside a
        /// member access add nothing to its stack, and the member access is pushed whole by its own
        /// Leave hook.
        /// </summary>
        public virtual void VisitEnter(IdentifierLiteral expression) { }
        public virtual void VisitLeave(IdentifierLiteral expression) { }
        /// <summary>
        /// A context expression has no children, so its two hooks fire in a row. Leaving them empty
        /// means the inner context of a member access adds no stack entry.
        /// </summary>
        public virtual void VisitEnter(ContextExpression expression) { }
        public virtual void VisitLeave(ContextExpression expression) { }
        public virtual void VisitEnter(CharacterLiteral expression) { }
        public virtual void VisitLeave(CharacterLiteral expression) { }
        public virtual void VisitEnter(StringLiteral expression) { }
        public virtual void VisitLeave(StringLiteral expression) { }
        /// <summary>
        /// FunctionCallExpression.Accept visits PrimaryExpression before calling this hook. For
        /// Fields!A.Value.Sum(), the member access Leave fires before Sum's Enter, so a depth
        /// counter raised here does not yet cover the primary expression.
        /// </summary>
        public virtual void VisitEnter(FunctionCallExpression expression) { }
        /// <summary>
        /// By the time this fires, the primary expression and then the argument list have finished.
        /// A stack-based override must therefore pop the arguments first and the primary expression
        /// second.
        /// </summary>
        public virtual void VisitLeave(FunctionCallExpression expression) { }
        public virtual void VisitEnter(ArgumentList expression) { }
        /// <summary>
        /// This fires after every argument has been visited. An override can pop exactly
        /// Arguments.Count results if each argument left one result on the stack.
        /// </summary>
        public virtual void VisitLeave(ArgumentList expression) { }
        public virtual void VisitEnter(NegationExpression expression) { }
        public virtual void VisitLeave(NegationExpression expression) { }
        public virtual void VisitEnter(MemberAccessExpression expression) { }
        /// <summary>
        /// MemberAccessExpression.Accept visits the inner context and then each member between
        /// Enter and Leave, so this hook sees the whole access after all of its parts.
        /// </summary>
        public virtual void VisitLeave(MemberAccessExpression expression) { }
        public virtual void VisitEnter(EqualExpression expression) { }
        public virtual void VisitLeave(EqualExpression expression) { }
        public virtual void VisitEnter(DifferentExpression expression) { }
        public virtual void VisitLeave(DifferentExpression expression) { }
        public virtual void VisitEnter(EqualOrGreaterThanExpression expression) { }
        public virtual void VisitLeave(EqualOrGreaterThanExpression expression) { }
        public virtual void VisitEnter(EqualOrLessThanExpression expression) { }
        public virtual void VisitLeave(EqualOrLessThanExpression expression) { }
        public virtual void VisitEnter(GreaterThanExpression expression) { }
        public virtual void VisitLeave(GreaterThanExpression expression) { }
        public virtual void VisitEnter(LessThanExpression expression) { }
        public virtual void VisitLeave(LessThanExpression expression) { }
        public virtual void VisitEnter(AddExpression expression) { }
        public virtual void VisitLeave(AddExpression expression) { }
        public virtual void VisitEnter(SubstractExpression expression) { }
        public virtual void VisitLeave(SubstractExpression expression) { }
        public virtual void VisitEnter(MultiplyExpression expression) { }
        public virtual void VisitLeave(MultiplyExpression expression) { }
        public virtual void VisitEnter(DivideExpression expression) { }
        public virtual void VisitLeave(DivideExpression expression) { }
        public virtual void VisitEnter(ModulusExpression expression) { }
        public virtual void VisitLeave(ModulusExpression expression) { }
        public virtual void VisitEnter(AndExpression expression) { }
        public virtual void VisitLeave(AndExpression expression) { }
        public virtual void VisitEnter(OrExpression expression) { }
        public virtual void VisitLeave(OrExpression expression) { }
        public virtual void VisitEnter(XorExpression expression) { }
        public virtual void VisitLeave(XorExpression expression) { }
        public virtual void VisitEnter(LeftShiftExpression expression) { }
        public virtual void VisitLeave(LeftShiftExpression expression) { }
        public virtual void VisitEnter(RightShiftExpression expression) { }
        public virtual void VisitLeave(RightShiftExpression expression) { }
        public virtual void VisitEnter(LikeExpression expression) { }
        public virtual void VisitLeave(LikeExpression expression) { }
        public virtual void VisitEnter(IsExpression expression) { }
        public virtual void VisitLeave(IsExpression expression) { }
        /// <summary>
        /// NotExpression.Accept visits exactly one child between these hooks, the same as
        /// NegationExpression. A Leave override can therefore pop a single result for it.
        /// </summary>
        public virtual void VisitEnter(NotExpression expression) { }
        public virtual void VisitLeave(NotExpression expression) { }
    }
}
