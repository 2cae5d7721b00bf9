namespace Synetors.Models.Data.Visitors
{
    /// <summary>
    /// What a visitor does after visiting an object: go on into its children (<see cref="Continue"/>),
    /// leave its children out (<see cref="Skip"/>), or stop the visit with a result
    /// (<see cref="Return"/>). Continue and Skip are single instances compared by reference.
    /// </summary>
    public sealed class VisitorAction
    {
        public static readonly VisitorAction Continue = new VisitorAction(false, null);
        public static readonly VisitorAction Skip = new VisitorAction(false, null);

        private readonly bool _isResult;
        private readonly object _result;

        private VisitorAction(bool isResult, object result)
        {
            _isResult = isResult;
            _result = result;
        }

        /// <summary>
        /// Stops the visit; the visit returns <paramref name="result"/>.
        /// </summary>
        public static VisitorAction Return(object result)
        {
            return new VisitorAction(true, result);
        }

        public bool IsResult
        {
            get { return _isResult; }
        }

        public object Result
        {
            get { return _result; }
        }
    }
}
