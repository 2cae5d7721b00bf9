#pragma warning disable 1591

namespace Synetors.Reports
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Runtime.Serialization;
    using Synetors.Models.Data;
    using Synetors.Models.Data.Serialization;

    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    internal abstract class Series : global::Synetors.Models.Data.DataObject, IDataRegion
    {
        // Fields
        private Color _brush;
        private string _title;
        private string _tooltip;
        private string _dataSourceName;
        private string _noRowsMessage;
        private DataCollection<SortExpression> _sortExpressions;
        private DataCollection<Filter> _filters;
        
        public static readonly Color DefaultBrushColor = new Color("Yellow");
        public static readonly Color DefaultOutlineColor = new Color("Blue");
        public static readonly Color DefaultNegativeColor = new Color("Red");
        public static readonly Measure DefaultThickness = new Measure(1.0, Unit.Points);
        public static readonly DataType DataTypeInstance = new DataType("Synetors.Reports", "Series", DataTypeKind.Object, typeof(Series), typeof(global::Synetors.Models.Data.DataObject), (Type[])null, DataObjectImpl.ThrowCreateInstanceNotSupported, LoadTypeMembers, null);

        public static readonly DataProperty BrushProperty = DataProperty.Create(DataTypeInstance, "Brush", ColorDataType.Instance, DefaultBrushColor, DataPropertyFlags.None);
        public static readonly DataProperty TitleProperty = DataProperty.Create(DataTypeInstance, "Title", typeof(string), string.Empty, DataPropertyFlags.None);
        public static readonly DataProperty TooltipProperty = DataProperty.Create(DataTypeInstance, "Tooltip", typeof(string), string.Empty, DataPropertyFlags.None);
        public static readonly DataProperty DataSourceNameProperty = DataProperty.Create(DataTypeInstance, "DataSourceName", typeof(string), string.Empty, DataPropertyFlags.None);
        public static readonly DataProperty NoRowsMessageProperty = DataProperty.Create(DataTypeInstance, "NoRowsMessage", typeof(string), string.Empty, DataPropertyFlags.None);
        public static readonly DataProperty SortExpressionsProperty = DataProperty.Create(DataTypeInstance, "SortExpressions", typeof(DataCollection<SortExpression>), null, DataPropertyFlags.None);
        public static readonly DataProperty FiltersProperty = DataProperty.Create(DataTypeInstance, "Filters", typeof(DataCollection<Filter>), null, DataPropertyFlags.None);

        // Methods
        public bool InvoiceMode
        {
            get;
            set;
        }

        public ReportItem ReportItem
        {
            get;
            set;
        }

        public override string ToString()
        {
            return this.GetType().Name;
        }

        public Series()
        {
            this.Initialize();
        }

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 7;
            collection.Add(BrushProperty);
            collection.Add(TitleProperty);
            collection.Add(TooltipProperty);
            collection.Add(DataSourceNameProperty);
            collection.Add(NoRowsMessageProperty);
            collection.Add(SortExpressionsProperty);
            collection.Add(FiltersProperty);
        }

        public override DataType GetDataType()
        {
            return DataTypeInstance;
        }

        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteObject(BrushProperty, _brush);
            writer.WriteString(TitleProperty, _title);
            writer.WriteString(TooltipProperty, _tooltip);
            writer.WriteString(DataSourceNameProperty, _dataSourceName);
            writer.WriteString(NoRowsMessageProperty, _noRowsMessage);
            if (_sortExpressions != null)
            {
                writer.WriteDataObject(SortExpressionsProperty, _sortExpressions);
            }
            if (_filters != null)
            {
                writer.WriteDataObject(FiltersProperty, _filters);
            }
            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            switch (prop.Name.Length)
            {
                case 5:
                    if ((object)prop == (object)BrushProperty)
                    {
                        return this.Brush;
                    }
                    if ((object)prop == (object)TitleProperty)
                    {
                        return this.Title;
                    }
                    break;
                case 7:
                    if ((object)prop == (object)TooltipProperty)
                    {
                        return this.Tooltip;
                    }
                    if ((object)prop == (object)FiltersProperty)
                    {
                        return this.Filters;
                    }
                    break;
                case 13:
                    if ((object)prop == (object)NoRowsMessageProperty)
                    {
                        return this.NoRowsMessage;
                    }
                    break;
                case 14:
                    if ((object)prop == (object)DataSourceNameProperty)
                    {
                        return this.DataSourceName;
                    }
                    break;
                case 15:
                    if ((object)prop == (object)SortExpressionsProperty)
                    {
                        return this.SortExpressions;
                    }
                    break;
            }
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 5:
                    if ((object)prop == (object)BrushProperty)
                    {
                        Color color = (Color)value;
                        this.Brush = color;
                        return;
                    }
                    if ((object)prop == (object)TitleProperty)
                    {
                        string text = (string)value;
                        this.Title = text;
                        return;
                    }
                    break;
                case 7:
                    if ((object)prop == (object)TooltipProperty)
                    {
                        string text = (string)value;
                        this.Tooltip = text;
                        return;
                    }
                    if ((object)prop == (object)FiltersProperty)
                    {
                        DataObjectImpl.ThrowCannotSetCollectionProperty("Filters");
                    }
                    break;
                case 13:
                    if ((object)prop == (object)NoRowsMessageProperty)
                    {
                        string text = (string)value;
                        this.NoRowsMessage = text;
                        return;
                    }
                    break;
                case 14:
                    if ((object)prop == (object)DataSourceNameProperty)
                    {
                        string text = (string)value;
                        this.DataSourceName = text;
                        return;
                    }
                    break;
                case 15:
                    if ((object)prop == (object)SortExpressionsProperty)
                    {
                        DataObjectImpl.ThrowCannotSetCollectionProperty("SortExpressions");
                    }
                    break;
            }
            base.SetValue(prop, value);
        }

        private void Initialize()
        {
            this.Brush = DefaultBrushColor;
            this.Title = string.Empty;
            this.Tooltip = string.Empty;
            this.DataSourceName = string.Empty;
            this.NoRowsMessage = string.Empty;
        }

        [ModelPropertyValidator(typeof(ColorValidator))]
        public Color Brush
        {
            get
            {
                return _brush;
            }
            set
            {
                if (_brush != value)
                {
                    DataObjectImpl.SetValue(this, BrushProperty, value, null, ref _brush);
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "Title");
                    DataObjectImpl.SetValue(this, TitleProperty, value, null, ref _title);
                }
            }
        }

        public string Tooltip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                if (_tooltip != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "Tooltip");
                    DataObjectImpl.SetValue(this, TooltipProperty, value, null, ref _tooltip);
                }
            }
        }

        public string DataSourceName
        {
            get
            {
                return _dataSourceName;
            }
            set
            {
                if (_dataSourceName != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "DataSourceName");
                    DataObjectImpl.SetValue(this, DataSourceNameProperty, value, null, ref _dataSourceName);
                }
            }
        }

        public string NoRowsMessage
        {
            get
            {
                return _noRowsMessage;
            }
            set
            {
                if (_noRowsMessage != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "NoRowsMessage");
                    DataObjectImpl.SetValue(this, NoRowsMessageProperty, value, null, ref _noRowsMessage);
                }
            }
        }

        public DataCollection<SortExpression> SortExpressions
        {
            get
            {
                if (_sortExpressions == null)
                {
                    _sortExpressions = new DataCollection<SortExpression>(this, SortExpressionsProperty);
                    DataObjectImpl.NotifyCollectionCreated(this, SortExpressionsProperty, _sortExpressions);
                }

                return _sortExpressions;
            }
        }

        public DataCollection<Filter> Filters
        {
            get
            {
                if (_filters == null)
                {
                    _filters = new DataCollection<Filter>(this, FiltersProperty);
                    DataObjectImpl.NotifyCollectionCreated(this, FiltersProperty, _filters);
                }

                return _filters;
            }
        }
    }
}
