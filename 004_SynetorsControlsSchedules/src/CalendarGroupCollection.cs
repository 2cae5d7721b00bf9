using System;
using System.Collections.Specialized;
using Synetors.Collections;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// The calendar groups of a control. It hands its groups the resources of the data manager: when a
	/// group is added or the resources change, the groups take their calendars from them (applying their
	/// InitialCalendarIds), and when a calendar's IsVisibleResolved changes, the groups bring their
	/// VisibleCalendars and SelectedCalendar up to date.
	/// </summary>
	public class CalendarGroupCollection : ObservableCollectionExtended<CalendarGroupBase>
	{
		private ResourceCollection _resources;

		public CalendarGroupCollection()
			: base(false, true)
		{
		}

		protected override bool NotifyItemsChanged
		{
			get { return true; }
		}

		/// <summary>
		/// The resources the groups take their calendars from.
		/// </summary>
		internal ResourceCollection Resources
		{
			get { return _resources; }
			set
			{
				if (value == _resources)
					return;

				if (_resources != null)
					_resources.CollectionChanged -= this.OnResourcesCollectionChanged;

				_resources = value;

				if (_resources != null)
					_resources.CollectionChanged += this.OnResourcesCollectionChanged;

				this.OnResourcesChanged(null, false);
			}
		}

		protected override void InsertItem(int index, CalendarGroupBase item)
		{
			base.InsertItem(index, item);
			this.OnResourcesChanged(item, false);
		}

		protected override void SetItem(int index, CalendarGroupBase item)
		{
			base.SetItem(index, item);
			this.OnResourcesChanged(item, false);
		}

		protected override void OnItemPropertyChanged(object sender, string property, object extraInfo)
		{
			base.OnItemPropertyChanged(sender, property, extraInfo);

			if (sender is ResourceCalendar && property == "IsVisibleResolved")
				this.OnResourcesChanged(null, true);
		}

		private void OnResourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.OnResourcesChanged(null, false);
		}

		// tells the group, or all groups, about the resources; without resources the groups keep their calendars
		private void OnResourcesChanged(CalendarGroupBase group, bool verifyOnly)
		{
			if (_resources == null)
				return;

			foreach (CalendarGroupBase item in group != null ? new CalendarGroupBase[] { group } : this.ToArray())
			{
				CalendarGroup calendarGroup = item as CalendarGroup;

				if (calendarGroup != null)
					calendarGroup.OnResourcesChanged(_resources, verifyOnly);
			}

			this.OnItemPropertyChanged(this, "VisibleResources", null);
		}

		private CalendarGroupBase[] ToArray()
		{
			CalendarGroupBase[] items = new CalendarGroupBase[this.Count];
			this.CopyTo(items, 0);
			return items;
		}
	}
}
