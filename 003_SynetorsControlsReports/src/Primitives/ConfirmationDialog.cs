/*
 * A templated dialog that shows a message with OK and Cancel buttons and turns their clicks into
 * its own OkClicked and CancelClicked events. The constructor sets the default style key and
 * applies the default template. OnApplyTemplate then resolves the template parts and throws
 * ReportViewerException if any is absent. Message is held in a dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>
	/// Control for displaying the confirmation dialog.
	/// </summary>
	public class ConfirmationDialog : Control
	{
		#region Fields
		/// <summary>
		/// Message dependency property.
		/// </summary>
		public static readonly DependencyProperty MessageProperty =
			DependencyProperty.Register("Message",
				typeof(string),
				typeof(ConfirmationDialog),
				null);


		/// <summary>
		/// MainPanel is fetched with GetTemplateChild, but the other three names are looked up with
		/// FindName on that panel, so they must resolve from the panel's namescope.
		/// </summary>
		private const string DocumentPlaceHolder = "MainPanel";
		private const string BtnOk = "BtnOk";
		private const string BtnCancel = "BtnCancel";
		private const string TbkMessage = "TbkMessage";

		private Panel _mainPanel;
		private Button _btnOk;
		private Button _btnCancel;
		private TextBlock _tbkMessage;
		#endregion //Fields

		#region Events
		/// <summary>
		/// Fired when Ok button is clicked
		/// </summary>
		public event EventHandler OkClicked;

		/// <summary>
		/// Fired when Cancel button is clicked
		/// </summary>
		public event EventHandler CancelClicked;

		#endregion //Events

		#region public functions

		/// <summary>
		/// Initializes an instance of the Confirmation Dialog.
		/// </summary>
		public ConfirmationDialog()
		{
			DefaultStyleKey = typeof(ConfirmationDialog);
			Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
		}

		/// <summary>
		/// Called when the template is applied
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_mainPanel = GetTemplateChild(DocumentPlaceHolder) as Panel;
			if (_mainPanel == null)
			{
				throw new ReportViewerException(SR.MissingMainPanelErrorMsg);
			}

			// The panel must be found first, because every remaining part is searched for through
			// it.
			_btnOk = _mainPanel.FindName(BtnOk) as Button;
			if (_btnOk == null)
			{
				throw new ReportViewerException(SR.MissingConfirmationOkButton);
			}

			_btnCancel = _mainPanel.FindName(BtnCancel) as Button;
			if (_btnCancel == null)
			{
				throw new ReportViewerException(SR.MissingConfirmationCancelButton);
			}

			_tbkMessage = _mainPanel.FindName(TbkMessage) as TextBlock;
			if (_tbkMessage == null)
			{
				throw new ReportViewerException(SR.MissingConfirmationMessageTextBlock);
			}

			// Click handlers are attached only after all four parts are found, so a template
			// missing any part throws before anything is subscribed.
			_btnOk.Click += BtnOkClick;
			_btnCancel.Click += BtnCancelClick;
		}

		/// <summary>
		/// Gets/sets the message.
		/// </summary>
		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}


		#endregion //public functions

		#region private functions

		/// <summary>
		/// Re-raises the click with the dialog as sender and the original RoutedEventArgs; with no
		/// subscriber the click is ignored.
		/// </summary>
		private void BtnOkClick(object sender, RoutedEventArgs e)
		{
			if (OkClicked != null)
			{
				OkClicked(this, e);
			}
		}

		private void BtnCancelClick(object sender, RoutedEventArgs e)
		{
			if (CancelClicked != null)
			{
				CancelClicked(this, e);
			}
		}
		#endregion //private functions
	}
}
