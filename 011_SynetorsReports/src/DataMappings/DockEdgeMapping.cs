/*
 * Converts the report's dock edge to the control library's dock edge, renaming where the two
 * differ. Central becomes Center, the Outside edges become the plain Top, Bottom, Left and Right,
 * and the Inside edges keep their names. Any other value falls back to InsideBottom. The chart
 * viewer calls the static ConvertValue to place the legend. Convert repeats the same switch
 * instead of calling ConvertValue, so a change to one table must be copied to the other.
 * ConvertBack throws, so the mapping is one-way.
 */
using System;
using Synetors.Controls;
using Synetors.Reports;
using DataBinding = Synetors.Models.Data.Bindings.DataConverter<Synetors.Reports.DockEdge, Synetors.Controls.DockEdge>;
using IConvertContext = Synetors.Models.Data.Bindings.IConvertContext;

namespace Synetors.Reports.DataMappings
{
    internal class DockEdgeMapping : DataBinding
    {
        public static Synetors.Controls.DockEdge ConvertValue(DockEdge value)
        {
            switch (value)
            {
                // For example, OutsideLeft yields Left, while InsideLeft yields InsideLeft.
                case DockEdge.Central:
                    return Synetors.Controls.DockEdge.Center;
                case DockEdge.InsideBottom:
                    return Synetors.Controls.DockEdge.InsideBottom;
                case DockEdge.InsideLeft:
                    return Synetors.Controls.DockEdge.InsideLeft;
                case DockEdge.InsideRight:
                    return Synetors.Controls.DockEdge.InsideRight;
                case DockEdge.InsideTop:
                    return Synetors.Controls.DockEdge.InsideTop;
                case DockEdge.OutsideBottom:
                    return Synetors.Controls.DockEdge.Bottom;
                case DockEdge.OutsideLeft:
                    return Synetors.Controls.DockEdge.Left;
                case DockEdge.OutsideRight:
                    return Synetors.Controls.DockEdge.Right;
                case DockEdge.OutsideTop:
                    return Synetors.Controls.DockEdge.Top;
                // Unlisted values, such as an integer cast to the enum, dock inside the bottom
                // edge.
                default:
                    return Synetors.Controls.DockEdge.InsideBottom;
            }   
        }

        public override Synetors.Controls.DockEdge Convert(DockEdge value, IConvertContext context)
        {
            // Same cases and default as ConvertValue, kept as a separate copy.
            switch (value)
            {
                case DockEdge.Central:
                    return Synetors.Controls.DockEdge.Center;
                case DockEdge.InsideBottom:
                    return Synetors.Controls.DockEdge.InsideBottom;
                case DockEdge.InsideLeft:
                    return Synetors.Controls.DockEdge.InsideLeft;
                case DockEdge.InsideRight:
                    return Synetors.Controls.DockEdge.InsideRight;
                case DockEdge.InsideTop:
                    return Synetors.Controls.DockEdge.InsideTop;
                case DockEdge.OutsideBottom:
                    return Synetors.Controls.DockEdge.Bottom;
                case DockEdge.OutsideLeft:
                    return Synetors.Controls.DockEdge.Left;
                case DockEdge.OutsideRight:
                    return Synetors.Controls.DockEdge.Right;
                case DockEdge.OutsideTop:
                    return Synetors.Controls.DockEdge.Top;
                default:
                    return Synetors.Controls.DockEdge.InsideBottom;
            }            
        }

        /// <summary>
        /// No reverse conversion exists; a binding that writes back throws NotSupportedException.
        /// </summary>
        public override DockEdge ConvertBack(Synetors.Controls.DockEdge value, IConvertContext context)
        {
            throw new System.NotSupportedException();
        }
    }
}
