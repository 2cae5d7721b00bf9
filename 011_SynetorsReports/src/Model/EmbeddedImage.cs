using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// An image saved inside the report, found by its name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class EmbeddedImage : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "EmbeddedImage"
   , DataTypeKind.Regular
   , typeof(EmbeddedImage)
   , typeof(DataObject)
   , null
   , t => new EmbeddedImage()
   , LoadTypeMembers
   , null);
  public EmbeddedImage()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(NameProperty);
   collection.Add(ImageDataProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ImageDataProperty = DataProperty.Create(DataTypeInstance, "ImageData", typeof(byte[]), null, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   if (_imageData != null)
   {
    writer.WriteByteArray(ImageDataProperty, _imageData);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    break;
   case 9:
    if (ReferenceEquals(prop, ImageDataProperty)) return ImageData;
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
   case 9:
    if (ReferenceEquals(prop, ImageDataProperty)) { ImageData = ((byte[])value); return; }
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

  public byte[] ImageData
  {
   get { return _imageData; }
   set
   {
    if (_imageData != value)
    {
     DataObjectImpl.SetValue(this, ImageDataProperty, value, null, ref _imageData);
    }
   }
  }

  private string _name = string.Empty;
  private byte[] _imageData;
 } // class EmbeddedImage

} // namespace Synetors.Reports
