/*
 * Defines a report item that groups other report items and holds a position, maximum width and
 * height, a safe height, a header-and-footer flag and a lazily created Items collection of
 * children. Its static DataType and DataProperty fields register these members with the data
 * model, and GetValue, SetValue and WriteValues reach them through those property objects. Process
 * hands the fragment to a post-processor and then each child in collection order.
 * CreateNewEmptyReportItemBasedOn yields a copy with no children.
 */
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Fragment : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Declared before the DataProperty fields because each of them passes DataTypeInstance to
  /// DataProperty.Create, and C# initializes static fields in textual order.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Fragment"
   , DataTypeKind.Value
   , typeof(Fragment)
   , typeof(ReportItem)
    , null
   , t => new Fragment()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// A fragment links to no Synetors.Reports.ReportItem, so this is always null.
  /// </summary>
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return null; } }
  public override ReportItem CreateNewEmptyReportItemBasedOn()
  {
   // Takes a clone and empties its Items, so no children carry over to the new item. If the clone
   // is not a Fragment, null is returned.
   var res = this.Clone() as Fragment;
   if (res != null) res.Items.Clear();
   return res;
  }
  public override void Process(IPostProcessor visitor)
  {
   // The fragment comes before its children. Reading Items here creates the collection if it did
   // not exist yet.
   visitor.PostProcessReportItem(this);
   foreach (var item in this.Items) { item.Process(visitor); }
  }
  public Fragment()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 6;
   collection.Add(PositionProperty);
   collection.Add(MaxWidthProperty);
   collection.Add(MaxHeightProperty);
   collection.Add(SafeHeightProperty);
   collection.Add(HeaderAndFooterProperty);
   collection.Add(ItemsProperty);
  }
  public static readonly DataProperty PositionProperty = DataProperty.Create(DataTypeInstance, "Position", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty MaxWidthProperty = DataProperty.Create(DataTypeInstance, "MaxWidth", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty MaxHeightProperty = DataProperty.Create(DataTypeInstance, "MaxHeight", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty SafeHeightProperty = DataProperty.Create(DataTypeInstance, "SafeHeight", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty HeaderAndFooterProperty = DataProperty.Create(DataTypeInstance, "HeaderAndFooter", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty ItemsProperty = DataProperty.Create(DataTypeInstance, "Items", typeof(DataCollection<ReportItem>), null, default(DataPropertyFlags));
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // The five scalar values are always written, but Items only once the collection has been
   // created, so a fragment whose Items was never read writes none. Inherited values follow
   // through the base call.
   writer.WriteInt(PositionProperty, _position);
   writer.WriteDouble(MaxWidthProperty, _maxWidth);
   writer.WriteDouble(MaxHeightProperty, _maxHeight);
   writer.WriteDouble(SafeHeightProperty, _safeHeight);
   writer.WriteBool(HeaderAndFooterProperty, _headerAndFooter);
   if (_items != null)
   {
    writer.WriteDataObject(ItemsProperty, _items);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // Name length narrows the reference checks: MaxWidth has 8 letters, so case 8 tests Position
   // and then MaxWidth. A property matching none of these falls through to the base class.
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, ItemsProperty)) return Items;			break;
   case 8:
    if (ReferenceEquals(prop, PositionProperty)) return Position;
    if (ReferenceEquals(prop, MaxWidthProperty)) return MaxWidth;			break;
   case 9:
    if (ReferenceEquals(prop, MaxHeightProperty)) return MaxHeight;			break;
   case 10:
    if (ReferenceEquals(prop, SafeHeightProperty)) return SafeHeight;			break;
   case 15:
    if (ReferenceEquals(prop, HeaderAndFooterProperty)) return HeaderAndFooter;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 5:
    // Items cannot be replaced through SetValue; callers change its contents instead.
    if (ReferenceEquals(prop, ItemsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Items");			break;
   case 8:
    // Values are unboxed straight to the property type, so a boxed int given for MaxWidth raises
    // InvalidCastException.
    if (ReferenceEquals(prop, PositionProperty)) { Position = ((int)value); return; }
    if (ReferenceEquals(prop, MaxWidthProperty)) { MaxWidth = ((double)value); return; }			break;
   case 9:
    if (ReferenceEquals(prop, MaxHeightProperty)) { MaxHeight = ((double)value); return; }			break;
   case 10:
    if (ReferenceEquals(prop, SafeHeightProperty)) { SafeHeight = ((double)value); return; }			break;
   case 15:
    if (ReferenceEquals(prop, HeaderAndFooterProperty)) { HeaderAndFooter = ((bool)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  
  public int Position
  {
   get { return _position; }
   set
   {
   	// Equal values skip the DataObjectImpl.SetValue call entirely.
   	if(_position != value)
   	{
   		DataObjectImpl.SetValue(this, PositionProperty, value, null, ref _position);
   	}
   }
  }
  public double MaxWidth
  {
   get { return _maxWidth; }
   set
   {
   	// NaN never compares equal, even to a stored NaN, so assigning NaN always reaches
   	// DataObjectImpl.SetValue; the same holds for MaxHeight and SafeHeight.
   	if(_maxWidth != value)
   	{
   		DataObjectImpl.SetValue(this, MaxWidthProperty, value, null, ref _maxWidth);
   	}
   }
  }
  public double MaxHeight
  {
   get { return _maxHeight; }
   set
   {
   	if(_maxHeight != value)
   	{
   		DataObjectImpl.SetValue(this, MaxHeightProperty, value, null, ref _maxHeight);
   	}
   }
  }
  public double SafeHeight
  {
   get { return _safeHeight; }
   set
   {
   	if(_safeHeight != value)
   	{
   		DataObjectImpl.SetValue(this, SafeHeightProperty, value, null, ref _safeHeight);
   	}
   }
  }
  public bool HeaderAndFooter
  {
   get { return _headerAndFooter; }
   set
   {
   	if(_headerAndFooter != value)
   	{
   		DataObjectImpl.SetValue(this, HeaderAndFooterProperty, value, null, ref _headerAndFooter);
   	}
   }
  }
  public DataCollection<ReportItem> Items
  {
   get
   {
    // Created on first read with this fragment and ItemsProperty, and DataObjectImpl is told of
    // it. Later reads return the same instance, so callers can hold and edit it.
    if (_items == null)
    {
     _items = new DataCollection<ReportItem>(this, ItemsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ItemsProperty, _items);
    }
    return _items;
   }
  }
  private int _position;
  private double _maxWidth;
  private double _maxHeight;
  private double _safeHeight;
  private bool _headerAndFooter;
  private DataCollection<ReportItem> _items;
 } // class Fragment

} // namespace Synetors.Reports.Instance
