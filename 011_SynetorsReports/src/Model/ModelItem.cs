using System;
using System.CodeDom.Compiler;
using System.Collections;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of the definition items. 006 calls SetParent and UnsetParent when an item goes into or
    /// out of an owning property or collection, and the item keeps that owner as its Parent.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class ModelItem : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ModelItem"
   , DataTypeKind.Regular
   , typeof(ModelItem)
   , typeof(DataObject)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , null
   , null);
  protected ModelItem()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  /// <summary>
  /// The report item, section or report that holds this item; null until it is added to one.
  /// </summary>
  public ModelItem Parent { get; private set; }
  /// <summary>
  /// The items this one holds; items without children give an empty list.
  /// </summary>
  public IEnumerable Children
  {
   get { return this.GetChildren(); }
  }
  protected virtual IEnumerable GetChildren()
  {
   return DataObject.EmptyDataObjects;
  }
  protected override void SetParent(DataObject parent, DataProperty property)
  {
   base.SetParent(parent, property);
   this.Parent = parent as ModelItem;
  }
  protected override void UnsetParent(DataObject parent)
  {
   base.UnsetParent(parent);
   if (ReferenceEquals(this.Parent, parent)) this.Parent = null;
  }
 } // class ModelItem

} // namespace Synetors.Reports
