using System.Windows;
using System.Windows.Controls;
using Synetors.Models.Data;
using DataObject = Synetors.Models.Data.DataObject;

namespace Synetors.Reports.Controls
{
    public class ChartAdapterContentControl : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="Model"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model",
            typeof(DataObject),
            typeof(ChartAdapterContentControl),
            new PropertyMetadata(OnModelChanged));

        /// <summary>
        /// Identifies the <see cref="Adapter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdapterProperty = DependencyProperty.Register(
            "Adapter",
            typeof(IChartAdapter),
            typeof(ChartAdapterContentControl),
            new PropertyMetadata(OnAdapterChanged));

        /// <summary>
        /// The data object model which the chart should display.
        /// </summary>
        /// <remarks>The chart will be rendered once this model is set and the adapter is set.</remarks>
        public DataObject Model
        {
            get { return (DataObject)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// The chart adapter which which should be used to display the <see cref="Model"/>.
        /// </summary>
        /// <remarks>The chart will be rendered once this adapter is set and the model is set.</remarks>
        public IChartAdapter Adapter
        {
            get { return (IChartAdapter)GetValue(AdapterProperty); }
            set { SetValue(AdapterProperty, value); }
        }

        private static void OnModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Both properties share one handler, so the chart renders on whichever of the two is
            // set last.
            OnAdapterChanged(sender, eventArgs);
        }

        private static void OnAdapterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ChartAdapterContentControl thisControl = sender as ChartAdapterContentControl;
            if (thisControl == null)
            {
                return;
            }

            // Rendering waits until both values are non-null; clearing either one leaves the last
            // rendered content in place.
            if (thisControl.Adapter != null && thisControl.Model != null)
            {
                thisControl.IsTabStop = false;
                // The model is handed to the adapter before Render, because Render reads the
                // adapter's model.
                thisControl.Adapter.Model = thisControl.Model;
                // Each change of either property builds fresh content from the adapter and
                // replaces the previous content.
                thisControl.Content = thisControl.Adapter.Render();
            }
        }
    }
}
