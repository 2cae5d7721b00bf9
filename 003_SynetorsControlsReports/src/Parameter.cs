using System;
using System.Windows;

namespace Synetors.Controls.Reports
{
	/// <summary>
	/// Represents a container for a ReportParameters property in the ReportSource class.
	/// </summary>
	public sealed class Parameter : BindingContextPropagator
	{
		/// <summary>
		/// Name of the ParameterName property.
		/// </summary>
		internal const string ParameterNamePropertyName = "ParameterName";

		/// <summary>
		/// Name of the ParameterValue property.
		/// </summary>
		internal const string ParameterValuePropertyName = "ParameterValue";


		/// <summary>
		/// Gets/sets the name.
		/// </summary>
		public string ParameterName
		{
			get { return (string)GetValue(ParameterNameProperty); }
			set { SetValue(ParameterNameProperty, value); }
		}

		/// <summary>
		/// Identifies the ParameterName dependency property.
		/// </summary>
		public static readonly DependencyProperty ParameterNameProperty =
			DependencyProperty.Register("ParameterName", typeof(string), typeof(Parameter), null);

		/// <summary>
		/// Gets/sets the value.
		/// </summary>
		public object ParameterValue
		{
			get { return GetValue(ParameterValueProperty); }
			set
			{
				SetValue(ParameterValueProperty, value);
				// ParameterReady fires only on the first assignment; later values update the
				// property but raise nothing more.
				if (ParameterValueSet)
				{
					return;
				}
				ParameterValueSet = true;
				RaiseParameterReady();
			}
		}

		/// <summary>
		/// Identifies the ParameterValue dependency property.
		/// </summary>
		public static readonly DependencyProperty ParameterValueProperty =
			DependencyProperty.Register("ParameterValue", typeof(object), typeof(Parameter), new PropertyMetadata(OnParameterValuePropertyChanged));

		private static void OnParameterValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Binding updates bypass the CLR setter, so the same first-set check is repeated here;
			// the flag keeps the event from firing twice when the setter and this callback both
			// run.
			var parameter = (Parameter)d;
			parameter.RaisePropertyChangedEvent(ParameterValuePropertyName);
			if (parameter.ParameterValueSet)
			{
				return;
			}
			parameter.ParameterValueSet = true;
			parameter.RaiseParameterReady();
		}


		internal bool ParameterNameSet
		{
			get
			{
				// An empty name counts as unset, the same as null.
				return !string.IsNullOrEmpty(ParameterName);
			}
		}

		internal bool ParameterValueSet
		{
			get; private set;
		}


		internal event EventHandler ParameterReady;

		private void RaiseParameterReady()
		{
			if (ParameterReady != null)
			{
				ParameterReady(this, new EventArgs());
			}
		}
	}
}
