using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The legend of a chart: whether it shows, where it docks, its title and layout.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Legend : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Legend"
   , DataTypeKind.Regular
   , typeof(Legend)
   , typeof(DataObject)
   , null
   , t => new Legend()
   , LoadTypeMembers
   , null);
  public Legend()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 5;
   collection.Add(LegendVisibleProperty);
   collection.Add(BackgroundProperty);
   collection.Add(ContentProperty);
   collection.Add(HorizontalOrientationProperty);
   collection.Add(LocationProperty);
  }
  public static readonly DataProperty LegendVisibleProperty = DataProperty.Create(DataTypeInstance, "LegendVisible", typeof(bool), true, DataPropertyFlags.None);
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, default(Color), DataPropertyFlags.None);
  public static readonly DataProperty ContentProperty = DataProperty.Create(DataTypeInstance, "Content", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty HorizontalOrientationProperty = DataProperty.Create(DataTypeInstance, "HorizontalOrientation", typeof(bool), false, DataPropertyFlags.None);
  public static readonly DataProperty LocationProperty = DataProperty.Create(DataTypeInstance, "Location", DockEdgeDataType.Instance, default(DockEdge), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteBool(LegendVisibleProperty, _legendVisible);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteString(ContentProperty, _content);
   writer.WriteBool(HorizontalOrientationProperty, _horizontalOrientation);
   writer.WriteEnum(LocationProperty, (int)_location, false);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, ContentProperty)) return Content;
    break;
   case 8:
    if (ReferenceEquals(prop, LocationProperty)) return Location;
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;
    break;
   case 13:
    if (ReferenceEquals(prop, LegendVisibleProperty)) return LegendVisible;
    break;
   case 21:
    if (ReferenceEquals(prop, HorizontalOrientationProperty)) return HorizontalOrientation;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, ContentProperty)) { Content = ((string)value); return; }
    break;
   case 8:
    if (ReferenceEquals(prop, LocationProperty)) { Location = ((DockEdge)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }
    break;
   case 13:
    if (ReferenceEquals(prop, LegendVisibleProperty)) { LegendVisible = ((bool)value); return; }
    break;
   case 21:
    if (ReferenceEquals(prop, HorizontalOrientationProperty)) { HorizontalOrientation = ((bool)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public bool LegendVisible
  {
   get { return _legendVisible; }
   set
   {
    if (_legendVisible != value)
    {
     DataObjectImpl.SetValue(this, LegendVisibleProperty, value, null, ref _legendVisible);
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

  public string Content
  {
   get { return _content; }
   set
   {
    if (_content != value)
    {
     DataObjectImpl.SetValue(this, ContentProperty, value, null, ref _content);
    }
   }
  }

  public bool HorizontalOrientation
  {
   get { return _horizontalOrientation; }
   set
   {
    if (_horizontalOrientation != value)
    {
     DataObjectImpl.SetValue(this, HorizontalOrientationProperty, value, null, ref _horizontalOrientation);
    }
   }
  }

  public DockEdge Location
  {
   get { return _location; }
   set
   {
    if (_location != value)
    {
     DataObjectImpl.SetValue(this, LocationProperty, value, null, ref _location);
    }
   }
  }

  private bool _legendVisible = true;
  private Color _background = default(Color);
  private string _content = string.Empty;
  private bool _horizontalOrientation;
  private DockEdge _location;
 } // class Legend

} // namespace Synetors.Reports
