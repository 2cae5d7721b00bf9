namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Synetors.Reports;
    using Synetors.Reports.Client;

    /// <summary>
    /// The page settings dialog's model: the paper (a named size or a custom one), its orientation
    /// and the margins, shown in the region's units (millimeters where the region is metric, else
    /// inches) and rounded to two decimals, as GetCurrentPageSettings gives them. OK repaginates
    /// the report with the settings in pixels and closes the dialog; Cancel closes it.
    /// </summary>
    public sealed class PageSettingsViewModel : INotifyPropertyChanged
    {
        private readonly PageSettingsData _pageSettings;
        private readonly Action<PageSettingsData> _repaginate;
        private readonly Action _close;
        private readonly Unit _unit;
        private double _paperWidth;
        private double _paperHeight;
        private string _paperName;
        private bool _isLandscape;

        internal PageSettingsViewModel(PageSettingsData pageSettings, Action<PageSettingsData> repaginate, Action close, IRegionInfo regionInfo)
        {
            _pageSettings = pageSettings;
            _repaginate = repaginate;
            _close = close;
            _unit = regionInfo.IsMetric ? Unit.Millimeters : Unit.Inches;

            // The data holds the paper as the engine gets it: unrotated, in pixels.
            var paperSize = Synetors.Controls.Reports.PaperSize.GetPaperSizeByDimensions(pageSettings.Width, pageSettings.Height);
            _paperName = paperSize.Name;
            _paperWidth = ToUnit(pageSettings.Width);
            _paperHeight = ToUnit(pageSettings.Height);
            _isLandscape = pageSettings.IsLandscape;
            LeftMargin = ToUnit(pageSettings.LeftMargin);
            TopMargin = ToUnit(pageSettings.TopMargin);
            RightMargin = ToUnit(pageSettings.RightMargin);
            BottomMargin = ToUnit(pageSettings.BottomMargin);

            OkCommand = new DelegateCommand(o =>
            {
                _repaginate(ToPageSettingsData());
                _close();
            });
            CancelCommand = new DelegateCommand(o => _close());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The unit the sizes are shown in ("mm" or "in").
        /// </summary>
        public string UnitName
        {
            get { return _unit.GetStringValue(); }
        }

        /// <summary>
        /// The names of the known paper sizes, and the custom one.
        /// </summary>
        public IEnumerable<string> PaperNames
        {
            get { return PaperSizesHelper.PaperSizes.Select(p => p.Name).Concat(new[] { SR.CustomPaperSize }); }
        }

        /// <summary>
        /// The paper's name: choosing a known size sets the width and height; the custom name
        /// leaves them as they are.
        /// </summary>
        public string PaperName
        {
            get { return _paperName; }
            set
            {
                _paperName = value;
                var known = PaperSizesHelper.PaperSizes.FirstOrDefault(p => p.Name == value);
                if (known != null)
                {
                    _paperWidth = ToUnit(known.Width.InPixels);
                    _paperHeight = ToUnit(known.Height.InPixels);
                    OnPropertyChanged("PaperWidth");
                    OnPropertyChanged("PaperHeight");
                }
                OnPropertyChanged("PaperName");
            }
        }

        public double PaperWidth
        {
            get { return _paperWidth; }
            set
            {
                _paperWidth = value;
                PaperSizeChanged();
            }
        }

        public double PaperHeight
        {
            get { return _paperHeight; }
            set
            {
                _paperHeight = value;
                PaperSizeChanged();
            }
        }

        public bool IsLandscape
        {
            get { return _isLandscape; }
            set
            {
                _isLandscape = value;
                OnPropertyChanged("IsLandscape");
                OnPropertyChanged("IsPortrait");
            }
        }

        public bool IsPortrait
        {
            get { return !_isLandscape; }
            set { IsLandscape = !value; }
        }

        public double LeftMargin { get; set; }

        public double TopMargin { get; set; }

        public double RightMargin { get; set; }

        public double BottomMargin { get; set; }

        public DelegateCommand OkCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// The settings as the engine takes them: in pixels, the margins with the region's unit.
        /// </summary>
        internal PageSettingsData ToPageSettingsData()
        {
            return new PageSettingsData
            {
                PaperName = _paperName,
                Width = ToPixels(_paperWidth),
                Height = ToPixels(_paperHeight),
                IsLandscape = _isLandscape,
                IsMirrored = _pageSettings.IsMirrored,
                LeftMargin = ToPixels(LeftMargin),
                LeftMarginUnit = _unit,
                TopMargin = ToPixels(TopMargin),
                TopMarginUnit = _unit,
                RightMargin = ToPixels(RightMargin),
                RightMarginUnit = _unit,
                BottomMargin = ToPixels(BottomMargin),
                BottomMarginUnit = _unit
            };
        }

        /// <summary>
        /// A width or height typed in names the known size it matches, else the custom one.
        /// </summary>
        private void PaperSizeChanged()
        {
            _paperName = Synetors.Controls.Reports.PaperSize.GetPaperSizeByDimensions(ToPixels(_paperWidth), ToPixels(_paperHeight)).Name;
            OnPropertyChanged("PaperWidth");
            OnPropertyChanged("PaperHeight");
            OnPropertyChanged("PaperName");
        }

        private double ToUnit(double pixels)
        {
            return new Measure(pixels, Unit.Pixels).ConvertTo(_unit).RoundTo(2).Value;
        }

        private double ToPixels(double value)
        {
            return new Measure(value, _unit).InPixels;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
