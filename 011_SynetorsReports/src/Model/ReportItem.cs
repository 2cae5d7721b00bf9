using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of everything placed on a report: a name, a position and a size, and the bindings that
    /// fill its properties from expressions when the report runs.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class ReportItem : ModelItem, IBindable
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ReportItem"
   , DataTypeKind.Regular
   , typeof(ReportItem)
   , typeof(ModelItem)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected ReportItem()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 7;
   collection.Add(NameProperty);
   collection.Add(LeftProperty);
   collection.Add(TopProperty);
   collection.Add(WidthProperty);
   collection.Add(HeightProperty);
   collection.Add(VisibleProperty);
   collection.Add(BindingsProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty LeftProperty = DataProperty.Create(DataTypeInstance, "Left", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public static readonly DataProperty TopProperty = DataProperty.Create(DataTypeInstance, "Top", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public static readonly DataProperty WidthProperty = DataProperty.Create(DataTypeInstance, "Width", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public static readonly DataProperty HeightProperty = DataProperty.Create(DataTypeInstance, "Height", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public static readonly DataProperty VisibleProperty = DataProperty.Create(DataTypeInstance, "Visible", typeof(bool), true, DataPropertyFlags.None);
  public static readonly DataProperty BindingsProperty = DataProperty.Create(DataTypeInstance, "Bindings", typeof(DataCollection<Binding>), null, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   writer.WriteObject(LeftProperty, _left);
   writer.WriteObject(TopProperty, _top);
   writer.WriteObject(WidthProperty, _width);
   writer.WriteObject(HeightProperty, _height);
   writer.WriteBool(VisibleProperty, _visible);
   if (_bindings != null)
   {
    writer.WriteDataObject(BindingsProperty, _bindings);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 3:
    if (ReferenceEquals(prop, TopProperty)) return Top;
    break;
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    if (ReferenceEquals(prop, LeftProperty)) return Left;
    break;
   case 5:
    if (ReferenceEquals(prop, WidthProperty)) return Width;
    break;
   case 6:
    if (ReferenceEquals(prop, HeightProperty)) return Height;
    break;
   case 7:
    if (ReferenceEquals(prop, VisibleProperty)) return Visible;
    break;
   case 8:
    if (ReferenceEquals(prop, BindingsProperty)) return Bindings;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 3:
    if (ReferenceEquals(prop, TopProperty)) { Top = ((Measure)value); return; }
    break;
   case 4:
    if (ReferenceEquals(prop, NameProperty)) { Name = ((string)value); return; }
    if (ReferenceEquals(prop, LeftProperty)) { Left = ((Measure)value); return; }
    break;
   case 5:
    if (ReferenceEquals(prop, WidthProperty)) { Width = ((Measure)value); return; }
    break;
   case 6:
    if (ReferenceEquals(prop, HeightProperty)) { Height = ((Measure)value); return; }
    break;
   case 7:
    if (ReferenceEquals(prop, VisibleProperty)) { Visible = ((bool)value); return; }
    break;
   case 8:
    if (ReferenceEquals(prop, BindingsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Bindings");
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

  public Measure Left
  {
   get { return _left; }
   set
   {
    if (_left != value)
    {
     DataObjectImpl.SetValue(this, LeftProperty, value, null, ref _left);
    }
   }
  }

  public Measure Top
  {
   get { return _top; }
   set
   {
    if (_top != value)
    {
     DataObjectImpl.SetValue(this, TopProperty, value, null, ref _top);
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

  public bool Visible
  {
   get { return _visible; }
   set
   {
    if (_visible != value)
    {
     DataObjectImpl.SetValue(this, VisibleProperty, value, null, ref _visible);
    }
   }
  }

  public DataCollection<Binding> Bindings
  {
   get
   {
    if (_bindings == null)
    {
     _bindings = new DataCollection<Binding>(this, BindingsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, BindingsProperty, _bindings);
    }
    return _bindings;
   }
  }

  private string _name = string.Empty;
  private Measure _left;
  private Measure _top;
  private Measure _width;
  private Measure _height;
  private bool _visible = true;
  private DataCollection<Binding> _bindings;

  /// <summary>
  /// The item's box on the design surface in pixels, from Left, Top, Width and Height.
  /// </summary>
  public System.Windows.Rect DefinitionRect
  {
   get { return new System.Windows.Rect(this.Left.InPixels, this.Top.InPixels, Math.Max(0d, this.Width.InPixels), Math.Max(0d, this.Height.InPixels)); }
  }
 } // class ReportItem

} // namespace Synetors.Reports
