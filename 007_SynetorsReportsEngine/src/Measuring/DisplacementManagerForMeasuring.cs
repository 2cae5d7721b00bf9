/*
 * Positions report items vertically while one section instance is measured, so items below a
 * grown, shrunk or hidden item shift with it and a section split over several instances keeps a
 * running progress. The methods rely on a call order: NotifyNewInstanceToMeasure, then
 * AdjustControlTop for the items, then AdjustContainerHeight. The last call folds the current step
 * into the accumulated totals and keeps it as the previous step, which continuation items of the
 * next instance read. Items that end inside an instance become finished items and anchor the items
 * placed below them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Measuring
{
    class DisplacementManagerForMeasuring
    {
        #region Fields

        /// <summary>
        /// Finished items keyed by instance item, each with the accumulated instance progress at
        /// the moment it was measured; cleared only when a non-continuation instance starts.
        /// </summary>
        private readonly IDictionary<Instance.ReportItem, FinishedControlInfo> _finishedItems = new Dictionary<Instance.ReportItem, FinishedControlInfo>();
        private Instance.Section _currentContainer;
        /// <summary>
        /// The current step collects the instance being measured, the previous step holds the last
        /// completed one, and the accumulated info sums instance progress and keeps the latest
        /// definition line.
        /// </summary>
        private DisplacementProgressInfo _currentStep;
        private DisplacementProgressInfo _previousStep;
        private DisplacementProgressInfo _accumulated;

        #endregion
        #region Constructors

        public DisplacementManagerForMeasuring()
        {
            _currentStep = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, Rect>() };
            _previousStep = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, Rect>() };
            _accumulated = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, Rect>() };
        }

        #endregion
        #region Members

        public void NotifyNewInstanceToMeasure(Instance.Section section)
        {
            // A continuation keeps finished items, the previous step and the accumulated totals,
            // so positions carry on from the earlier part of the same section; any other instance
            // starts from zero.
            if (!section.Continuation)
            {
                _finishedItems.Clear();
                _previousStep = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, Rect>() };
                _accumulated = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, Rect>() };
            }

            _currentContainer = section;
            // The new step carries over the definition line reached by the previous step.
            _currentStep = new DisplacementProgressInfo
                               {
                                   SplittedItems = new Dictionary<ReportItem, Rect>(),
                                   LastDefinitionProgressLine = _previousStep.LastDefinitionProgressLine
                               };
        }

        public void AdjustControlTop(Instance.ReportItem control)
        {
            control.PositionYInPx = ComputeControlTop(control);
            NotifyControlMeasures(control);
        }

        public void AdjustContainerHeight()
        {
            // With no measured items the container height is left unchanged.
            if (_currentStep.ItemCount > 0)
            {
                // Split container: a growable one takes the lowest item bottom; a fixed one is
                // capped by the definition height not yet consumed, e.g. height 200, consumed 120
                // and lowest bottom 90 give 80, which also becomes the safe height.
                if (_currentContainer.SplittedItem)
                {
                    if (CanGrow(_currentContainer))
                        _currentContainer.HeightInPx = _currentStep.LastInstanceProgressLine;
                    else
                    {
                        _currentContainer.HeightInPx = 
                            _currentStep.SafeHeight = 
                            System.Math.Min(
                                _currentContainer.DefinitionRect.Height - _accumulated.LastDefinitionProgressLine, 
                                _currentStep.LastInstanceProgressLine);
                    }
                }
                else if (CanGrow(_currentContainer))
                {
                    // Growable and not split: the height is the bottom-most finished item's
                    // shifted bottom plus the definition space below it, e.g. progress 0, instance
                    // bottom 150, definition height 200 and definition bottom 180 give 170.
                    Instance.ReportItem bottom = this.GetBottomMostControl();

                    _currentContainer.HeightInPx 
                        = _finishedItems[bottom].AccumulatedInstanceProgress + _finishedItems[bottom].InstanceRect.Bottom
                        + (_currentContainer.DefinitionRect.Height - bottom.DefinitionRect.Bottom)
                        - _accumulated.LastInstanceProgressLine;
                }
                else
                { 
                    // Fixed and not split: the container takes the definition height not yet
                    // consumed by earlier instances.
                    _currentContainer.HeightInPx = 
                        _currentStep.SafeHeight = 
                            _currentContainer.DefinitionRect.Height - _accumulated.LastDefinitionProgressLine;
                }
            }

            // Without split items nothing is cut, so the whole container height counts as safe.
            if(_currentStep.SplittedItemCount <= 0)
            {
                _currentStep.SafeHeight = _currentContainer.HeightInPx;
            }

            _currentContainer.OverlappedHeight = _currentStep.OverlappedHeight;
            _currentContainer.SafeHeight = _currentStep.SafeHeight;

            // Accumulate has to run before the step is replaced; the new step begins at the
            // definition line this one reached.
            _accumulated.Accumulate(_currentStep);
            _previousStep = _currentStep;
            _currentStep = new DisplacementProgressInfo
                               {
                                   SplittedItems = new Dictionary<ReportItem, Rect>(),
                                   LastDefinitionProgressLine = _previousStep.LastDefinitionProgressLine
                               };
        }

        #endregion
        #region Methods

        /// <summary>
        /// Detail, report header and report footer sections grow with their content; any other
        /// section keeps its definition height.
        /// </summary>
        private static bool CanGrow(Instance.Section section)
        {
            return section.RelatedSection is DetailSection
                   || section.RelatedSection is ReportHeaderSection
                   || section.RelatedSection is ReportFooterSection;
        }

        private double ComputeControlTop(Instance.ReportItem control)
        {
            // A continuation starts with the part of its earlier rectangle that lay below the
            // previous safe height, e.g. bottom 300 and safe height 250 give a top of 50; the
            // previous step must hold this item, since the lookup has no fallback.
            if (control.Continuation)
            {
                Rect rect = this._previousStep.SplittedItems[control.RelatedReportItem];
                return rect.Bottom - _previousStep.SafeHeight;
            }

            // Below a finished item the top keeps the definition gap to that item's shifted
            // bottom, less the space of unfinished items in between: progress 0, bottom 120, gap
            // 10 and nothing hidden give 130.
            Instance.ReportItem predecesor = GetPredecessor(control.RelatedReportItem);
            if (predecesor != null)
            {
                //calculate the distance between the last of the 2 controls
                return _finishedItems[predecesor].AccumulatedInstanceProgress
                    + _finishedItems[predecesor].InstanceRect.Bottom
                    + (control.DefinitionRect.Top - predecesor.DefinitionRect.Bottom)
                    - _accumulated.LastInstanceProgressLine
                    - this.HiddenHeight(predecesor.RelatedReportItem, control.RelatedReportItem);
            }

            // With no finished item above, the item's own top moves up by the unfinished items
            // between the consumed definition line and this item.
            return control.InstanceRect.Top
                - this.HiddenHeight(_accumulated.LastDefinitionProgressLine, control.RelatedReportItem);
        }

        private void NotifyControlMeasures(Instance.ReportItem control)
        {
            this._currentStep.ItemCount++;

            // The lowest bottom of the step, later used as the height of a growable split
            // container.
            this._currentStep.LastInstanceProgressLine
                = System.Math.Max(
                    this._currentStep.LastInstanceProgressLine,
                    control.InstanceRect.Bottom);

            if (control.Continuation)
            {
                // The lowest top among continuation items, copied to the container as its
                // overlapped height.
                this._currentStep.OverlappedHeight
                    = System.Math.Max(
                        this._currentStep.OverlappedHeight,
                        control.InstanceRect.Top);

                this._currentStep.ContinuationItemCount++;
            }

            if (control.SplittedItem)
            {
                // Safe height is the smallest bottom among split items; the first split item sets
                // it outright, because the step starts at zero.
                this._currentStep.SafeHeight
                    = this._currentStep.SplittedItemCount > 0
                    ? System.Math.Min(
                        this._currentStep.SafeHeight,
                        control.InstanceRect.Bottom)
                    : control.InstanceRect.Bottom;

                // A split item consumes its definition only up to its top, leaving the rest for
                // the next instance.
                this._currentStep.LastDefinitionProgressLine
                    = System.Math.Max(
                        this._currentStep.LastDefinitionProgressLine,
                        control.DefinitionRect.Top);

                // Stored under the definition item so that ComputeControlTop finds it in the next
                // instance's previous step.
                this._currentStep.SplittedItems[control.RelatedReportItem] = control.InstanceRect;

                this._currentStep.SplittedItemCount++;
            }
            else
            {
                this._currentStep.LastDefinitionProgressLine
                    = System.Math.Max(
                        this._currentStep.LastDefinitionProgressLine,
                        control.DefinitionRect.Bottom);

                // Storing the progress at this moment lets later items turn this bottom into a
                // position relative to any later instance.
                this._finishedItems[control]
                    = new FinishedControlInfo
                {
                    AccumulatedInstanceProgress = this._accumulated.LastInstanceProgressLine,
                    InstanceRect = control.InstanceRect
                };

                this._currentStep.FinishedItemCount++;
            }
        }

        private Instance.ReportItem GetPredecessor(ReportItem controlDefinition)
        {
            // Candidates are finished items ending above the target's definition top with no other
            // finished item fitting wholly between; the one giving the largest top wins, then the
            // larger instance bottom; null when none qualify.
            return _finishedItems.Keys
                .Where(control => control.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top
                    && !_finishedItems.Keys.Any(
                        between => between.DefinitionRect.Top >= control.DefinitionRect.Bottom
                        && between.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top))
                .OrderByDescending(control =>
                    {
                        //calculate the distance between the 2 controls   
                        double dist = _finishedItems[control].AccumulatedInstanceProgress +
                                      _finishedItems[control].InstanceRect.Bottom
                                      + (controlDefinition.DefinitionRect.Top - control.DefinitionRect.Bottom)
                                      -
                                      _accumulated.LastInstanceProgressLine;
                        return dist;
                    })
                .ThenByDescending(item => item.InstanceRect.Bottom)
                .FirstOrDefault();
        }

        private Instance.ReportItem GetBottomMostControl()
        {
            // Candidates are finished items with no finished item starting below their definition
            // bottom; the one giving the largest container height wins, and null comes back when
            // there are no finished items.
            return this._finishedItems.Keys
                .Where(item => !this._finishedItems.Keys
                    .Any(postitem => postitem.DefinitionRect.Top > item.DefinitionRect.Bottom))
                .OrderByDescending(
                    item =>
                    this._finishedItems[item].AccumulatedInstanceProgress
                    + this._finishedItems[item].InstanceRect.Bottom
                    + (this._currentContainer.DefinitionRect.Height - item.DefinitionRect.Bottom)
                    - this._accumulated.LastInstanceProgressLine)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets the height of the controls between item1 and item2.
        /// </summary>
        /// <param name="item1">The first ReportItem.</param>
        /// <param name="item2">The second Report Item.</param>
        private double HiddenHeight(ReportItem item1, ReportItem item2)
        {
            var section = item1.Parent as Section;

            if (section != null)
            {
                // Hidden items are definition items of the same section with no finished instance,
                // lying fully between item1's bottom and item2's top.
                var sortedItems = section.Children.OfType<ReportItem>().Where(
                    item =>
                        !this._finishedItems.Keys.Any(f => f.RelatedReportItem == item)
                            && item1.DefinitionRect.Bottom <= item.DefinitionRect.Top
                            && item.DefinitionRect.Bottom <= item2.DefinitionRect.Top).OrderBy(
                                item => item.DefinitionRect.Top);

                var line = item1.DefinitionRect.Bottom;
                double hiddenHeight = 0;

                // Sorted by top, the sum comes to the lowest hidden bottom minus the start line,
                // gaps included: start 100 with items 110–130 and 140–160 gives 30 + 30 = 60.
                foreach (var item in sortedItems)
                {
                    hiddenHeight += System.Math.Max(0, item.DefinitionRect.Bottom - line);
                    line = System.Math.Max(line, item.DefinitionRect.Bottom);
                }

                return hiddenHeight;
            }

            return 0;
        }

        /// <summary>
        /// Gets the hidden height.
        /// </summary>
        /// <param name="line">The line to start from.</param>
        /// <param name="item2">The item2.</param>
        private double HiddenHeight(double line, ReportItem item2)
        {
            var section = item2.Parent as Section;

            if (section != null)
            {
                // Works like the overload above, but starts from a given definition line and uses
                // item2's section.
                var sortedItems = section.Children.OfType<ReportItem>().Where(
                    item =>
                        !this._finishedItems.Keys.Any(f => f.RelatedReportItem == item)
                            && line <= item.DefinitionRect.Top
                            && item.DefinitionRect.Bottom <= item2.DefinitionRect.Top).OrderBy(
                                item => item.DefinitionRect.Top);

                double hiddenHeight = 0;

                foreach (var item in sortedItems)
                {
                    hiddenHeight += System.Math.Max(0, item.DefinitionRect.Bottom - line);
                    line = System.Math.Max(line, item.DefinitionRect.Bottom);
                }

                return hiddenHeight;
            }

            return 0;
        }

        #endregion
    }
}
