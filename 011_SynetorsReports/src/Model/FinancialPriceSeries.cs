using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A price series: open, high, low and close values, as candles or bars.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class FinancialPriceSeries : Series
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "FinancialPriceSeries"
   , DataTypeKind.Regular
   , typeof(FinancialPriceSeries)
   , typeof(Series)
   , null
   , t => new FinancialPriceSeries()
   , LoadTypeMembers
   , null);
  public FinancialPriceSeries()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 8;
   collection.Add(DisplayProperty);
   collection.Add(OutlineProperty);
   collection.Add(OutlineThicknessProperty);
   collection.Add(NegativeBrushProperty);
   collection.Add(OpenMemberPathProperty);
   collection.Add(HighMemberPathProperty);
   collection.Add(LowMemberPathProperty);
   collection.Add(CloseMemberPathProperty);
  }
  public static readonly DataProperty DisplayProperty = DataProperty.Create(DataTypeInstance, "Display", FinancialPriceSeriesDisplayTypeDataType.Instance, default(FinancialPriceSeriesDisplayType), DataPropertyFlags.None);
  public static readonly DataProperty OutlineProperty = DataProperty.Create(DataTypeInstance, "Outline", ColorDataType.Instance, DefaultOutlineColor, DataPropertyFlags.None);
  public static readonly DataProperty OutlineThicknessProperty = DataProperty.Create(DataTypeInstance, "OutlineThickness", MeasureDataType.Instance, DefaultThickness, DataPropertyFlags.None);
  public static readonly DataProperty NegativeBrushProperty = DataProperty.Create(DataTypeInstance, "NegativeBrush", ColorDataType.Instance, DefaultNegativeColor, DataPropertyFlags.None);
  public static readonly DataProperty OpenMemberPathProperty = DataProperty.Create(DataTypeInstance, "OpenMemberPath", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty HighMemberPathProperty = DataProperty.Create(DataTypeInstance, "HighMemberPath", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty LowMemberPathProperty = DataProperty.Create(DataTypeInstance, "LowMemberPath", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty CloseMemberPathProperty = DataProperty.Create(DataTypeInstance, "CloseMemberPath", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteEnum(DisplayProperty, (int)_display, false);
   writer.WriteObject(OutlineProperty, _outline);
   writer.WriteObject(OutlineThicknessProperty, _outlineThickness);
   writer.WriteObject(NegativeBrushProperty, _negativeBrush);
   writer.WriteString(OpenMemberPathProperty, _openMemberPath);
   writer.WriteString(HighMemberPathProperty, _highMemberPath);
   writer.WriteString(LowMemberPathProperty, _lowMemberPath);
   writer.WriteString(CloseMemberPathProperty, _closeMemberPath);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, DisplayProperty)) return Display;
    if (ReferenceEquals(prop, OutlineProperty)) return Outline;
    break;
   case 13:
    if (ReferenceEquals(prop, NegativeBrushProperty)) return NegativeBrush;
    if (ReferenceEquals(prop, LowMemberPathProperty)) return LowMemberPath;
    break;
   case 14:
    if (ReferenceEquals(prop, OpenMemberPathProperty)) return OpenMemberPath;
    if (ReferenceEquals(prop, HighMemberPathProperty)) return HighMemberPath;
    break;
   case 15:
    if (ReferenceEquals(prop, CloseMemberPathProperty)) return CloseMemberPath;
    break;
   case 16:
    if (ReferenceEquals(prop, OutlineThicknessProperty)) return OutlineThickness;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, DisplayProperty)) { Display = ((FinancialPriceSeriesDisplayType)value); return; }
    if (ReferenceEquals(prop, OutlineProperty)) { Outline = ((Color)value); return; }
    break;
   case 13:
    if (ReferenceEquals(prop, NegativeBrushProperty)) { NegativeBrush = ((Color)value); return; }
    if (ReferenceEquals(prop, LowMemberPathProperty)) { LowMemberPath = ((string)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, OpenMemberPathProperty)) { OpenMemberPath = ((string)value); return; }
    if (ReferenceEquals(prop, HighMemberPathProperty)) { HighMemberPath = ((string)value); return; }
    break;
   case 15:
    if (ReferenceEquals(prop, CloseMemberPathProperty)) { CloseMemberPath = ((string)value); return; }
    break;
   case 16:
    if (ReferenceEquals(prop, OutlineThicknessProperty)) { OutlineThickness = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public FinancialPriceSeriesDisplayType Display
  {
   get { return _display; }
   set
   {
    if (_display != value)
    {
     DataObjectImpl.SetValue(this, DisplayProperty, value, null, ref _display);
    }
   }
  }

  public Color Outline
  {
   get { return _outline; }
   set
   {
    if (!Equals(_outline, value))
    {
     DataObjectImpl.SetValue(this, OutlineProperty, value, null, ref _outline);
    }
   }
  }

  public Measure OutlineThickness
  {
   get { return _outlineThickness; }
   set
   {
    if (_outlineThickness != value)
    {
     DataObjectImpl.SetValue(this, OutlineThicknessProperty, value, null, ref _outlineThickness);
    }
   }
  }

  public Color NegativeBrush
  {
   get { return _negativeBrush; }
   set
   {
    if (!Equals(_negativeBrush, value))
    {
     DataObjectImpl.SetValue(this, NegativeBrushProperty, value, null, ref _negativeBrush);
    }
   }
  }

  public string OpenMemberPath
  {
   get { return _openMemberPath; }
   set
   {
    if (_openMemberPath != value)
    {
     DataObjectImpl.SetValue(this, OpenMemberPathProperty, value, null, ref _openMemberPath);
    }
   }
  }

  public string HighMemberPath
  {
   get { return _highMemberPath; }
   set
   {
    if (_highMemberPath != value)
    {
     DataObjectImpl.SetValue(this, HighMemberPathProperty, value, null, ref _highMemberPath);
    }
   }
  }

  public string LowMemberPath
  {
   get { return _lowMemberPath; }
   set
   {
    if (_lowMemberPath != value)
    {
     DataObjectImpl.SetValue(this, LowMemberPathProperty, value, null, ref _lowMemberPath);
    }
   }
  }

  public string CloseMemberPath
  {
   get { return _closeMemberPath; }
   set
   {
    if (_closeMemberPath != value)
    {
     DataObjectImpl.SetValue(this, CloseMemberPathProperty, value, null, ref _closeMemberPath);
    }
   }
  }

  private FinancialPriceSeriesDisplayType _display;
  private Color _outline = DefaultOutlineColor;
  private Measure _outlineThickness = DefaultThickness;
  private Color _negativeBrush = DefaultNegativeColor;
  private string _openMemberPath = string.Empty;
  private string _highMemberPath = string.Empty;
  private string _lowMemberPath = string.Empty;
  private string _closeMemberPath = string.Empty;
 } // class FinancialPriceSeries

} // namespace Synetors.Reports
