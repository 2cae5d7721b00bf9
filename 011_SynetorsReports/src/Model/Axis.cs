using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of the chart axes. An empty colour leaves the chart's own colour in place.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class Axis : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Axis"
   , DataTypeKind.Regular
   , typeof(Axis)
   , typeof(DataObject)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected Axis()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 10;
   collection.Add(LabelProperty);
   collection.Add(IntervalProperty);
   collection.Add(CrossingValueProperty);
   collection.Add(IsInvertedProperty);
   collection.Add(LabelSettingsProperty);
   collection.Add(MajorStrokeProperty);
   collection.Add(MajorStrokeThicknessProperty);
   collection.Add(MinorStrokeProperty);
   collection.Add(MinorStrokeThicknessProperty);
   collection.Add(StripProperty);
  }
  public static readonly DataProperty LabelProperty = DataProperty.Create(DataTypeInstance, "Label", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty IntervalProperty = DataProperty.Create(DataTypeInstance, "Interval", typeof(double), 0d, DataPropertyFlags.None);
  public static readonly DataProperty CrossingValueProperty = DataProperty.Create(DataTypeInstance, "CrossingValue", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty IsInvertedProperty = DataProperty.Create(DataTypeInstance, "IsInverted", typeof(bool), false, DataPropertyFlags.None);
  public static readonly DataProperty LabelSettingsProperty = DataProperty.Create(DataTypeInstance, "LabelSettings", typeof(AxisLabelSettings), null, DataPropertyFlags.None);
  public static readonly DataProperty MajorStrokeProperty = DataProperty.Create(DataTypeInstance, "MajorStroke", ColorDataType.Instance, default(Color), DataPropertyFlags.None);
  public static readonly DataProperty MajorStrokeThicknessProperty = DataProperty.Create(DataTypeInstance, "MajorStrokeThickness", MeasureDataType.Instance, new Measure(1d, Unit.Points), DataPropertyFlags.None);
  public static readonly DataProperty MinorStrokeProperty = DataProperty.Create(DataTypeInstance, "MinorStroke", ColorDataType.Instance, default(Color), DataPropertyFlags.None);
  public static readonly DataProperty MinorStrokeThicknessProperty = DataProperty.Create(DataTypeInstance, "MinorStrokeThickness", MeasureDataType.Instance, new Measure(1d, Unit.Points), DataPropertyFlags.None);
  public static readonly DataProperty StripProperty = DataProperty.Create(DataTypeInstance, "Strip", ColorDataType.Instance, default(Color), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(LabelProperty, _label);
   writer.WriteDouble(IntervalProperty, _interval);
   writer.WriteString(CrossingValueProperty, _crossingValue);
   writer.WriteBool(IsInvertedProperty, _isInverted);
   if (_labelSettings != null)
   {
    writer.WriteDataObject(LabelSettingsProperty, _labelSettings);
   }
   writer.WriteObject(MajorStrokeProperty, _majorStroke);
   writer.WriteObject(MajorStrokeThicknessProperty, _majorStrokeThickness);
   writer.WriteObject(MinorStrokeProperty, _minorStroke);
   writer.WriteObject(MinorStrokeThicknessProperty, _minorStrokeThickness);
   writer.WriteObject(StripProperty, _strip);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, LabelProperty)) return Label;
    if (ReferenceEquals(prop, StripProperty)) return Strip;
    break;
   case 8:
    if (ReferenceEquals(prop, IntervalProperty)) return Interval;
    break;
   case 10:
    if (ReferenceEquals(prop, IsInvertedProperty)) return IsInverted;
    break;
   case 11:
    if (ReferenceEquals(prop, MajorStrokeProperty)) return MajorStroke;
    if (ReferenceEquals(prop, MinorStrokeProperty)) return MinorStroke;
    break;
   case 13:
    if (ReferenceEquals(prop, CrossingValueProperty)) return CrossingValue;
    if (ReferenceEquals(prop, LabelSettingsProperty)) return LabelSettings;
    break;
   case 20:
    if (ReferenceEquals(prop, MajorStrokeThicknessProperty)) return MajorStrokeThickness;
    if (ReferenceEquals(prop, MinorStrokeThicknessProperty)) return MinorStrokeThickness;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, LabelProperty)) { Label = ((string)value); return; }
    if (ReferenceEquals(prop, StripProperty)) { Strip = ((Color)value); return; }
    break;
   case 8:
    if (ReferenceEquals(prop, IntervalProperty)) { Interval = ((double)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, IsInvertedProperty)) { IsInverted = ((bool)value); return; }
    break;
   case 11:
    if (ReferenceEquals(prop, MajorStrokeProperty)) { MajorStroke = ((Color)value); return; }
    if (ReferenceEquals(prop, MinorStrokeProperty)) { MinorStroke = ((Color)value); return; }
    break;
   case 13:
    if (ReferenceEquals(prop, CrossingValueProperty)) { CrossingValue = ((string)value); return; }
    if (ReferenceEquals(prop, LabelSettingsProperty)) { LabelSettings = ((AxisLabelSettings)value); return; }
    break;
   case 20:
    if (ReferenceEquals(prop, MajorStrokeThicknessProperty)) { MajorStrokeThickness = ((Measure)value); return; }
    if (ReferenceEquals(prop, MinorStrokeThicknessProperty)) { MinorStrokeThickness = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string Label
  {
   get { return _label; }
   set
   {
    if (_label != value)
    {
     DataObjectImpl.SetValue(this, LabelProperty, value, null, ref _label);
    }
   }
  }

  public double Interval
  {
   get { return _interval; }
   set
   {
    if (_interval != value)
    {
     DataObjectImpl.SetValue(this, IntervalProperty, value, null, ref _interval);
    }
   }
  }

  public string CrossingValue
  {
   get { return _crossingValue; }
   set
   {
    if (_crossingValue != value)
    {
     DataObjectImpl.SetValue(this, CrossingValueProperty, value, null, ref _crossingValue);
    }
   }
  }

  public bool IsInverted
  {
   get { return _isInverted; }
   set
   {
    if (_isInverted != value)
    {
     DataObjectImpl.SetValue(this, IsInvertedProperty, value, null, ref _isInverted);
    }
   }
  }

  public AxisLabelSettings LabelSettings
  {
   get { return _labelSettings; }
   set
   {
    if (_labelSettings != value)
    {
     DataObjectImpl.SetValue(this, LabelSettingsProperty, value, null, ref _labelSettings);
    }
   }
  }

  public Color MajorStroke
  {
   get { return _majorStroke; }
   set
   {
    if (!Equals(_majorStroke, value))
    {
     DataObjectImpl.SetValue(this, MajorStrokeProperty, value, null, ref _majorStroke);
    }
   }
  }

  public Measure MajorStrokeThickness
  {
   get { return _majorStrokeThickness; }
   set
   {
    if (_majorStrokeThickness != value)
    {
     DataObjectImpl.SetValue(this, MajorStrokeThicknessProperty, value, null, ref _majorStrokeThickness);
    }
   }
  }

  public Color MinorStroke
  {
   get { return _minorStroke; }
   set
   {
    if (!Equals(_minorStroke, value))
    {
     DataObjectImpl.SetValue(this, MinorStrokeProperty, value, null, ref _minorStroke);
    }
   }
  }

  public Measure MinorStrokeThickness
  {
   get { return _minorStrokeThickness; }
   set
   {
    if (_minorStrokeThickness != value)
    {
     DataObjectImpl.SetValue(this, MinorStrokeThicknessProperty, value, null, ref _minorStrokeThickness);
    }
   }
  }

  public Color Strip
  {
   get { return _strip; }
   set
   {
    if (!Equals(_strip, value))
    {
     DataObjectImpl.SetValue(this, StripProperty, value, null, ref _strip);
    }
   }
  }

  private string _label = string.Empty;
  private double _interval;
  private string _crossingValue = string.Empty;
  private bool _isInverted;
  private AxisLabelSettings _labelSettings;
  private Color _majorStroke = default(Color);
  private Measure _majorStrokeThickness = new Measure(1d, Unit.Points);
  private Color _minorStroke = default(Color);
  private Measure _minorStrokeThickness = new Measure(1d, Unit.Points);
  private Color _strip = default(Color);
 } // class Axis

} // namespace Synetors.Reports
