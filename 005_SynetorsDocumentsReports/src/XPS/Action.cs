/*
 * Describes clickable link areas: an Action says what a click does, either going to a Target or
 * opening a URI string. A Hyperlink pairs one action with the rectangle that triggers it. TryMerge
 * lets a caller widen an existing hyperlink when a new rectangle with the same action continues it
 * on the same line.
 */
using System;

namespace Synetors.Documents.Reports.XPS
{
    internal abstract class Action
    {
        #region IAction Members

        public abstract ActionType Type
        {
            get;
        }

        #endregion
    }

    internal class GotoAction : Action
    {
        #region Private Members

        private Target _target;

        #endregion // Private Members

        public GotoAction(Target target)
            : base()
        {
            if (target == null)
                throw new ArgumentNullException("target");

            _target = target;
        }

        #region IAction Members

        public override ActionType Type
        {
            get { return ActionType.Goto; }
        }

        #endregion

        public Target Target
        {
            get { return _target; }
        }
    }

    internal class URIAction : Action
    {
        #region Private Members

        private string _uri;

        #endregion // Private Members

        public URIAction(string uri)
            : base()
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            _uri = uri;
        }

        #region IAction Members

        public override ActionType Type
        {
            get { return ActionType.URI; }
        }

        #endregion

        public string URI
        {
            get { return _uri; }
        }
    }

    internal class Hyperlink
    {
        #region Private Members

        private Graphics.Rectangle _rectangle;
        private Action _action;

        #endregion // Private Members

        public Hyperlink(Graphics.Rectangle rectangle, Action action)
        {
            if (rectangle == null)
                throw new ArgumentNullException("rectangle");

            if (action == null)
                throw new ArgumentNullException("action");

            _rectangle = rectangle;
            _action = action;
        }

        public Action Action
        {
            get { return _action; }
        }

        public Graphics.Rectangle Rectangle
        {
            get { return _rectangle; }
        }

        public bool TryMerge(Graphics.Rectangle rectangle, Action action)
        {
            if (rectangle == null)
                throw new ArgumentNullException("rectangle");

            if (action == null)
                throw new ArgumentNullException("action");

            // Merging needs the very same action object, the same Y and Height, and horizontal
            // extents that overlap or touch. Coordinates are truncated to thousandths, and one
            // thousandth of slack is added to each right edge.
            if (_action == action && _rectangle.Y == rectangle.Y && _rectangle.Height == rectangle.Height)
            {
                int x1 = (int)((rectangle.X + rectangle.Width) * 1000) + 1;
                int x2 = (int)((_rectangle.X) * 1000);
                int x3 = (int)((rectangle.X) * 1000);
                int x4 = (int)((_rectangle.X + _rectangle.Width) * 1000) + 1;

                // Example: the current rectangle has X 10 and Width 5, so x2 is 10000 and x4 is
                // 15001. A new one at X 15 with Width 2 gives x3 15000 and x1 17001, both tests
                // pass, and the two are joined. A new one at X 16 gives x3 16000, which is past
                // x4, so they are not joined.
                if (x1 >= x2 && x3 <= x4)
                {
                    _rectangle = _rectangle.Union(rectangle);
                    return true;
                }
            }

            // On false the stored rectangle is left unchanged.
            return false;
        }
    }
}
