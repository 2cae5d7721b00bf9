using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>
	/// Control for displaying page settings dialog.
	/// </summary>
	public sealed class PageSettingsDialog : Control
	{
		#region Fields

		/// <summary>
		/// ViewModel dependency property.
		/// </summary>
		public static readonly DependencyProperty ViewModelProperty =
			DependencyProperty.Register("ViewModel",
				typeof(PageSettingsViewModel),
				typeof(PageSettingsDialog),
				null);

		private const string DocumentPlaceHolder = "MainPanel";

		private Panel _mainPanel;
		#endregion //Fields

		/// <summary>
		/// Initializes an instance of the PageSettingsDialog class
		/// </summary>
		public PageSettingsDialog()
		{
			DefaultStyleKey = typeof(PageSettingsDialog);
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
			// Hooked on every template application, so a reapplied template makes each key press
			// run the commands more than once.
			KeyDown += PageSettingsKeyDown;
		}


		/// <summary>
		/// Gets/sets the page settings dialog view model.
		/// </summary>
		public PageSettingsViewModel ViewModel
		{
			get { return (PageSettingsViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}

		#region Private Functions
		private void PageSettingsKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// Assumes ViewModel is set; a key press with no view model throws
				// NullReferenceException.
				if (ViewModel.CancelCommand.CanExecute(null))
				{
					ViewModel.CancelCommand.Execute(null);
				}
				return;
			}
			if (e.Key != Key.Enter)
			{
				return;
			}
			
			//force textbox to update source before executing command
			var txt = FocusManager.GetFocusedElement() as TextBox;
			if (txt != null)
			{
				var expression = txt.GetBindingExpression(TextBox.TextProperty);
				if (expression != null)
				{
					expression.UpdateSource();
				}
			}

			if (ViewModel.OkCommand.CanExecute(null))
			{
				ViewModel.OkCommand.Execute(null);
			}
		}
		#endregion //Private Functions
	}
}
