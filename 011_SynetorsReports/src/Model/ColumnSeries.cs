using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A column chart series.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class ColumnSeries : Series
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ColumnSeries"
   , DataTypeKind.Regular
   , typeof(ColumnSeries)
   , typeof(Series)
   , null
   , t => new ColumnSeries()
   , LoadTypeMembers
   , null);
  public ColumnSeries()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(OutlineProperty);
   collection.Add(OutlineThicknessProperty);
   collection.Add(ValueMemberPathProperty);
  }
  public static readonly DataProperty OutlineProperty = DataProperty.Create(DataTypeInstance, "Outline", ColorDataType.Instance, DefaultOutlineColor, DataPropertyFlags.None);
  public static readonly DataProperty OutlineThicknessProperty = DataProperty.Create(DataTypeInstance, "OutlineThickness", MeasureDataType.Instance, DefaultThickness, DataPropertyFlags.None);
  public static readonly DataProperty ValueMemberPathProperty = DataProperty.Create(DataTypeInstance, "ValueMemberPath", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(OutlineProperty, _outline);
   writer.WriteObject(OutlineThicknessProperty, _outlineThickness);
   writer.WriteString(ValueMemberPathProperty, _valueMemberPath);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, OutlineProperty)) return Outline;
    break;
   case 15:
    if (ReferenceEquals(prop, ValueMemberPathProperty)) return ValueMemberPath;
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
    if (ReferenceEquals(prop, OutlineProperty)) { Outline = ((Color)value); return; }
    break;
   case 15:
    if (ReferenceEquals(prop, ValueMemberPathProperty)) { ValueMemberPath = ((string)value); return; }
    break;
   case 16:
    if (ReferenceEquals(prop, OutlineThicknessProperty)) { OutlineThickness = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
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

  public string ValueMemberPath
  {
   get { return _valueMemberPath; }
   set
   {
    if (_valueMemberPath != value)
    {
     DataObjectImpl.SetValue(this, ValueMemberPathProperty, value, null, ref _valueMemberPath);
    }
   }
  }

  private Color _outline = DefaultOutlineColor;
  private Measure _outlineThickness = DefaultThickness;
  private string _valueMemberPath = string.Empty;
 } // class ColumnSeries

} // namespace Synetors.Reports
