namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using Synetors.Reports;
    using Synetors.Reports.Client;

    /// <summary>
    /// The page settings dialog's model: the page settings being edited, OK (repaginate the report
    /// with them and close) and Cancel (close).
    /// </summary>
    public sealed class PageSettingsViewModel
    {
        private readonly Action<PageSettingsData> _repaginate;
        private readonly Action _close;

        internal PageSettingsViewModel(PageSettingsData pageSettings, Action<PageSettingsData> repaginate, Action close, IRegionInfo regionInfo)
        {
            PageSettings = pageSettings;
            RegionInfo = regionInfo;
            _repaginate = repaginate;
            _close = close;
            OkCommand = new DelegateCommand(o =>
            {
                _repaginate(PageSettings);
                _close();
            });
            CancelCommand = new DelegateCommand(o => _close());
        }

        public PageSettingsData PageSettings { get; private set; }

        internal IRegionInfo RegionInfo { get; private set; }

        public DelegateCommand OkCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }
    }
}
