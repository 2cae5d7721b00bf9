using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A horizontal line across its width.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class HorizontalLine : ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "HorizontalLine"
   , DataTypeKind.Regular
   , typeof(HorizontalLine)
   , typeof(ReportItem)
   , null
   , t => new HorizontalLine()
   , LoadTypeMembers
   , null);
  public HorizontalLine()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(LineColorProperty);
   collection.Add(LineStyleProperty);
   collection.Add(LineThicknessProperty);
  }
  public static readonly DataProperty LineColorProperty = DataProperty.Create(DataTypeInstance, "LineColor", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty LineStyleProperty = DataProperty.Create(DataTypeInstance, "LineStyle", LineStyleDataType.Instance, LineStyle.Solid, DataPropertyFlags.None);
  public static readonly DataProperty LineThicknessProperty = DataProperty.Create(DataTypeInstance, "LineThickness", MeasureDataType.Instance, new Measure(1d, Unit.Points), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(LineColorProperty, _lineColor);
   writer.WriteEnum(LineStyleProperty, (int)_lineStyle, false);
   writer.WriteObject(LineThicknessProperty, _lineThickness);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 9:
    if (ReferenceEquals(prop, LineColorProperty)) return LineColor;
    if (ReferenceEquals(prop, LineStyleProperty)) return LineStyle;
    break;
   case 13:
    if (ReferenceEquals(prop, LineThicknessProperty)) return LineThickness;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 9:
    if (ReferenceEquals(prop, LineColorProperty)) { LineColor = ((Color)value); return; }
    if (ReferenceEquals(prop, LineStyleProperty)) { LineStyle = ((LineStyle)value); return; }
    break;
   case 13:
    if (ReferenceEquals(prop, LineThicknessProperty)) { LineThickness = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public Color LineColor
  {
   get { return _lineColor; }
   set
   {
    if (!Equals(_lineColor, value))
    {
     DataObjectImpl.SetValue(this, LineColorProperty, value, null, ref _lineColor);
    }
   }
  }

  public LineStyle LineStyle
  {
   get { return _lineStyle; }
   set
   {
    if (_lineStyle != value)
    {
     DataObjectImpl.SetValue(this, LineStyleProperty, value, null, ref _lineStyle);
    }
   }
  }

  public Measure LineThickness
  {
   get { return _lineThickness; }
   set
   {
    if (_lineThickness != value)
    {
     DataObjectImpl.SetValue(this, LineThicknessProperty, value, null, ref _lineThickness);
    }
   }
  }

  private Color _lineColor = new Color("Black");
  private LineStyle _lineStyle = LineStyle.Solid;
  private Measure _lineThickness = new Measure(1d, Unit.Points);
 } // class HorizontalLine

} // namespace Synetors.Reports
