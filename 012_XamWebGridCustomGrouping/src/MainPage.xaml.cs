using System;
using System.Windows;
using System.Windows.Controls;
using Synetors.Controls.Grids;
using Synetors.Controls.Grids.Primitives;
using System.Windows.Threading;
using System.Linq;

namespace XamWebGridCustomGrouping
{
	/// <summary>
	/// This sample inherits from XamGrid to expose a dependencyy property representing the current
	/// active item when active cell changes. Checkout DependencyProperty CurrentActiveItem
	/// </summary>
	public class XamGridEx : XamGrid
	{
		#region DependencyProperty CurrentActiveItem
		/// <summary>
		/// This property is used to store any active item in the grid.
		/// It's useful while binding when active items need to be tracked 
		/// without having to call the VisibleRow of the active cell
		/// </summary>
		public static readonly DependencyProperty CurrentActiveItemProperty =
		DependencyProperty.Register(
			"CurrentActiveItem",
			typeof(object),
			typeof(XamGridEx),
			new PropertyMetadata(null,
			(ss, ee) =>
			{
				if (ss is XamGridEx)
				{
					Row r = (ss as XamGridEx).GetChildRowFromDataItem((ss as XamGridEx).Rows, ee.NewValue, null);
					// No row holds the new item, so selection and scrolling are skipped.
					if (r == null) return;
					(ss as XamGridEx).ScrollCellIntoView(r.Cells[0]);
					r.IsSelected = true;
				}
			}));

		public object CurrentActiveItem
		{
			get
			{
				return GetValue(CurrentActiveItemProperty);
			}
			set
			{
				SetValue(CurrentActiveItemProperty, value);
				// Raised by hand in the setter only; changes made through SetValue or binding do
				// not pass through here.
				OnPropertyChanged("CurrentActiveItem");
			}
		}

		#endregion

		#region Protected/Public methods
		/// <summary>
		/// Looks to see if any child rows (in ChildBands) exist in the grid set.
		/// </summary>
		internal Row GetChildRowFromDataItem(RowCollection rows, object data, Row result)
		{
			// A non-null result short-circuits every later call, so the first match found in
			// depth-first order is kept.
			if (result != null) return result;
			foreach (var r in rows)
			{
				// Rows are matched by Equals on their data, and children of a matching row are not
				// searched.
				if (r.Data.Equals(data))
				{
					result = r;
				}
				else {
					foreach (var cb in r.ChildBands)
					{
						// The running result is passed down so a match found in an earlier child
						// band is not overwritten by later bands.
						result = GetChildRowFromDataItem(cb.Rows, data, result);
					}
				}
			}
			return result;
		}

		protected override void OnActiveCellChanged()
		{
			base.OnActiveCellChanged();
			// Setting the item here runs the property callback, which selects the active row and
			// scrolls it into view.
			CurrentActiveItem = ActiveCell.Row.Data;
		}
		#endregion

	}


	/// <summary>
	/// Grouping levels for the ReorderLevel - Critical, Low, Normal
	/// </summary>
	public enum StockLevels
	{
		Critical = 10,
		Low = 50,
		Normal = 75
	}

	public partial class MainPage : UserControl
	{
		public MainPage()
		{
			InitializeComponent();
			igGrid.ItemsSource = Product.LoadData();
		}

		private void igGrid_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var b = sender as Button;
			if (b != null)
			{
				var p = ((b.DataContext as UnboundColumnDataContext).Value as Product);
				if (p != null)
				{
					// Stock rises by the reorder level plus ten, e.g. 5 in stock with level 20
					// becomes 35.
					p.UnitsInStock = p.UnitsInStock + p.ReorderLevel + 10;
					// The grid does not redraw the new stock count until its data is invalidated.
					igGrid.InvalidateData();

					// WARNING: direct hard-coded without parenting to parent grid to reset ExpandedRows in expansion INDEXES
					igGrid.Rows[0].IsExpanded = true;
				}
			}
		}

		private void igGrid_GroupByCollectionChanged(object sender, GroupByCollectionChangedEventArgs e)
		{
			var g = sender as XamGrid;
			if (e.NewGroupedColumns.Count > 0)
				g.GroupBySettings.GroupByColumns.Grid.PagerSettings.AllowPaging = PagingLocation.None;
			// Bottom paging is set only when no grouped columns exist.
			else
				g.PagerSettings.AllowPaging = PagingLocation.Bottom;
		}

		private void igGrid_RowExpansionChanged(object sender, RowExpansionChangedEventArgs e)
		{
			if (e.Row.IsExpanded)
				this.Dispatcher.BeginInvoke(() => {
					// SYNOPSYS: get to the PagingControlsPanel!
					var rp = (e.Row as RowBase).Control.Owner as RowsPanel;
					foreach (var pcp in rp.Children.Where(x => x is PagerCellsPanel).Cast<PagerCellsPanel>()
						.Where(c => c.Visibility == Visibility.Visible && c.Row != null && c.Row.Manager.ParentRow != null))
					{
						var pagerCellControl = pcp.Children.OfType<PagerCellControl>().FirstOrDefault();
						pagerCellControl.Style = this.Resources["pccChild"] as Style;

						var mPagerControl = pcp.Children.OfType<PagerControl>().FirstOrDefault();
						mPagerControl.Style = this.Resources["pccChild"] as Style;

						pcp.Row.ColumnLayout.PagerSettings.AllowPaging = PagingLocation.Bottom;
					}
				});
		}
	}
}
