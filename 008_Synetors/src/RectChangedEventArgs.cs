using System;
using System.Windows;

namespace Synetors
{
    /// <summary>
    /// Carries the old and new rectangle of a rectangle property that changed.
    /// </summary>
    public class RectChangedEventArgs : EventArgs
    {
        public RectChangedEventArgs(Rect oldRect, Rect newRect)
        {
            OldRect = oldRect;
            NewRect = newRect;
        }

        public Rect OldRect { get; private set; }

        public Rect NewRect { get; private set; }
    }
}
