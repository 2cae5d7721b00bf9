using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A table bound to a data source: header, group and detail rows of cells.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Table : Tabular, IDataRegion, IBordered
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Table"
   , DataTypeKind.Regular
   , typeof(Table)
   , typeof(Tabular)
   , null
   , t => new Table()
   , LoadTypeMembers
   , null);
  public Table()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 12;
   collection.Add(BorderThicknessProperty);
   collection.Add(BorderColorProperty);
   collection.Add(GridLinesColorProperty);
   collection.Add(GridLinesThicknessProperty);
   collection.Add(DataSourceNameProperty);
   collection.Add(NoRowsMessageProperty);
   collection.Add(FiltersProperty);
   collection.Add(SortExpressionsProperty);
   collection.Add(EvenRowBackgroundStyleProperty);
   collection.Add(EvenRowForegroundStyleProperty);
   collection.Add(OddRowBackgroundStyleProperty);
   collection.Add(OddRowForegroundStyleProperty);
  }
  public static readonly DataProperty BorderThicknessProperty = DataProperty.Create(DataTypeInstance, "BorderThickness", typeof(Thickness), new Thickness(0d), DataPropertyFlags.None);
  public static readonly DataProperty BorderColorProperty = DataProperty.Create(DataTypeInstance, "BorderColor", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty GridLinesColorProperty = DataProperty.Create(DataTypeInstance, "GridLinesColor", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty GridLinesThicknessProperty = DataProperty.Create(DataTypeInstance, "GridLinesThickness", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public static readonly DataProperty DataSourceNameProperty = DataProperty.Create(DataTypeInstance, "DataSourceName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty NoRowsMessageProperty = DataProperty.Create(DataTypeInstance, "NoRowsMessage", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty FiltersProperty = DataProperty.Create(DataTypeInstance, "Filters", typeof(DataCollection<Filter>), null, DataPropertyFlags.None);
  public static readonly DataProperty SortExpressionsProperty = DataProperty.Create(DataTypeInstance, "SortExpressions", typeof(DataCollection<SortExpression>), null, DataPropertyFlags.None);
  public static readonly DataProperty EvenRowBackgroundStyleProperty = DataProperty.Create(DataTypeInstance, "EvenRowBackgroundStyle", ColorDataType.Instance, new Color("Transparent"), DataPropertyFlags.None);
  public static readonly DataProperty EvenRowForegroundStyleProperty = DataProperty.Create(DataTypeInstance, "EvenRowForegroundStyle", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty OddRowBackgroundStyleProperty = DataProperty.Create(DataTypeInstance, "OddRowBackgroundStyle", ColorDataType.Instance, new Color("Transparent"), DataPropertyFlags.None);
  public static readonly DataProperty OddRowForegroundStyleProperty = DataProperty.Create(DataTypeInstance, "OddRowForegroundStyle", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(BorderThicknessProperty, _borderThickness);
   writer.WriteObject(BorderColorProperty, _borderColor);
   writer.WriteObject(GridLinesColorProperty, _gridLinesColor);
   writer.WriteObject(GridLinesThicknessProperty, _gridLinesThickness);
   writer.WriteString(DataSourceNameProperty, _dataSourceName);
   writer.WriteString(NoRowsMessageProperty, _noRowsMessage);
   if (_filters != null)
   {
    writer.WriteDataObject(FiltersProperty, _filters);
   }
   if (_sortExpressions != null)
   {
    writer.WriteDataObject(SortExpressionsProperty, _sortExpressions);
   }
   writer.WriteObject(EvenRowBackgroundStyleProperty, _evenRowBackgroundStyle);
   writer.WriteObject(EvenRowForegroundStyleProperty, _evenRowForegroundStyle);
   writer.WriteObject(OddRowBackgroundStyleProperty, _oddRowBackgroundStyle);
   writer.WriteObject(OddRowForegroundStyleProperty, _oddRowForegroundStyle);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) return Filters;
    break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) return BorderColor;
    break;
   case 13:
    if (ReferenceEquals(prop, NoRowsMessageProperty)) return NoRowsMessage;
    break;
   case 14:
    if (ReferenceEquals(prop, GridLinesColorProperty)) return GridLinesColor;
    if (ReferenceEquals(prop, DataSourceNameProperty)) return DataSourceName;
    break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) return BorderThickness;
    if (ReferenceEquals(prop, SortExpressionsProperty)) return SortExpressions;
    break;
   case 18:
    if (ReferenceEquals(prop, GridLinesThicknessProperty)) return GridLinesThickness;
    break;
   case 21:
    if (ReferenceEquals(prop, OddRowBackgroundStyleProperty)) return OddRowBackgroundStyle;
    if (ReferenceEquals(prop, OddRowForegroundStyleProperty)) return OddRowForegroundStyle;
    break;
   case 22:
    if (ReferenceEquals(prop, EvenRowBackgroundStyleProperty)) return EvenRowBackgroundStyle;
    if (ReferenceEquals(prop, EvenRowForegroundStyleProperty)) return EvenRowForegroundStyle;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Filters");
    break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) { BorderColor = ((Color)value); return; }
    break;
   case 13:
    if (ReferenceEquals(prop, NoRowsMessageProperty)) { NoRowsMessage = ((string)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, GridLinesColorProperty)) { GridLinesColor = ((Color)value); return; }
    if (ReferenceEquals(prop, DataSourceNameProperty)) { DataSourceName = ((string)value); return; }
    break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) { BorderThickness = ((Thickness)value); return; }
    if (ReferenceEquals(prop, SortExpressionsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("SortExpressions");
    break;
   case 18:
    if (ReferenceEquals(prop, GridLinesThicknessProperty)) { GridLinesThickness = ((Measure)value); return; }
    break;
   case 21:
    if (ReferenceEquals(prop, OddRowBackgroundStyleProperty)) { OddRowBackgroundStyle = ((Color)value); return; }
    if (ReferenceEquals(prop, OddRowForegroundStyleProperty)) { OddRowForegroundStyle = ((Color)value); return; }
    break;
   case 22:
    if (ReferenceEquals(prop, EvenRowBackgroundStyleProperty)) { EvenRowBackgroundStyle = ((Color)value); return; }
    if (ReferenceEquals(prop, EvenRowForegroundStyleProperty)) { EvenRowForegroundStyle = ((Color)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public Thickness BorderThickness
  {
   get { return _borderThickness; }
   set
   {
    if (!Equals(_borderThickness, value))
    {
     DataObjectImpl.SetValue(this, BorderThicknessProperty, value, null, ref _borderThickness);
    }
   }
  }

  public Color BorderColor
  {
   get { return _borderColor; }
   set
   {
    if (!Equals(_borderColor, value))
    {
     DataObjectImpl.SetValue(this, BorderColorProperty, value, null, ref _borderColor);
    }
   }
  }

  public Color GridLinesColor
  {
   get { return _gridLinesColor; }
   set
   {
    if (!Equals(_gridLinesColor, value))
    {
     DataObjectImpl.SetValue(this, GridLinesColorProperty, value, null, ref _gridLinesColor);
    }
   }
  }

  public Measure GridLinesThickness
  {
   get { return _gridLinesThickness; }
   set
   {
    if (_gridLinesThickness != value)
    {
     DataObjectImpl.SetValue(this, GridLinesThicknessProperty, value, null, ref _gridLinesThickness);
    }
   }
  }

  public string DataSourceName
  {
   get { return _dataSourceName; }
   set
   {
    if (_dataSourceName != value)
    {
     DataObjectImpl.SetValue(this, DataSourceNameProperty, value, null, ref _dataSourceName);
    }
   }
  }

  public string NoRowsMessage
  {
   get { return _noRowsMessage; }
   set
   {
    if (_noRowsMessage != value)
    {
     DataObjectImpl.SetValue(this, NoRowsMessageProperty, value, null, ref _noRowsMessage);
    }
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

  public Color EvenRowBackgroundStyle
  {
   get { return _evenRowBackgroundStyle; }
   set
   {
    if (!Equals(_evenRowBackgroundStyle, value))
    {
     DataObjectImpl.SetValue(this, EvenRowBackgroundStyleProperty, value, null, ref _evenRowBackgroundStyle);
    }
   }
  }

  public Color EvenRowForegroundStyle
  {
   get { return _evenRowForegroundStyle; }
   set
   {
    if (!Equals(_evenRowForegroundStyle, value))
    {
     DataObjectImpl.SetValue(this, EvenRowForegroundStyleProperty, value, null, ref _evenRowForegroundStyle);
    }
   }
  }

  public Color OddRowBackgroundStyle
  {
   get { return _oddRowBackgroundStyle; }
   set
   {
    if (!Equals(_oddRowBackgroundStyle, value))
    {
     DataObjectImpl.SetValue(this, OddRowBackgroundStyleProperty, value, null, ref _oddRowBackgroundStyle);
    }
   }
  }

  public Color OddRowForegroundStyle
  {
   get { return _oddRowForegroundStyle; }
   set
   {
    if (!Equals(_oddRowForegroundStyle, value))
    {
     DataObjectImpl.SetValue(this, OddRowForegroundStyleProperty, value, null, ref _oddRowForegroundStyle);
    }
   }
  }

  private Thickness _borderThickness = new Thickness(0d);
  private Color _borderColor = new Color("Black");
  private Color _gridLinesColor = new Color("Black");
  private Measure _gridLinesThickness;
  private string _dataSourceName = string.Empty;
  private string _noRowsMessage = string.Empty;
  private DataCollection<Filter> _filters;
  private DataCollection<SortExpression> _sortExpressions;
  private Color _evenRowBackgroundStyle = new Color("Transparent");
  private Color _evenRowForegroundStyle = new Color("Black");
  private Color _oddRowBackgroundStyle = new Color("Transparent");
  private Color _oddRowForegroundStyle = new Color("Black");

  /// <summary>
  /// Set while the report runs; not saved with the definition.
  /// </summary>
  public bool InvoiceMode { get; set; }
  /// <summary>
  /// The data region is the item itself.
  /// </summary>
  public ReportItem ReportItem { get { return this; } set { } }
 } // class Table

} // namespace Synetors.Reports
