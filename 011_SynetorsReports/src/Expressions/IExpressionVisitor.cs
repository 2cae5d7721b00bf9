namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A visitor of every node kind of the expression tree (see <see cref="ExpressionVisitorBase"/>).
    /// </summary>
    internal interface IExpressionVisitor :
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
    }
}
