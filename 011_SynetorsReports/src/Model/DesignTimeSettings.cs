using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Settings of the design surface saved with the report.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class DesignTimeSettings : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "DesignTimeSettings"
   , DataTypeKind.Regular
   , typeof(DesignTimeSettings)
   , typeof(DataObject)
   , null
   , t => new DesignTimeSettings()
   , LoadTypeMembers
   , null);
  public DesignTimeSettings()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(DesignSurfaceWidthProperty);
  }
  public static readonly DataProperty DesignSurfaceWidthProperty = DataProperty.Create(DataTypeInstance, "DesignSurfaceWidth", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(DesignSurfaceWidthProperty, _designSurfaceWidth);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 18:
    if (ReferenceEquals(prop, DesignSurfaceWidthProperty)) return DesignSurfaceWidth;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 18:
    if (ReferenceEquals(prop, DesignSurfaceWidthProperty)) { DesignSurfaceWidth = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public Measure DesignSurfaceWidth
  {
   get { return _designSurfaceWidth; }
   set
   {
    if (_designSurfaceWidth != value)
    {
     DataObjectImpl.SetValue(this, DesignSurfaceWidthProperty, value, null, ref _designSurfaceWidth);
    }
   }
  }

  private Measure _designSurfaceWidth;
 } // class DesignTimeSettings

} // namespace Synetors.Reports
