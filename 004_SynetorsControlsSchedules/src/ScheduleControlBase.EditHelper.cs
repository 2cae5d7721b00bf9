namespace Synetors.Controls.Schedules
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Threading;
	using Synetors;
	using Synetors.Collections;
	using Synetors.Controls.Schedules.Primitives;

	/// <summary>
	/// The base class for the XamSchedules controls.
	/// </summary>
	public abstract partial class ScheduleControlBase : Control, IScheduleControl, ISupportInitialize
	{
		#region ScheduleEditHelper class

		internal partial class ScheduleEditHelper : IPropertyChangeListener, ITypedPropertyChangeListener<object, string>
		{
			#region BeginEdit

			/// <summary>
			/// Starts an in-place edit for the presenter and returns true only when it ends up in
			/// edit mode. An add-new activity must already be in edit, so the data manager checks
			/// and BeginEdit are skipped for it.
			/// </summary>
			private bool BeginEdit( ActivityPresenter presenter, bool isNew )
			{
				CoreUtilities.ValidateNotNull( presenter );

				// Calling again for the presenter already being edited reports its current state
				// instead of starting a second edit.
				if ( presenter == _editPresenter )
					return presenter.IsInEditMode;

				ActivityBase activity = presenter.Activity;
				if ( activity == null )
					return false;

				XamScheduleDataManager dm = _control.DataManagerResolved;
				if ( dm == null )
					return false;

				if ( !isNew )
				{
					// An activity with a pending operation cannot be edited until that operation
					// finishes.
					if ( activity.PendingOperation != null )
						return false;

					if ( activity.IsInEdit )
					{
						// The edit may be hosted by another helper; it is committed there first,
						// and this call gives up if it stays open.
						EndExistingEdit( activity, dm );

						// If couldn't end the existing edit then return
						if ( activity.IsInEdit )
							return false;
					}
				}


				if ( _activity != null )
				{
					// Handle the current edit first.
					if ( !EndEdit( false, false ) )
						return false;

					// if there was an exception somewhere then it may be that _activity
					// is still non-null in which case we don't want to try and start this
					// edit as well
					if ( _activity != null )
						return false;
				}

				if ( !isNew )
				{
					// Validate ActivityOperations.Editing
					if ( !dm.IsActivityOperationAllowedHelper( activity, ActivityOperation.Edit, true ) )
						return false;

					DataErrorInfo error = null;
					bool wasBeginEditSuccessful = dm.BeginEdit( activity, out error );

					// A non-null error counts as a failure even when BeginEdit returned true.
					if ( !wasBeginEditSuccessful || error != null )
					{
						dm.DisplayErrorMessageBox( error, ScheduleUtilities.GetString( "MSG_TITLE_EditActivity" ) );
						return false;
					}

					// The BeginEdit may have started another edit through reentrancy.
					if ( _activity != null )
					{
						// if this edit has attempted to progress then we can't start one again
						if ( activity.IsInEdit )
							dm.CancelEdit( activity, out error );

						return false;
					}
				}

				// For add-new this is the only check that the activity is editable; for existing
				// activities it confirms BeginEdit took effect.
				if ( !activity.IsInEdit )
					return false;

				// Registers this helper as the activity's edit host and listens for IsInEdit so
				// cleanup runs even when the edit is ended elsewhere.
				CacheEditInfo( presenter, activity );

				presenter.IsInEditMode = true;

				// We need to update the selection for the addnew activity since we didn't do it
				// before since we don't want to show the UI for those operations.
				if ( _activity == activity )
					_control.SelectActivity( activity, false );


				return presenter.IsInEditMode;
			}

			#endregion //BeginEdit		
	
			#region BeginTimeSelectionDrag

			/// <summary>
			/// Fails only without a root panel or data manager. A drag that cannot begin is cleared
			/// at once, yet true is still returned.
			/// </summary>
			internal bool BeginTimeSelectionDrag( TimeRangePresenterBase presenter, Point startDragLocation )
			{
				if ( _control._rootPanel == null )
					return false;

				XamScheduleDataManager dm = _control.DataManagerResolved;
				if ( dm == null )
					return false;

				TimeSelectionDragController dc = new TimeSelectionDragController( _control, _control._rootPanel, presenter );

				Debug.Assert( _dragController == null, "Null drag controller" );
				_dragController = dc;

				// Clearing the failed controller lets a later drag start without tripping the
				// assert above.
				if ( !dc.BeginDrag() )
					EndTimeSelectionDrag();

				return true;
			}

			#endregion //BeginTimeSelectionDrag

			#region BeginResize

			/// <summary>
			/// The cancellable ActivityResizing event is raised before any edit, focus or selection
			/// state changes. With calledFromPeerMove the deltas are applied directly instead of
			/// capturing the mouse.
			/// </summary>
			internal bool BeginResize(ActivityBase activity, ActivityResizerBar resizerBar, bool calledFromPeerMove, double deltaX, double deltaY)
			{
				if (this._control._rootPanel == null)
					return false;

				XamScheduleDataManager dm = this._control.DataManagerResolved;

				if (dm == null)
					return false;

				ActivityResizingEventArgs e = new ActivityResizingEventArgs(activity, resizerBar.IsLeading);
				dm.OnActivityResizing(e);

				if (e.Cancel)
					return false;

				// Records whether this helper already hosted the edit; this decides between cancel
				// and commit if mouse capture fails.
				bool wasSelected = activity == _activity;

				if (activity.IsInEdit && !wasSelected)
				{
					EndExistingEdit(activity, dm);

					// If we could not end the existing edit then return
					if (activity.IsInEdit)
						return false;

					// we may have gotten reentrancy when ending the edit above so let's make sure
					// we don't have a new edit host with this activity.
					if (_activity != null)
						return false;
				}

				// Leaves in-place text editing before resizing, flushing pending bound values
				// first.
				this.TransferOutOfInPlaceEdit(activity);

				// Set focus to control
				this._control.Focus();

				// Set active calendar
				if (this._control.ActiveCalendar != activity.OwningCalendar)
				{
					CalendarGroupBase group = ScheduleUtilities.GetCalendarGroupFromElement(resizerBar);

					if (group != null)
						this._control.SelectCalendar(activity.OwningCalendar, true, group);
				}

				// Set the activity as selected
				if (!this._control.SelectedActivities.Contains(activity))
					this._control.SelectActivity(activity, (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);

				// An edit already hosted by this helper is reused as it is.
				if (!activity.IsInEdit)
				{
					// Validate ActivityOperations.Editing
					if (!dm.IsActivityOperationAllowedHelper(activity, ActivityOperation.Edit, true))
						return false;

					DataErrorInfo error = null;
					bool wasBeginEditSuccessful = dm.BeginEdit(activity, out error);

					if (!wasBeginEditSuccessful || error != null)
					{
						dm.DisplayErrorMessageBox(error, ScheduleUtilities.GetString("MSG_TITLE_ResizeActivity"));
						return false;
					}

					if (!activity.IsInEdit)
						return false;

					// Call CacheEditInfo to track the edit host
					this.CacheEditInfo(null, activity);
				}

				ActivityResizeController rc = new ActivityResizeController(this._control, resizerBar, this._control._rootPanel, activity);

				this._dragController = rc;

				if (calledFromPeerMove)
				{
					rc.ProcessMoveFromPeer(resizerBar, deltaX, deltaY);
				}
				else
				{

					// When capture fails, an edit begun by this resize is cancelled, while an edit
					// this helper already hosted is committed.
					if (!rc.BeginMouseCapture(resizerBar))
					{
						EndEdit(!wasSelected, true);
					}
				}

				return true;
			}

			#endregion //BeginResize

			#region CacheEditInfo

			/// <summary>
			/// _editHosts is shared by all helpers (EndExistingEdit reads it statically) and maps
			/// each activity to the helper hosting its edit. The presenter is null for resize
			/// edits.
			/// </summary>
			private void CacheEditInfo( ActivityPresenter presenter, ActivityBase activity )
			{
				if ( _editHosts == null )
					_editHosts = new WeakDictionary<ActivityBase, ScheduleEditHelper>( true, true );

				Debug.Assert( !_editHosts.ContainsKey( activity ) );

				_editHosts[ activity ] = this;
				_editPresenter = presenter;
				_activity = activity;

				ScheduleUtilities.AddListener( activity, this, false );
			}

			#endregion //CacheEditInfo

			#region EndDrag

			/// <summary>
			/// Always returns true. The fields are cleared before the controller ends, so reentrant
			/// calls see no active drag.
			/// </summary>
			internal bool EndDrag( bool cancel )
			{
				ActivityDragController dc = _dragController as ActivityDragController;

				if ( dc == null )
					return true;

				ActivityBase activity = _activity;
				_dragController = null;
				_activity = null;

				if ( activity != null )
				{
					if ( _editHosts != null )
						_editHosts.Remove( activity );

					ScheduleUtilities.RemoveListener( activity, this );
				}

				dc.EndDrag( cancel );

				return true;
			}

			#endregion //EndDrag

			#region EndEdit

			/// <summary>
			/// Returns true when nothing is being edited. The other overloads return false when the
			/// activity is not this helper's edit.
			/// </summary>
			internal bool EndEdit( bool cancel, bool force )
			{
				if ( _activity == null )
					return true;

				return EndEditImpl( _activity, _editPresenter, cancel, force );
			}

			internal bool EndEdit( ActivityBase activity, bool cancel, bool force )
			{
				return EndEditImpl( activity, null, cancel, force );
			}

			internal bool EndEdit( ActivityPresenter presenter, bool cancel, bool force )
			{
				return EndEditImpl( presenter.Activity, presenter, cancel, force );
			}

			private bool EndEditImpl( ActivityBase activity, ActivityPresenter presenter, bool cancel, bool force )
			{
				if ( _activity != activity )
					return false;

				// Callers passing only the activity still get the editing presenter's bindings
				// flushed.
				if ( presenter == null && _editPresenter != null && _editPresenter.Activity == activity )
					presenter = _editPresenter;

				ActivityDragControllerBase activeDragController = _dragController as ActivityDragControllerBase;

				XamScheduleDataManager dm = _control.DataManagerResolved;
				if ( dm == null )
					return false;

				if ( presenter != null && presenter.IsInEditMode )
					presenter.ForceLostFocusBindingUpdates();

				DataErrorInfo error;
				bool success;

				if ( cancel )
				{
					// Read before CancelEdit so it reflects the state before cancelling; a
					// cancelled new activity is also dropped from the selection.
					bool isAddNew = activity.IsAddNew;

					dm.CancelEdit( activity, out error );

					if ( isAddNew )
						_control.SelectedActivities.Remove( activity );

					success = true;
				}
				else
				{
					success = ScheduleUtilities.EndEdit( dm, activity, force, out error );

					if ( activeDragController is ActivityResizeController )
						dm.OnActivityResized( new ActivityResizedEventArgs( activity ) );
				}

				if ( error != null )
				{
					string messageLocId;

					if ( activeDragController is ActivityResizeController )
						messageLocId = "MSG_TITLE_ResizeActivity";
					else if ( activeDragController is ActivityDragController )
						messageLocId = "MSG_TITLE_DragActivity";
					else
						messageLocId = "MSG_TITLE_EditActivity";

					dm.DisplayErrorMessageBox( error, ScheduleUtilities.GetString( messageLocId ) );
				}

				return success;
			}

			#endregion //EndEdit	
	
			#region EndTimeSelectionDrag

			/// <summary>
			/// The field is cleared before EndDrag so reentrant calls do not end the same drag
			/// twice.
			/// </summary>
			internal bool EndTimeSelectionDrag()
			{
				TimeSelectionDragController dc = _dragController as TimeSelectionDragController;

				if ( dc == null )
					return true;

				_dragController = null;

				dc.EndDrag();

				return true;
			}

			#endregion //EndTimeSelectionDrag

			#region EndExistingEdit

			/// <summary>
			/// Commits, without forcing, the edit held by whichever helper hosts this activity.
			/// Callers recheck IsInEdit because the commit can fail.
			/// </summary>
			private static void EndExistingEdit( ActivityBase activity, XamScheduleDataManager dm )
			{
				ScheduleEditHelper helper = null;

				// see if there is an existing pending edit for this activity
				if ( _editHosts != null )
					_editHosts.TryGetValue( activity, out helper );

				if ( helper != null )
				{
					// if so then call EndEdit on that activity
					helper.EndEdit( activity, false, false );
				}
			}

			#endregion //EndExisting

			#region OnActivityEndEdit

			/// <summary>
			/// Tears down this helper once its edit ends, or when an add-new edit moves into a
			/// dialog. State is cleared before any side effects run.
			/// </summary>
			private void OnActivityEndEdit( bool isTransferringEdit = false )
			{
				ActivityBase activity = _activity;
				ActivityPresenter presenter = _editPresenter;
				ActivityDragControllerBase activeDragController = _dragController as ActivityDragControllerBase;

				if ( _editHosts != null )
					_editHosts.Remove( activity );

				// the helper object is now dead so null out the references it holds
				_activity = null;
				_editPresenter = null;
				_dragController = null;

				ScheduleUtilities.RemoveListener( activity, this );

				if ( presenter != null )
				{
					// An empty property name tells bindings that every property may have changed.
					if ( !activity.IsInEdit )
						activity.RaisePropertyChangedEvent( string.Empty );

					presenter.IsInEditMode = false;
				}

				if ( activeDragController != null )
				{
					// ensure the drag controller can no longer transfer the edit to a 
					// new pending edithost when this one ends
					activeDragController.Abort();
					// Runs for any activity drag controller, not only resizes.
					this.OnResizeEnded();
				}

				if ( activity.IsAddNew )
				{
					// Normally the extra activity is rechecked later on the dispatcher. When the
					// edit moves to a dialog, it is removed at once.
					if ( !isTransferringEdit )
					{
						// we need to defer in case the activity is dropped and gets added back in the dialog
						_control.Dispatcher.BeginInvoke( new SendOrPostCallback( OnDelayedEndEditHelper ), activity );
					}
					else
					{
						_control.ExtraActivities.Remove( activity );
					}
				}
			}

			/// <summary>
			/// The activity is re-added only if it is still add-new, still pending, and still
			/// listed in ExtraActivities.
			/// </summary>
			private void OnDelayedEndEditHelper( object param )
			{
				ActivityBase activity = param as ActivityBase;
				if ( activity != null && activity.IsAddNew && activity.PendingOperation != null )
				{
					XamScheduleDataManager dataManager = _control.DataManagerResolved;
					if ( dataManager != null && _control.ExtraActivities.Contains( activity ) )
						dataManager.AddExtraActivity( activity );
				}
			}

		
			#endregion //OnActivityEndEdit

			#region OnDialogDisplaying

			/// <summary>
			/// Acts only on this helper's add-new activity while it is in edit, and only if a
			/// presenter was editing it in place.
			/// </summary>
			internal void OnDialogDisplaying( ActivityBase activity )
			{
				if ( activity != _activity || activity == null )
					return;

				if ( activity.IsAddNew && activity.IsInEdit )
				{
					if ( this.TransferOutOfInPlaceEdit( activity ) )
					{
						// the edit is moving into the dialog so give the control focus
						// and end the in place edit
						_control.Focus();
						this.OnActivityEndEdit( true );
					}
				}
			} 

			#endregion //OnDialogDisplaying

			#region OnKeyDown

			internal void OnKeyDown(KeyEventArgs e)
			{
				if (_activity == null)
					return;

				Key key = PresentationUtilities.GetKey(e);

				switch (key)
				{
					// An active drag is aborted first; only without a drag does Escape cancel the
					// edit, forcibly.
					case Key.Escape:
						{
							if (_dragController != null)
							{
								_dragController.Abort();
							}
							else
							{
								EndEdit(true, true);
							}

							e.Handled = true;

							break;
						}
					case Key.LeftCtrl: case Key.RightCtrl:
						// Ctrl toggles on both key down and key up, so a press and release of Ctrl
						// restores the prior state.
						if (_dragController is ActivityDragController)
						{
							((ActivityDragController)_dragController).OnControlKeyToggled();
							e.Handled = true;
						}
						break;
				}
			}

			#endregion //OnKeyDown

			#region OnKeyUp
			internal void OnKeyUp(KeyEventArgs e)
			{
				if (_activity == null)
					return;

				Key key = PresentationUtilities.GetKey(e);

				switch (key)
				{
					case Key.LeftCtrl: case Key.RightCtrl:
						if (_dragController is ActivityDragController)
						{
							((ActivityDragController)_dragController).OnControlKeyToggled();
							e.Handled = true;
						}
						break;
				}
			}


			#endregion //OnKeyUp

			#region OnResizeEnded

			/// <summary>
			/// Re-measures activity panels that reused their last desired size, so they pick up the
			/// size after the resize.
			/// </summary>
			private void OnResizeEnded()
			{
				foreach ( TimeslotPanelBase panel in _control._timeslotPanels )
				{
					// only the activity panel was/is measured with an infinite constraint to determine
					// its size - the other panels such as the timeslot and gridline panels just return 
					// what was passed
					ScheduleActivityPanel activityPanel = panel as ScheduleActivityPanel;

					if ( null != activityPanel && activityPanel.UsedLastDesiredSize )
						activityPanel.InvalidateMeasure();
				}
			}

			#endregion //OnResizeEnded

			#region TransferOutOfInPlaceEdit

			/// <summary>
			/// Returns true only if a presenter was editing this activity in place. The activity's
			/// data edit remains open.
			/// </summary>
			private bool TransferOutOfInPlaceEdit( ActivityBase activity )
			{
				// if the edit presenter is editing this activity then take it out of edit mode
				if ( _editPresenter != null && _editPresenter.Activity == activity )
				{
					ActivityPresenter presenter = _editPresenter;

					// null out immediately so we don't handle the ActivityPropertyChanged 
					// and potentially accept a prompt to save changes
					_editPresenter = null;
					presenter.ForceLostFocusBindingUpdates();
					presenter.IsInEditMode = false;
					return true;
				}

				return false;
			}

			#endregion //TransferOutOfInPlaceEdit

			#region ITypedPropertyChangeListener<object,string> Members

			void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged( object dataItem, string property, object extraInfo )
			{
				// note this can be called by a resource related property changing before the
				// control receives the CancelEditCommand and handles it
				if ( dataItem == _activity )
				{
					// A null or empty name means all properties may have changed, so IsInEdit is
					// rechecked.
					if ( string.IsNullOrEmpty( property ) || property == "IsInEdit" )
					{
						if ( !_activity.IsInEdit )
							this.OnActivityEndEdit();
					}
				}

			}

			#endregion
		}

		#endregion //ScheduleEditHelper class
	}
}
