using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Holds attached properties for other data objects; it cannot be instantiated, hence
    /// ThrowCreateInstanceNotSupported.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class ReportItemProperties
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "ReportItemProperties"
   , DataTypeKind.Value
   , typeof(ReportItemProperties)
   , typeof(DataObject)
    , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported 
   , LoadTypeMembers
   , null);

   
   public static DataCollection<BindingValue> GetBindingValues(DataObject obj)
   {
    return GetBindingValues(obj, false);
   }
   /// <summary>
   /// When createCollectionIfNotDefined is false, an object with no binding values gives whatever
   /// the property returns when it has no value; with true, a collection is created and attached
   /// first.
   /// </summary>
   public static DataCollection<BindingValue> GetBindingValues(DataObject obj, bool createCollectionIfNotDefined)
   {
    return (DataCollection<BindingValue>)BindingValuesExtensionProperty.GetValue(obj, createCollectionIfNotDefined);
   }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(BindingValuesExtensionProperty);
  }
  /// <summary>
  /// An extension property, so it can be read and set on report items of any type, and saved
  /// with them: the exporters read the binding values from the stored fragments.
  /// </summary>
  public static readonly DataProperty BindingValuesExtensionProperty = DataProperty.Create(DataTypeInstance, "BindingValues", typeof(DataCollection<BindingValue>), null, DataPropertyFlags.Extension);
 } // class ReportItemProperties

} // namespace Synetors.Reports.Instance
