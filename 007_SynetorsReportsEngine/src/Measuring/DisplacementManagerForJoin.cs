/*
 * Merges a continuation section instance into the section instance it continues, and keeps the
 * merged section's item positions, height and safe height consistent. NotifyNewInstanceToJoin must
 * be called first: it sets the target section, clears the measurement state and measures the
 * section's existing items. NotifyProgress can then copy in the progress state of a
 * DisplacementManagerForSplit working on the same section. Join moves each continuation item
 * across, appends table rows to their split table or re-places other items below their measured
 * predecessors, and then recomputes the section height. The private helpers share the
 * finished-item map and the two progress records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Measuring
{
    internal class DisplacementManagerForJoin
    {
        /// <summary>
        /// Section receiving the joined items; its HeightInPx before a Join is the offset used to
        /// place the first continuation items.
        /// </summary>
        private Instance.Section _currentContainer;
        private Instance.Section _continuationContainer;
        /// <summary>
        /// Keyed by instance item; each value holds the item's instance rect and the accumulated
        /// instance progress at the time it was measured, so its placed bottom is the sum of the
        /// two.
        /// </summary>
        private readonly IDictionary<Instance.ReportItem, FinishedControlInfo> _finishedItems = new Dictionary<Instance.ReportItem, FinishedControlInfo>();

        /// <summary>
        /// Progress measured for the current section only, while _accumulated carries the lines
        /// reached by earlier steps, which the placement formulas subtract.
        /// </summary>
        private DisplacementProgressInfo _currentStep;
        private DisplacementProgressInfo _accumulated;

        public DisplacementManagerForJoin()
        {
            _currentStep = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, System.Windows.Rect>() };
            _accumulated = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, System.Windows.Rect>() };
        }

        public void NotifyNewInstanceToJoin(Instance.Section section)
        {
            // Joining the same section again keeps the existing measurements rather than counting
            // its items twice.
            if (_currentContainer != section)
            {
                _currentContainer = section;
                _finishedItems.Clear();
                _currentStep = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, System.Windows.Rect>() };
                _accumulated = new DisplacementProgressInfo { SplittedItems = new Dictionary<ReportItem, System.Windows.Rect>() };

                foreach (Instance.ReportItem reportItem in section.Items)
                {
                    this.NotifyControlMeasures(reportItem);
                }
            }
        }

        public void Join(Instance.Section continuation)
        {
            _continuationContainer = continuation;
            var continuationItems = continuation.Items.ToList();
            // Iterates a copy because items are removed from continuation.Items inside the loop.
            foreach (Instance.ReportItem continuationItem in continuationItems)
            {
                continuation.Items.Remove(continuationItem);
                
                if (continuationItem.Continuation)
                {
                    // A continuation item merges only into an item of the current section that is
                    // marked split and has the same RelatedReportItem; otherwise it is added as a
                    // new item.
                    var splittedItem = _currentContainer.Items.FirstOrDefault(splittedCandidate => splittedCandidate.SplittedItem && splittedCandidate.RelatedReportItem == continuationItem.RelatedReportItem);
                    if (splittedItem != null)
                    {
                        // The split item was already counted; the counts are undone here because
                        // NotifyControlMeasures counts it again after the merge, possibly as
                        // finished.
                        _currentStep.ItemCount--;
                        _currentStep.SplittedItemCount--;
                        Join(splittedItem, continuationItem);
                        this.NotifyControlMeasures(splittedItem);
                        continue;
                    }
                }

                _currentContainer.Items.Add(continuationItem);
                
                // Runs before HeightInPx is increased below, so a continuation item with no
                // predecessor is offset by the section's old height.
                AdjustControlTop(continuationItem);
            }

            _currentContainer.SplittedItem = continuation.SplittedItem;

            // The overlapped part was already present in both sections, so it is not counted
            // twice.
            _currentContainer.HeightInPx += continuation.HeightInPx - continuation.OverlappedHeight;

            AdjustContainerHeight();
        }
        
        public void NotifyProgress(DisplacementManagerForSplit displacementManager)
        {
            if (displacementManager.Container == _currentContainer)
            {
                _accumulated = displacementManager.AccumulatedState;
                _currentStep = displacementManager.CurrentSate;

                foreach (var finished in displacementManager.FinishedItems)
                {
                    _finishedItems[finished.Key] = finished.Value;
                }
            }
        }
         
        /// <summary>
        /// Only table pairs have their records merged; for other item types the split item is left
        /// as is and only re-measured.
        /// </summary>
        private static void Join(Instance.ReportItem splittedItem, Instance.ReportItem continuationItem)
        {
            var splittedTable = splittedItem as Instance.Table;
            var continuationTable = continuationItem as Instance.Table;

            if (splittedTable != null && continuationTable != null)
            {
                Join(splittedTable, continuationTable);
            }
        }

        private static void Join(Instance.Table splittedTable, Instance.Table continuationTable)
        {
            // With no records, the first moved row starts below the top border and half a grid
            // line, e.g. a 1px border and 2px grid lines give 2.
            var lastProgressLine = splittedTable.Records.Any() ? splittedTable.Records.Last().InstanceRect.Bottom : splittedTable.BorderThickness.Top.InPixels + splittedTable.GridLinesThickness.InPixels/2d;
            var lastRow = splittedTable.Records.Any() ? splittedTable.Records.Last().Row : -1;
            
            var records = continuationTable.Records.ToList();

            foreach (Instance.TableRecord record in records)
            {
                record.PositionYInPx = lastProgressLine;
                // Rows are renumbered to follow the last existing row, starting at 0 when the
                // table was empty.
                record.Row = (lastRow = lastRow + 1);
                
                lastProgressLine = record.InstanceRect.Bottom;
                continuationTable.Records.Remove(record);
                splittedTable.Records.Add(record);
            }

            splittedTable.SplittedItem = continuationTable.SplittedItem;

            // For example, a last record bottom of 50, 2px grid lines and a 1px bottom border give
            // a height of 52.
            splittedTable.HeightInPx = lastProgressLine + splittedTable.GridLinesThickness.InPixels / 2d + splittedTable.BorderThickness.Bottom.InPixels;
        }

        private static bool CanGrow(Instance.Section section)
        {
            // Only detail, report header and report footer sections may change height to fit their
            // content.
            return section.RelatedSection is DetailSection || section.RelatedSection is ReportHeaderSection || section.RelatedSection is ReportFooterSection;
        }

        private void AdjustControlTop(Instance.ReportItem control)
        {
            control.PositionYInPx = this.ComputeControlTop(control);
            this.NotifyControlMeasures(control);
        }

        /// <summary>
        /// Computes the section height from the current step, then the safe height, which is the
        /// lowest bottom of still-split items or the full height when none remain split.
        /// </summary>
        private void AdjustContainerHeight()
        {
            if (_currentStep.ItemCount > 0)
            {
                if (_currentContainer.SplittedItem)
                {
                    _currentContainer.HeightInPx = _currentStep.LastInstanceProgressLine;
                }
                else
                {
                    if (CanGrow(_currentContainer))
                    {
                        // section height grows with its content
                        var lastVisibleControl = GetBottomMostControl();
                        // Places the section end below the bottom-most finished control, keeping
                        // the definition gap below it. For example, accumulated progress 100,
                        // instance bottom 30, section definition height 80 and control definition
                        // bottom 70 give 100 + 30 + 10 − 100 = 40 when _accumulated is at 100.
                        _currentContainer.HeightInPx = _finishedItems[lastVisibleControl].AccumulatedInstanceProgress + _finishedItems[lastVisibleControl].InstanceRect.Bottom +
                                                       (_currentContainer.DefinitionRect.Height - lastVisibleControl.DefinitionRect.Bottom) -
                                                       _accumulated.LastInstanceProgressLine;
                    }
                    else
                    {
                        // section height should remain like is defined, tail is loss
                        _currentContainer.HeightInPx = _currentContainer.DefinitionRect.Height - _accumulated.LastDefinitionProgressLine;
                    }
                }
            }

            if (_currentStep.SplittedItemCount <= 0)
                _currentStep.SafeHeight = _currentContainer.HeightInPx;
            _currentContainer.SafeHeight = _currentStep.SafeHeight;
        }

        /// <summary>
        /// A control follows the finished control directly above it in the definition, keeping the
        /// definition gap but removing the space of controls between them that have no finished
        /// instance.
        /// </summary>
        private double ComputeControlTop(Instance.ReportItem control)
        {
            Instance.ReportItem predecessor = GetPredecessor(control.RelatedReportItem);

            // control has a predecessor in the same section
            if (predecessor != null)
                return _finishedItems[predecessor].AccumulatedInstanceProgress + _finishedItems[predecessor].InstanceRect.Bottom + (control.DefinitionRect.Top - predecessor.DefinitionRect.Bottom)
                    - _accumulated.LastInstanceProgressLine - this.HiddenHeight(predecessor.RelatedReportItem, control.RelatedReportItem);
            
            // first control of the section
            return control.InstanceRect.Top - _continuationContainer.OverlappedHeight + _currentContainer.HeightInPx;
        }

        /// <summary>
        /// Split items count toward the definition line only up to their definition top and lower
        /// the safe height to the smallest split bottom, the first one setting it outright.
        /// Finished items advance the definition line to their bottom and are recorded with the
        /// current accumulated progress.
        /// </summary>
        private void NotifyControlMeasures(Instance.ReportItem control)
        {
            _currentStep.ItemCount++;
            _currentStep.LastInstanceProgressLine = Math.Max(_currentStep.LastInstanceProgressLine, control.InstanceRect.Bottom);
            
            if (control.SplittedItem)
            {
                _currentStep.SafeHeight = _currentStep.SplittedItemCount > 0 ? Math.Min(_currentStep.SafeHeight, control.InstanceRect.Bottom) : control.InstanceRect.Bottom;
                _currentStep.LastDefinitionProgressLine = Math.Max(_currentStep.LastDefinitionProgressLine, control.DefinitionRect.Top);
                _currentStep.SplittedItems[control.RelatedReportItem] = control.InstanceRect;
                _currentStep.SplittedItemCount++;
            }
            else
            {
                _currentStep.LastDefinitionProgressLine = Math.Max(_currentStep.LastDefinitionProgressLine, control.DefinitionRect.Bottom);
                _finishedItems[control] = new FinishedControlInfo { AccumulatedInstanceProgress = _accumulated.LastInstanceProgressLine, InstanceRect = control.InstanceRect };

                _currentStep.FinishedItemCount++;
            }
        }

        /// <summary>
        /// Candidates are finished items ending above the control's definition top with no other
        /// finished item lying fully between the two. The one that would place the control lowest
        /// is chosen, ties going to the greater instance bottom. The method returns null when there
        /// is no candidate.
        /// </summary>
        private Instance.ReportItem GetPredecessor(ReportItem controlDefinition)
        {
            var finished = _finishedItems.Keys.Where(control => control.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top && 
                                                                !_finishedItems.Keys.Any(between => between.DefinitionRect.Top >= control.DefinitionRect.Bottom && 
                                                                                                    between.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top))
                                                  .OrderByDescending(control => _finishedItems[control].AccumulatedInstanceProgress + _finishedItems[control].InstanceRect.Bottom +
                                                                                (controlDefinition.DefinitionRect.Top - control.DefinitionRect.Bottom) - 
                                                                                _accumulated.LastInstanceProgressLine)
                                                  .ThenByDescending(item => item.InstanceRect.Bottom);
            return finished.FirstOrDefault();
        }

        /// <summary>
        /// Among finished items that have no finished item starting below their definition bottom,
        /// picks the one that gives the greatest section height under the formula in
        /// AdjustContainerHeight.
        /// </summary>
        private Instance.ReportItem GetBottomMostControl()
        {
            return _finishedItems.Keys.Where(item =>
                                             !_finishedItems.Keys.Any(postitem => postitem.DefinitionRect.Top > item.DefinitionRect.Bottom))
                                     .OrderByDescending(item => _finishedItems[item].AccumulatedInstanceProgress + _finishedItems[item].InstanceRect.Bottom +
                                                                (_currentContainer.DefinitionRect.Height - item.DefinitionRect.Bottom) - 
                                                                _accumulated.LastInstanceProgressLine)
                                     .FirstOrDefault();
        }

        /// <summary>
        /// The loop sums the increases of the running maximum bottom, so the result is the lowest
        /// bottom of the between-controls minus item1's bottom. For example, item1 bottom 10 and
        /// hidden controls 12–20 and 15–25 give 10 + 5 = 15. With no such control, the result is 0.
        /// </summary>
        private double HiddenHeight(ReportItem item1, ReportItem item2)
        {
            var section = item1.Parent as Section;

            if (section != null)
            {
                // Takes definition controls with no finished instance that lie fully between
                // item1's bottom and item2's top.
                var controls = section.Children.OfType<ReportItem>()
                                                .Where(item => !_finishedItems.Keys.Any(f => f.RelatedReportItem == item) && item1.DefinitionRect.Bottom <= item.DefinitionRect.Top && item.DefinitionRect.Bottom <= item2.DefinitionRect.Top)
                                                .OrderBy(item => item.DefinitionRect.Top);
                double currentMaxBottom = item1.DefinitionRect.Bottom;
                double hidden = 0;
                foreach (var control in controls)
                {
                    hidden += Math.Max(0, control.DefinitionRect.Bottom - currentMaxBottom);
                    currentMaxBottom = Math.Max(currentMaxBottom, control.DefinitionRect.Bottom);
                }
                return hidden;
            }
            return 0;
        }
    }
}
