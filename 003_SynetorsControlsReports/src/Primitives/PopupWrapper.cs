/*
 * Wraps a Popup and exposes show, close, focus and sizing through one object. Content passed to
 * SetContent is placed in a new ContentControl that becomes the popup's child. The child's
 * LostFocus, MouseLeftButtonDown and KeyDown events, and the popup's SizeChanged, are re-raised
 * with the wrapper as sender. Width and Height read and write the Popup itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Synetors.Controls.Reports.Primitives
{
	internal class PopupWrapper
	{
		private readonly Popup _popup;
		/// <summary>
		/// Records only what Show and Close did, and is updated even when there is no popup, so
		/// repeated calls to either are no-ops.
		/// </summary>
		private bool _isOpen;

		public PopupWrapper(Popup popup)
		{
			_popup = popup;
		}

		public void Close()
		{
			if (!_isOpen)
			{
				return;
			}
			_isOpen = false;
			if (_popup != null)
			{
				_popup.IsOpen = false;
			}
		}

		public void Show()
		{
			if (_isOpen)
			{
				return;
			}
			_isOpen = true;
			if (_popup != null)
			{
				_popup.IsOpen = true;
			}
		}

		/// <summary>
		/// After SetContent the child is the ContentControl container, so focus goes to that
		/// container.
		/// </summary>
		public void Focus()
		{
			if (_popup != null && _popup.Child != null)
			{
				((Control)_popup.Child).Focus();
			}
		}

		public void SetContent(UIElement element)
		{
			if (_popup != null)
			{
				// Detaching must happen before Child is replaced, since Unsubscribe works on the
				// current child; otherwise the old child would keep forwarding events.
				Unsubscribe();
				var container = new ContentControl { Content = element };
				_popup.Child = container;
				Subscribe();
			}
		}

		public double Width
		{
			get
			{
				return InnerElement.Width;
			}
			set
			{
				InnerElement.Width = value;
			}
		}

		public double Height
		{
			get
			{
				return InnerElement.Height;
			}
			set
			{
				InnerElement.Height = value;
			}
		}

		public FrameworkElement InnerElement
		{
			get
			{
				return _popup;
			}
		}

		public event SizeChangedEventHandler SizeChanged;
		public event KeyEventHandler KeyDown;
		public event MouseButtonEventHandler MouseLeftButtonDown;
		public event RoutedEventHandler LostFocus;

		private void Subscribe()
		{
			if (_popup.Child != null)
			{
				_popup.Child.LostFocus += Child_LostFocus;
				_popup.Child.MouseLeftButtonDown += Child_MouseLeftButtonDown;
				_popup.Child.KeyDown += Child_KeyDown;
				// SizeChanged belongs to the popup but sits inside the child check, so it is
				// attached only once a child exists and is re-added on every SetContent.
				_popup.SizeChanged += InnerElement_SizeChanged;
			}
		}

		private void Unsubscribe()
		{
			if (_popup.Child != null)
			{
				_popup.Child.LostFocus -= Child_LostFocus;
				_popup.Child.MouseLeftButtonDown -= Child_MouseLeftButtonDown;
				_popup.Child.KeyDown -= Child_KeyDown;
				_popup.SizeChanged -= InnerElement_SizeChanged;
			}
		}

		private void InnerElement_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (SizeChanged != null)
			{
				SizeChanged(this, e);
			}
		}

		private void Child_KeyDown(object sender, KeyEventArgs e)
		{
			if (KeyDown != null)
			{
				KeyDown(this, e);
			}
		}

		private void Child_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (MouseLeftButtonDown != null)
			{
				MouseLeftButtonDown(this, e);
			}
		}

		private void Child_LostFocus(object sender, RoutedEventArgs e)
		{
			if (LostFocus != null)
			{
				LostFocus(this, e);
			}
		}
	}
}
