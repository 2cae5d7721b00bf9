using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>
	/// Displays available parameters and lets the user to select which one he wants.
	/// </summary>
	[TemplatePart(Name = ComboBoxValuesPlaceHolder, Type = typeof(ComboBox))]
	public sealed class ReportParameterComboBoxControl : Control
	{
		/// <summary>
		/// Declared for the template contract only; this class never looks the part up, so the
		/// template alone uses it.
		/// </summary>
		private const string ComboBoxValuesPlaceHolder = "ComboBoxAvailableValues";


		/// <summary>
		/// Initializes an instance of the ReportParameterComboBoxControl class.
		/// </summary>
		public ReportParameterComboBoxControl()
		{
			DefaultStyleKey = typeof(ReportParameterComboBoxControl);
			Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
		}
	}
}
