namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Visits one kind of expression node: entered before its children, left after them.
    /// </summary>
    internal interface IVisitor<T> where T : Expression
    {
        void VisitEnter(T expression);

        void VisitLeave(T expression);
    }
}
