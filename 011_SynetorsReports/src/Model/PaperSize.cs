using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A paper size: its name, width and height.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class PaperSize : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "PaperSize"
   , DataTypeKind.Regular
   , typeof(PaperSize)
   , typeof(DataObject)
   , null
   , t => new PaperSize()
   , LoadTypeMembers
   , null);
  public PaperSize()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(NameProperty);
   collection.Add(WidthProperty);
   collection.Add(HeightProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty WidthProperty = DataProperty.Create(DataTypeInstance, "Width", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public static readonly DataProperty HeightProperty = DataProperty.Create(DataTypeInstance, "Height", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   writer.WriteObject(WidthProperty, _width);
   writer.WriteObject(HeightProperty, _height);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    break;
   case 5:
    if (ReferenceEquals(prop, WidthProperty)) return Width;
    break;
   case 6:
    if (ReferenceEquals(prop, HeightProperty)) return Height;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) { Name = ((string)value); return; }
    break;
   case 5:
    if (ReferenceEquals(prop, WidthProperty)) { Width = ((Measure)value); return; }
    break;
   case 6:
    if (ReferenceEquals(prop, HeightProperty)) { Height = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string Name
  {
   get { return _name; }
   set
   {
    if (_name != value)
    {
     DataObjectImpl.SetValue(this, NameProperty, value, null, ref _name);
    }
   }
  }

  public Measure Width
  {
   get { return _width; }
   set
   {
    if (_width != value)
    {
     DataObjectImpl.SetValue(this, WidthProperty, value, null, ref _width);
    }
   }
  }

  public Measure Height
  {
   get { return _height; }
   set
   {
    if (_height != value)
    {
     DataObjectImpl.SetValue(this, HeightProperty, value, null, ref _height);
    }
   }
  }

  private string _name = string.Empty;
  private Measure _width;
  private Measure _height;

  internal PaperSize Clone()
  {
   return new PaperSize { Name = this.Name, Width = this.Width, Height = this.Height };
  }
  /// <summary>
  /// True when both sides match within the ISO 216 tolerance: 1.5 mm up to 150 mm, 2 mm up to
  /// 600 mm and 3 mm above.
  /// </summary>
  internal bool EqualsTolerance(PaperSize other)
  {
   return other != null
    && Measure.EqualsInMillimeters(this.Width, other.Width, Iso216Tolerance(this.Width))
    && Measure.EqualsInMillimeters(this.Height, other.Height, Iso216Tolerance(this.Height));
  }
  private static Measure Iso216Tolerance(Measure side)
  {
   double mm = side.InMillimeters;
   return new Measure(mm <= 150d ? 1.5d : mm <= 600d ? 2d : 3d, Unit.Millimeters);
  }
 } // class PaperSize

} // namespace Synetors.Reports
