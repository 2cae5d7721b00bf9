using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A chart: axes and series over a data source.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Chart : ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Chart"
   , DataTypeKind.Regular
   , typeof(Chart)
   , typeof(ReportItem)
   , null
   , t => new Chart()
   , LoadTypeMembers
   , null);
  public Chart()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 6;
   collection.Add(AxesProperty);
   collection.Add(ChartSeriesProperty);
   collection.Add(LegendProperty);
   collection.Add(DataSourceNameProperty);
   collection.Add(BackgroundProperty);
   collection.Add(KeepTogetherProperty);
  }
  public static readonly DataProperty AxesProperty = DataProperty.Create(DataTypeInstance, "Axes", typeof(DataCollection<Axis>), null, DataPropertyFlags.None);
  public static readonly DataProperty ChartSeriesProperty = DataProperty.Create(DataTypeInstance, "ChartSeries", typeof(DataCollection<Series>), null, DataPropertyFlags.None);
  public static readonly DataProperty LegendProperty = DataProperty.Create(DataTypeInstance, "Legend", typeof(Legend), null, DataPropertyFlags.None);
  public static readonly DataProperty DataSourceNameProperty = DataProperty.Create(DataTypeInstance, "DataSourceName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color("Transparent"), DataPropertyFlags.None);
  public static readonly DataProperty KeepTogetherProperty = DataProperty.Create(DataTypeInstance, "KeepTogether", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   if (_axes != null)
   {
    writer.WriteDataObject(AxesProperty, _axes);
   }
   if (_chartSeries != null)
   {
    writer.WriteDataObject(ChartSeriesProperty, _chartSeries);
   }
   if (_legend != null)
   {
    writer.WriteDataObject(LegendProperty, _legend);
   }
   writer.WriteString(DataSourceNameProperty, _dataSourceName);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteBool(KeepTogetherProperty, _keepTogether);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, AxesProperty)) return Axes;
    break;
   case 6:
    if (ReferenceEquals(prop, LegendProperty)) return Legend;
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;
    break;
   case 11:
    if (ReferenceEquals(prop, ChartSeriesProperty)) return ChartSeries;
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) return KeepTogether;
    break;
   case 14:
    if (ReferenceEquals(prop, DataSourceNameProperty)) return DataSourceName;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, AxesProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Axes");
    break;
   case 6:
    if (ReferenceEquals(prop, LegendProperty)) { Legend = ((Legend)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }
    break;
   case 11:
    if (ReferenceEquals(prop, ChartSeriesProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("ChartSeries");
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) { KeepTogether = ((bool)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, DataSourceNameProperty)) { DataSourceName = ((string)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public DataCollection<Axis> Axes
  {
   get
   {
    if (_axes == null)
    {
     _axes = new DataCollection<Axis>(this, AxesProperty);
     DataObjectImpl.NotifyCollectionCreated(this, AxesProperty, _axes);
    }
    return _axes;
   }
  }

  public DataCollection<Series> ChartSeries
  {
   get
   {
    if (_chartSeries == null)
    {
     _chartSeries = new DataCollection<Series>(this, ChartSeriesProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ChartSeriesProperty, _chartSeries);
    }
    return _chartSeries;
   }
  }

  public Legend Legend
  {
   get { return _legend; }
   set
   {
    if (_legend != value)
    {
     DataObjectImpl.SetValue(this, LegendProperty, value, null, ref _legend);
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

  public Color Background
  {
   get { return _background; }
   set
   {
    if (!Equals(_background, value))
    {
     DataObjectImpl.SetValue(this, BackgroundProperty, value, null, ref _background);
    }
   }
  }

  public bool KeepTogether
  {
   get { return _keepTogether; }
   set
   {
    if (_keepTogether != value)
    {
     DataObjectImpl.SetValue(this, KeepTogetherProperty, value, null, ref _keepTogether);
    }
   }
  }

  private DataCollection<Axis> _axes;
  private DataCollection<Series> _chartSeries;
  private Legend _legend;
  private string _dataSourceName = string.Empty;
  private Color _background = new Color("Transparent");
  private bool _keepTogether;
 } // class Chart

} // namespace Synetors.Reports
