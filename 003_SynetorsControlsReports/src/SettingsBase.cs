namespace Synetors.Controls.Reports
{
    /// <summary>
    /// An class representing the base for all setting classes for the ReportViewer control which need data binding functionality.
    /// </summary>
    public abstract class SettingsBase : BindingContextPropagator
    {
    }
}
