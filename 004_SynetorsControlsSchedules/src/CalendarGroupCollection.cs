using System;
using System.Collections.Specialized;
using Synetors.Collections;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// The calendar groups of a control. It hands its groups the resources of the data manager: when a
	/// group is added or the resources change, the groups take their calendars from them (applying their
	/// InitialCalendarIds), and when a calendar's IsVisibleResolved or a resource's calendars change, the
	/// groups bring their Calendars, VisibleCalendars and SelectedCalendar up to date.
	/// </summary>
	public class CalendarGroupCollection : ObservableCollectionExtended<CalendarGroupBase>
	{
		private ResourceCollection _resources;
		private readonly PropertyChangeListener<CalendarGroupCollection> _resourcesListener;
		private bool _updatingGroups;

		public CalendarGroupCollection()
			: base(false, true)
		{
			_resourcesListener = new PropertyChangeListener<CalendarGroupCollection>(this, OnResourcePropertyChanged, false);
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
				{
					_resources.CollectionChanged -= this.OnResourcesCollectionChanged;
					_resources.PropChangeListeners.Remove(_resourcesListener);
				}

				_resources = value;

				if (_resources != null)
				{
					_resources.CollectionChanged += this.OnResourcesCollectionChanged;
					_resources.PropChangeListeners.Add(_resourcesListener, false);
				}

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
			// the groups rebuild from their ids; a selected calendar that is still in its group and visible stays selected
			CalendarGroupBase[] groups = this.ToArray();
			ResourceCalendar[] selected = Array.ConvertAll(groups, g => g.SelectedCalendar);

			this.OnResourcesChanged(null, false);

			for (int i = 0; i < groups.Length; i++)
			{
				if (groups[i].Contains(selected[i]) && selected[i].IsVisibleResolved)
					groups[i].SelectedCalendar = selected[i];
			}
		}

		// a calendar taken from its resource, or its replaced primary calendar, leaves the groups; a primary
		// calendar made on its first read while the groups are being updated changes nothing for them
		private static void OnResourcePropertyChanged(CalendarGroupCollection groups, object sender, string property, object extraInfo)
		{
			if (sender is Resource && (property == "Calendars" || property == "PrimaryCalendar") && !groups._updatingGroups)
				groups.OnResourcesChanged(null, true);
		}

		// tells the group, or all groups, about the resources; without resources the groups keep their calendars
		private void OnResourcesChanged(CalendarGroupBase group, bool verifyOnly)
		{
			if (_resources == null)
				return;

			_updatingGroups = true;

			foreach (CalendarGroupBase item in group != null ? new CalendarGroupBase[] { group } : this.ToArray())
			{
				CalendarGroup calendarGroup = item as CalendarGroup;

				if (calendarGroup != null)
					calendarGroup.OnResourcesChanged(_resources, verifyOnly);
			}

			_updatingGroups = false;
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
