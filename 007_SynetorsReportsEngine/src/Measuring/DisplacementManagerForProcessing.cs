/*
 * Tracks vertical displacement while section instances are measured: when controls grow, shrink or
 * are split, it works out where each following control starts in instance coordinates and how tall
 * the container becomes. NotifyNewInstanceToProcess must come first, because AdjustContainerHeight
 * writes to the section it stores. Controls are then reported through ComputeControlTop and
 * NotifyControlMeasures, and AdjustContainerHeight closes the step by folding it into the running
 * totals and making it the previous step. Three DisplacementProgressInfo values hold the current
 * step, the previous step (whose split rectangles and safe height place continuations) and the
 * accumulated totals. A dictionary of finished controls, never cleared here, lets a control be
 * placed after the nearest finished control above it in the definition, even one from an earlier
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Measuring
{
    /// <summary>
    /// Counters and progress lines for one measuring step; the same struct also serves as the
    /// running total, where Accumulate carries over only the definition line, the instance line and
    /// the finished count.
    /// </summary>
    internal struct DisplacementProgressInfo
    {
        public IDictionary<ReportItem, Rect> SplittedItems;   // recent dictionary
        public int ItemCount;    // reset ;  inc for visible item which is a part of measure.progress
        public int FinishedItemCount; // reset ;    added to accumulated    ; not splitted item
        public int BreakedItemCount;
        public int ClonedItemCount;
        public int SplittedItemCount; // reset ; splitted or splitted clone
        public int ContinuationItemCount;    // reset
        public double LastDefinitionProgressLine; // recent value
        public double LastInstanceProgressLine; // reset ; added to accumulated
        public double OverlappedHeight;   // reset
        public double SafeHeight;         // reset

        /// <summary>
        /// The definition line is replaced rather than added because it is an absolute position in
        /// the definition, while instance heights of successive steps add up; e.g. an accumulated
        /// instance line of 300 plus a step ending at 120 gives 420.
        /// </summary>
        public void Accumulate(DisplacementProgressInfo current)
        {
            // LastDefinitionProgressLine  not affected by split
            LastDefinitionProgressLine = current.LastDefinitionProgressLine;
            LastInstanceProgressLine += current.LastInstanceProgressLine;
            FinishedItemCount += current.FinishedItemCount;
        }
    }

    internal class DisplacementManagerForProcessing
    {
        /// <summary>
        /// Section being measured; set by NotifyNewInstanceToProcess and given its height,
        /// overlapped height and safe height by AdjustContainerHeight.
        /// </summary>
        private Instance.Section _currentContainer;
        /// <summary>
        /// Every visible, non-split control measured so far, with the accumulated instance line at
        /// that moment, so its absolute bottom is AccumulatedInstanceProgress plus
        /// InstanceRect.Bottom.
        /// </summary>
        private readonly IDictionary<Instance.ReportItem, FinishedControlInfo> _finishedItems = new Dictionary<Instance.ReportItem, FinishedControlInfo>();

        private DisplacementProgressInfo _currentStep;
        /// <summary>
        /// Closed step whose split rectangles and safe height place continuation controls in the
        /// next step.
        /// </summary>
        private DisplacementProgressInfo _previousStep;   
        private DisplacementProgressInfo _accumulated;

        /// <summary>
        /// Every step gets its own dictionary up front, so no step's SplittedItems is null when it
        /// is read or written.
        /// </summary>
        public DisplacementManagerForProcessing()
        {
            _currentStep = new DisplacementProgressInfo
            {
                SplittedItems = new Dictionary<ReportItem, Rect>()
            };
            _previousStep = new DisplacementProgressInfo
            {
                SplittedItems = new Dictionary<ReportItem, Rect>()
            };
            _accumulated = new DisplacementProgressInfo
            {
                SplittedItems = new Dictionary<ReportItem, Rect>()
            };
        }

        public void NotifyNewInstanceToProcess(Instance.Section section)
        {
            _currentContainer = section;
            // Starting the definition line from the previous step keeps it from moving backwards,
            // because NotifyControlMeasures only raises it with Math.Max.
            _currentStep = new DisplacementProgressInfo
            {
                SplittedItems = new Dictionary<ReportItem, Rect>(),
                LastDefinitionProgressLine = _previousStep.LastDefinitionProgressLine
            };
        }

        public double AccumulatedDefinitionProgress
        {
            get { return _accumulated.LastDefinitionProgressLine; }
        }

        /// <summary>
        /// Returns the control's top in the current step's coordinates: a continuation uses the
        /// previous step's split rectangle; otherwise the top follows the nearest finished
        /// predecessor or, without one, the definition line reached so far.
        /// </summary>
        public double ComputeControlTop(ReportItem controlDefinition, bool continuation)
        {
            if (continuation)
            {
                // Throws KeyNotFoundException if the previous step recorded no split rectangle for
                // this definition.
                var splittedInstance = _previousStep.SplittedItems[controlDefinition];
                // Subtracting the safe height, the lowest bottom among the previous step's split
                // items, moves the remainder up; e.g. a split bottom of 180 with a safe height of
                // 150 gives a top of 30.
                return splittedInstance.Bottom - _previousStep.SafeHeight;
            }
            Instance.ReportItem predecessor = GetPredecessor(controlDefinition);
            if (predecessor != null)
            {
                return _finishedItems[predecessor].AccumulatedInstanceProgress
                    + _finishedItems[predecessor].InstanceRect.Bottom
                    + (controlDefinition.DefinitionRect.Top - predecessor.DefinitionRect.Bottom)
                    - _accumulated.LastInstanceProgressLine
                    - HiddenHeight(predecessor.RelatedReportItem, controlDefinition);
            }
            // Without a finished predecessor, the offset from the accumulated definition line is
            // used; e.g. a top of 300, a line of 250 and no hidden siblings give 50.
            return controlDefinition.DefinitionRect.Top
                - _accumulated.LastDefinitionProgressLine
                    - HiddenHeight(_accumulated.LastDefinitionProgressLine, controlDefinition);
        }

        /// <summary>
        /// Notify the manager that definition provided by the param is about to be measured.
        /// </summary>
        /// <param name="control"></param>
        public void NotifyControlMeasures(Instance.ReportItem control)
        {
            // Invisible controls leave no trace in counts, lines or finished items, so they never
            // become predecessors and HiddenHeight can collapse their space.
            if (!control.Visible)
                return;

            ++_currentStep.ItemCount;
            _currentStep.LastInstanceProgressLine = Math.Max(_currentStep.LastInstanceProgressLine, control.InstanceRect.Bottom);
            if (control.Continuation)
            {
                // Largest top among continuation controls, later stored on the container as its
                // overlapped height.
                _currentStep.OverlappedHeight = Math.Max(_currentStep.OverlappedHeight, control.InstanceRect.Top);
                ++_currentStep.ContinuationItemCount;
            }
            if (control.SplittedItem)
            {
                // The first split item sets the safe height and later ones can only lower it, so
                // it ends as the smallest split bottom.
                _currentStep.SafeHeight = _currentStep.SplittedItemCount > 0
                    ? Math.Min(_currentStep.SafeHeight, control.InstanceRect.Bottom)
                    : control.InstanceRect.Bottom;
                // A split control moves the definition line only to its top, so the unrendered
                // rest of its definition stays ahead of the line.
                _currentStep.LastDefinitionProgressLine = Math.Max(_currentStep.LastDefinitionProgressLine,
                    control.DefinitionRect.Top);
                // Keyed by the related item so that ComputeControlTop can find it in the next step
                // through _previousStep.
                _currentStep.SplittedItems[control.RelatedReportItem] = control.InstanceRect;
                ++_currentStep.SplittedItemCount;
            }
            else
            {
                _currentStep.LastDefinitionProgressLine = Math.Max(_currentStep.LastDefinitionProgressLine,
                    control.DefinitionRect.Bottom);
                // Recording the accumulated instance line now lets later steps turn this rectangle
                // into an absolute position.
                _finishedItems[control] = new FinishedControlInfo
                {
                    AccumulatedInstanceProgress = _accumulated.LastInstanceProgressLine,
                    InstanceRect = control.InstanceRect
                };
                ++_currentStep.FinishedItemCount;
            }
        }

        public void AdjustContainerHeight()
        {
            // With no visible controls, the container keeps its current height.
            if (_currentStep.ItemCount > 0)
            {
                // A split container takes the greatest instance bottom of this step as its height.
                if (_currentContainer.SplittedItem)
                    _currentContainer.HeightInPx = _currentStep.LastInstanceProgressLine;
                else
                {
                    Instance.ReportItem bottomMostControl = GetBottomMostControl();
                    // The bottom-most control's absolute bottom plus the container space below it
                    // in the definition, in step coordinates; e.g. a container definition height
                    // of 200, control definition bottom 180, instance bottom 150 and both
                    // accumulated values 0 give 150 + 20 - 0 = 170.
                    _currentContainer.HeightInPx = _finishedItems[bottomMostControl].AccumulatedInstanceProgress
                        + _finishedItems[bottomMostControl].InstanceRect.Bottom
                        + (_currentContainer.DefinitionRect.Height - bottomMostControl.DefinitionRect.Bottom)
                        - _accumulated.LastInstanceProgressLine;
                }
            }
            // Without split items, nothing in this step needs a cut, so the whole container height
            // counts as safe.
            if (_currentStep.SplittedItemCount <= 0)
                _currentStep.SafeHeight = _currentContainer.HeightInPx;

            _currentContainer.OverlappedHeight = _currentStep.OverlappedHeight;
            _currentContainer.SafeHeight = _currentStep.SafeHeight;
            // Accumulating before shifting the steps makes the next step's coordinates start after
            // this step's instance height.
            _accumulated.Accumulate(_currentStep);
            _previousStep = _currentStep;
            _currentStep = new DisplacementProgressInfo
            {
                SplittedItems = new Dictionary<ReportItem, Rect>(),
                LastDefinitionProgressLine = _previousStep.LastDefinitionProgressLine
            };
        }

        #region privates

        /// <summary>
        /// Keeps finished controls whose definition ends at or above this control's top with no
        /// other finished control lying fully between them, then picks the one that places this
        /// control lowest, with ties going to the larger instance bottom; returns null when none
        /// qualify.
        /// </summary>
        private Instance.ReportItem GetPredecessor(ReportItem controlDefinition)
        {
            var predecessor = 
                (from control in _finishedItems.Keys
                where control.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top
                    && !_finishedItems.Keys.Any(between => between.DefinitionRect.Top >= control.DefinitionRect.Bottom
                    && between.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top)
                orderby
                    _finishedItems[control].AccumulatedInstanceProgress
                        + _finishedItems[control].InstanceRect.Bottom 
                        + (controlDefinition.DefinitionRect.Top - control.DefinitionRect.Bottom)
                        - _accumulated.LastInstanceProgressLine descending,
                    control.InstanceRect.Bottom descending
                select control).FirstOrDefault();
            return predecessor;
        }

        /// <summary>
        /// Keeps finished controls that have no other finished control starting below their bottom,
        /// and returns the one giving the tallest container, or null if there are none.
        /// </summary>
        private Instance.ReportItem GetBottomMostControl()
        {
            var bottomMostControl = 
                    (from item in _finishedItems.Keys
                    where !_finishedItems.Keys.Any(postitem => 
                        postitem.DefinitionRect.Top > item.DefinitionRect.Bottom)
                    orderby
                        _finishedItems[item].AccumulatedInstanceProgress
                            + _finishedItems[item].InstanceRect.Bottom
                            + (_currentContainer.DefinitionRect.Height - item.DefinitionRect.Bottom)
                            - _accumulated.LastInstanceProgressLine descending
                    select item).FirstOrDefault();
            return bottomMostControl;
        }

        /// <summary>
        /// Sums the height of unmeasured sibling controls between item1's bottom and item2's top,
        /// counting from the last covered bottom so overlaps count once; e.g. item1 bottom 100 with
        /// siblings 110–130 and 120–150 adds 30, then 20, for a total of 50. Returns 0 unless
        /// item1's parent is a Section.
        /// </summary>
        private double HiddenHeight(ReportItem item1, ReportItem item2)
        {
            if (item1.Parent is Section)
            {
                var siblings = ((Section)item1.Parent).Children.OfType<ReportItem>() // Enumerable<ReportItem>
                    .Where(item => 
                        !_finishedItems.Keys.Any(f => 
                            f.RelatedReportItem == item)
                        && item1.DefinitionRect.Bottom <= item.DefinitionRect.Top
                        && item.DefinitionRect.Bottom <= item2.DefinitionRect.Top)
                    .OrderBy(item => item.DefinitionRect.Top);
                // accumulate height of sibling controls

                double lastBottom = item1.DefinitionRect.Bottom;
                double result = 0;
                foreach(var sibling in siblings)
                {
                    // Math.Max drops siblings that lie wholly above the bottom already counted.
                    result += Math.Max(0, sibling.DefinitionRect.Bottom - lastBottom);
                    lastBottom = Math.Max(lastBottom, sibling.DefinitionRect.Bottom);
                }
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Same sum as the other overload, but starting from a definition line and using item2's
        /// parent; used for controls without a finished predecessor.
        /// </summary>
        private double HiddenHeight(double line, ReportItem item2)
        {
            if (item2.Parent is Section)
            {
                var siblings = ((Section)item2.Parent).Children.OfType<ReportItem>()
                    .Where(item => !_finishedItems.Keys.Any(f => f.RelatedReportItem == item)
                        && line <= item.DefinitionRect.Top
                        && item.DefinitionRect.Bottom <= item2.DefinitionRect.Top)
                    .OrderBy(item => item.DefinitionRect.Top);
                // accumulate height of sibling controls
                double lastBottom = line;
                double result = 0;
                foreach (var sibling in siblings)
                {
                    result += Math.Max(0, sibling.DefinitionRect.Bottom - lastBottom);
                    lastBottom = Math.Max(lastBottom, sibling.DefinitionRect.Bottom);
                }
                return result;
            }
            return 0;
        }

        #endregion privates
    }
}
