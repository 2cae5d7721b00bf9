using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>
	/// Displays the collapsible pane with report parameters.
	/// </summary>
	[TemplatePart(Name = ParametersToggle, Type = typeof(ToggleButton))]
	[TemplateVisualState(Name = VisualCollapsedState, GroupName = VisualNormalStatesGroup)]
	[TemplateVisualState(Name = VisualExpandedState, GroupName = VisualNormalStatesGroup)]
	public class ReportParametersPaneControl : Control
	{
		#region Fields
		/// <summary>
		/// PanelVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty PanelVisibilityProperty =
			DependencyProperty.Register("PanelVisibility",
				typeof(Visibility),
				typeof(ReportParametersPaneControl),
				new PropertyMetadata(Visibility.Collapsed, OnPanelVisibilityChanged));

		private const string VisualCollapsedState = "Collapsed";
		private const string VisualExpandedState = "Expanded";
		private const string VisualNormalStatesGroup = "NormalStates";
		private const string ParametersToggle = "ParametersToggle";
		private const string BtnSubmit = "BtnSubmit";

		private ToggleButton _parametersToggle;
		private Button _btnSubmit;
		#endregion //Fields

		/// <summary>
		/// Gets/sets the pane with the parameters visibility.
		/// </summary>
		public Visibility PanelVisibility
		{
			get
			{
				return (Visibility)GetValue(PanelVisibilityProperty);
			}
			set
			{
				SetValue(PanelVisibilityProperty, value);
			}
		}


		/// <summary>
		/// Initializes an instance of the ReportParameterPaneControl class.
		/// </summary>
		public ReportParametersPaneControl()
		{
			DefaultStyleKey = typeof(ReportParametersPaneControl);
			Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
		}


		/// <summary>
		/// Called when the template is applied
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_parametersToggle = GetTemplateChild(ParametersToggle) as ToggleButton;
			if (_parametersToggle != null)
			{
				_parametersToggle.Click += ParametersToggleClick;
			}

			// The submit button is optional; without it, EnableSubmitButton and
			// DisableSubmitButton do nothing.
			_btnSubmit = GetTemplateChild(BtnSubmit) as Button;
		}


		/// <summary>
		/// Enables the submit button.
		/// </summary>
		internal void EnableSubmitButton()
		{
			if (_btnSubmit == null)
			{
				return;
			}
			_btnSubmit.IsEnabled = true;
		}

		/// <summary>
		/// Disables the submit button.
		/// </summary>
		internal void DisableSubmitButton()
		{
			if (_btnSubmit == null)
			{
				return;
			}
			_btnSubmit.IsEnabled = false;
		}


		private static void OnPanelVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var panelWindow = (ReportParametersPaneControl)d;
			if (panelWindow._parametersToggle != null)
			{
				// The toggle is checked when the pane is visible.
				panelWindow._parametersToggle.IsChecked = panelWindow.PanelVisibility == Visibility.Visible;
			}
			// Runs even before the template is applied, so the visual state follows the property
			// whenever it is set in code.
			panelWindow.SetVisualState(panelWindow.PanelVisibility == Visibility.Collapsed ? VisualCollapsedState : VisualExpandedState);
		}

		private void ParametersToggleClick(object sender, RoutedEventArgs e)
		{
			if (_parametersToggle != null)
			{
				// A null (indeterminate) toggle state is treated as a request to show the pane.
				bool show = _parametersToggle.IsChecked ?? true;
				PanelVisibility = show ? Visibility.Visible : Visibility.Collapsed;
				// The expanded state is chosen when showing, matching
				// OnPanelVisibilityChanged.
				SetVisualState(show ? VisualExpandedState : VisualCollapsedState);
			}
		}

		private void SetVisualState(string state)
		{
			VisualStateManager.GoToState(this, state, false);
		}
	}
}
