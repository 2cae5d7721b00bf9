/*
 * Provides the data every rendered report item shares: position and size in pixels, z-order, a
 * clip rectangle, visibility and the flags that pagination and post-processing read. Derived items
 * supply their definition item through RelatedReportItem, and Bindings and DefinitionRect read
 * from it. The parent link is a private field that the SetParent and UnsetParent overrides keep in
 * step with the base class. Point members convert on every access, with only pixel values stored,
 * and the three extension properties are reached through static accessors instead of fields.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated base of every rendered item: its place and size in pixels, clipping, the
    /// flags that pagination sets, and the definition item it was made from.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class ReportItem : global::Synetors.Models.Data.DataObject, IBindable, IRenderableElement
 {
  /// <summary>
  /// The class is abstract, so its factory is ThrowCreateInstanceNotSupported rather than a
  /// constructor call; each concrete type registers its own factory.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "ReportItem"
   , DataTypeKind.Value
   , typeof(ReportItem)
   , typeof(DataObject)
    , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  /// <summary>
  /// The definition item this instance was made from; null for items that have none.
  /// </summary>
  public virtual Synetors.Reports.ReportItem RelatedReportItem { get { return null; } }
  /// <summary>
  /// A copy with this item's settings; containers override it to leave their children out.
  /// </summary>
  public virtual ReportItem CreateNewEmptyReportItemBasedOn()
  {
   // Returns whatever Clone produces for this item. Derived types give their definition reference
   // a shallow clone rule, so the copy points at the same definition item.
   return this.Clone();
  }
  /// <summary>
  /// Hands this item to the post-processor; containers also hand on their children.
  /// </summary>
  public virtual void Process(IPostProcessor visitor)
  {
   // Leaf items stop here. Page overrides this to visit itself and then its sections.
   visitor.PostProcessReportItem(this);
  }
  /// <summary>
  /// The bindings of the definition item, whose targets name members of this instance.
  /// </summary>
  public DataCollection<Binding> Bindings
  {
   get
   {
    // Read once into a local, so the virtual getter runs only once per call.
    var related = this.RelatedReportItem;
    return related != null ? related.Bindings : null;
   }
  }
  /// <summary>
  /// The item whose Items, Records, Fields or Item holds this one; set when it is added there.
  /// </summary>
  public ReportItem Parent { get { return _parent; } }
  protected override void SetParent(DataObject parent, DataProperty property)
  {
   // The base update runs first, then the typed link. A parent that is not a ReportItem leaves
   // Parent null.
   base.SetParent(parent, property);
   _parent = parent as ReportItem;
  }
  protected override void UnsetParent(DataObject parent)
  {
   // Cleared after the base call, whichever parent is passed in.
   base.UnsetParent(parent);
   _parent = null;
  }
  private ReportItem _parent;
  /// <summary>
  /// The definition item's rectangle in pixels; Rect.Empty when there is no definition item.
  /// </summary>
  public global::System.Windows.Rect DefinitionRect
  {
   get
   {
    var related = this.RelatedReportItem;
    // Rect.Empty has infinite position and negative-infinite size and reports IsEmpty, so callers
    // can test for it rather than compare against a zero rectangle.
    return related != null ? related.DefinitionRect : global::System.Windows.Rect.Empty;
   }
  }
  /// <summary>
  /// This item's rectangle in pixels, from its position and size.
  /// </summary>
  public global::System.Windows.Rect InstanceRect
  {
   // System.Windows.Rect rejects negative sizes, so a negative WidthInPx or HeightInPx makes this
   // getter throw ArgumentException.
   get { return new global::System.Windows.Rect(PositionXInPx, PositionYInPx, WidthInPx, HeightInPx); }
  }
  // Left, Top, Width and Height are the pixel values; the InPt members convert them to and from
  // points, so that only the pixel values are stored.
  public double Left { get { return PositionXInPx; } }
  public double Top { get { return PositionYInPx; } }
  public double Width { get { return WidthInPx; } }
  public double Height { get { return HeightInPx; } }
  public double PositionXInPt
  {
   // Converted on each read and write through Measure.ConvertTo. The setter assigns PositionXInPx,
   // so that setter's change check and DataObjectImpl store still apply.
   get { return Measure.ConvertTo(PositionXInPx, Unit.Pixels, Unit.Points); }
   set { PositionXInPx = Measure.ConvertTo(value, Unit.Points, Unit.Pixels); }
  }
  public double PositionYInPt
  {
   get { return Measure.ConvertTo(PositionYInPx, Unit.Pixels, Unit.Points); }
   // Same conversion as PositionXInPt, applied to the vertical position.
   set { PositionYInPx = Measure.ConvertTo(value, Unit.Points, Unit.Pixels); }
  }
  public double WidthInPt
  {
   get { return Measure.ConvertTo(WidthInPx, Unit.Pixels, Unit.Points); }
   // Width converts the same way, so a change in points reaches WidthInPx through its setter.
   set { WidthInPx = Measure.ConvertTo(value, Unit.Points, Unit.Pixels); }
  }
  public double HeightInPt
  {
   get { return Measure.ConvertTo(HeightInPx, Unit.Pixels, Unit.Points); }
   set { HeightInPx = Measure.ConvertTo(value, Unit.Points, Unit.Pixels); }
  }
  // Attached values that the engine stores on items whose data is loaded after processing; they
  // are extension properties, so they are saved with the item.
  public static string GetDataRequirementsProperties(ReportItem item)
  {
   // Read through the DataProperty itself, since the extension properties have no backing field
   // and no case in GetValue. The cast gives null when nothing is stored.
   return (string)DataRequirementsPropertiesProperty.GetValue(item);
  }
  public static void SetDataRequirementsProperties(ReportItem item, string value)
  {
   // Stores the value on the item through the DataProperty rather than a field.
   DataRequirementsPropertiesProperty.SetValue(item, value);
  }
  public static string GetDataStoreLoaderTypeString(ReportItem item)
  {
   return (string)DataStoreLoaderTypeStringProperty.GetValue(item);
  }
  public static void SetDataStoreLoaderTypeString(ReportItem item, string value)
  {
   DataStoreLoaderTypeStringProperty.SetValue(item, value);
  }
  public static void SetRequiresDeserialization(ReportItem item, bool value)
  {
   // Stores the flag on the item through its DataProperty, like the other extension values.
   RequiresDeserializationProperty.SetValue(item, value);
  }
  protected ReportItem()
  {
   // Visible is registered with a default of true while its field starts false, so Initialize
   // brings the two together. Derived constructors that copy Visible run afterwards and may set it
   // again.
   Initialize();
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // Capacity 19 matches the members added: sixteen field-backed properties and the three
   // extension properties.
   collection.Capacity = 19;
   collection.Add(PositionXInPxProperty);
   collection.Add(PositionYInPxProperty);
   collection.Add(WidthInPxProperty);
   collection.Add(HeightInPxProperty);
   collection.Add(ZIndexProperty);
   collection.Add(ClipXProperty);
   collection.Add(ClipYProperty);
   collection.Add(ClipWProperty);
   collection.Add(ClipHProperty);
   collection.Add(VisibleProperty);
   collection.Add(BelongsToPageHeaderProperty);
   collection.Add(BelongsToPageFooterProperty);
   collection.Add(RequiresPostProcessingProperty);
   collection.Add(IsSearchableProperty);
   collection.Add(SplittedItemProperty);
   collection.Add(ContinuationProperty);
   collection.Add(DataRequirementsPropertiesProperty);
   collection.Add(DataStoreLoaderTypeStringProperty);
   collection.Add(RequiresDeserializationProperty);
  }
  /// <summary>
  /// Pixel values default to 0, so a fresh item sits at the origin with no size.
  /// </summary>
  public static readonly DataProperty PositionXInPxProperty = DataProperty.Create(DataTypeInstance, "PositionXInPx", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty PositionYInPxProperty = DataProperty.Create(DataTypeInstance, "PositionYInPx", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty WidthInPxProperty = DataProperty.Create(DataTypeInstance, "WidthInPx", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty HeightInPxProperty = DataProperty.Create(DataTypeInstance, "HeightInPx", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty ZIndexProperty = DataProperty.Create(DataTypeInstance, "ZIndex", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty ClipXProperty = DataProperty.Create(DataTypeInstance, "ClipX", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty ClipYProperty = DataProperty.Create(DataTypeInstance, "ClipY", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty ClipWProperty = DataProperty.Create(DataTypeInstance, "ClipW", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty ClipHProperty = DataProperty.Create(DataTypeInstance, "ClipH", typeof(double), 0d, default(DataPropertyFlags));
  /// <summary>
  /// Visible defaults to true, the only boolean in this class that does.
  /// </summary>
  public static readonly DataProperty VisibleProperty = DataProperty.Create(DataTypeInstance, "Visible", typeof(bool), true, default(DataPropertyFlags));
  public static readonly DataProperty BelongsToPageHeaderProperty = DataProperty.Create(DataTypeInstance, "BelongsToPageHeader", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty BelongsToPageFooterProperty = DataProperty.Create(DataTypeInstance, "BelongsToPageFooter", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty RequiresPostProcessingProperty = DataProperty.Create(DataTypeInstance, "RequiresPostProcessing", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty IsSearchableProperty = DataProperty.Create(DataTypeInstance, "IsSearchable", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty SplittedItemProperty = DataProperty.Create(DataTypeInstance, "SplittedItem", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty ContinuationProperty = DataProperty.Create(DataTypeInstance, "Continuation", typeof(bool), false, default(DataPropertyFlags));
  /// <summary>
  /// Extension-flagged and without a backing field; it is read and written through the static
  /// accessors above.
  /// </summary>
  public static readonly DataProperty DataRequirementsPropertiesProperty = DataProperty.Create(DataTypeInstance, "DataRequirementsProperties", typeof(string), null, DataPropertyFlags.Extension);
  public static readonly DataProperty DataStoreLoaderTypeStringProperty = DataProperty.Create(DataTypeInstance, "DataStoreLoaderTypeString", typeof(string), null, DataPropertyFlags.Extension);
  public static readonly DataProperty RequiresDeserializationProperty = DataProperty.Create(DataTypeInstance, "RequiresDeserialization", typeof(bool), false, DataPropertyFlags.Extension);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Only the sixteen field-backed values are written here; this method does not write the three
   // extension properties.
   writer.WriteDouble(PositionXInPxProperty, _positionXInPx);
   writer.WriteDouble(PositionYInPxProperty, _positionYInPx);
   writer.WriteDouble(WidthInPxProperty, _widthInPx);
   writer.WriteDouble(HeightInPxProperty, _heightInPx);
   writer.WriteInt(ZIndexProperty, _zIndex);
   writer.WriteDouble(ClipXProperty, _clipX);
   writer.WriteDouble(ClipYProperty, _clipY);
   writer.WriteDouble(ClipWProperty, _clipW);
   writer.WriteDouble(ClipHProperty, _clipH);
   writer.WriteBool(VisibleProperty, _visible);
   writer.WriteBool(BelongsToPageHeaderProperty, _belongsToPageHeader);
   writer.WriteBool(BelongsToPageFooterProperty, _belongsToPageFooter);
   writer.WriteBool(RequiresPostProcessingProperty, _requiresPostProcessing);
   writer.WriteBool(IsSearchableProperty, _isSearchable);
   writer.WriteBool(SplittedItemProperty, _splittedItem);
   writer.WriteBool(ContinuationProperty, _continuation);
   // DataObject's own values are written last.
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // The name length narrows the candidates and ReferenceEquals confirms the property. Case 5
   // holds the four clip values, and case 12 holds IsSearchable, SplittedItem and Continuation.
   // For example, ClipHProperty fails three tests and matches on the fourth. The extension
   // properties have no case, so they fall through to the base.
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, ClipXProperty)) return ClipX;
    if (ReferenceEquals(prop, ClipYProperty)) return ClipY;
    if (ReferenceEquals(prop, ClipWProperty)) return ClipW;
    if (ReferenceEquals(prop, ClipHProperty)) return ClipH;			break;
   case 6:
    if (ReferenceEquals(prop, ZIndexProperty)) return ZIndex;			break;
   case 7:
    if (ReferenceEquals(prop, VisibleProperty)) return Visible;			break;
   case 9:
    if (ReferenceEquals(prop, WidthInPxProperty)) return WidthInPx;			break;
   case 10:
    if (ReferenceEquals(prop, HeightInPxProperty)) return HeightInPx;			break;
   case 12:
    if (ReferenceEquals(prop, IsSearchableProperty)) return IsSearchable;
    if (ReferenceEquals(prop, SplittedItemProperty)) return SplittedItem;
    if (ReferenceEquals(prop, ContinuationProperty)) return Continuation;			break;
   case 13:
    if (ReferenceEquals(prop, PositionXInPxProperty)) return PositionXInPx;
    if (ReferenceEquals(prop, PositionYInPxProperty)) return PositionYInPx;			break;
   case 19:
    if (ReferenceEquals(prop, BelongsToPageHeaderProperty)) return BelongsToPageHeader;
    if (ReferenceEquals(prop, BelongsToPageFooterProperty)) return BelongsToPageFooter;			break;
   case 22:
    if (ReferenceEquals(prop, RequiresPostProcessingProperty)) return RequiresPostProcessing;			break;
   }
   // Reached for the extension properties and for anything this class does not declare.
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   // Uses the same dispatch as GetValue. Each assignment goes through the public setter, so equal
   // values are dropped there, and a null for any of these value-typed properties fails at its
   // cast.
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, ClipXProperty)) { ClipX = ((double)value); return; }
    if (ReferenceEquals(prop, ClipYProperty)) { ClipY = ((double)value); return; }
    if (ReferenceEquals(prop, ClipWProperty)) { ClipW = ((double)value); return; }
    if (ReferenceEquals(prop, ClipHProperty)) { ClipH = ((double)value); return; }			break;
   case 6:
    if (ReferenceEquals(prop, ZIndexProperty)) { ZIndex = ((int)value); return; }			break;
   case 7:
    if (ReferenceEquals(prop, VisibleProperty)) { Visible = ((bool)value); return; }			break;
   case 9:
    if (ReferenceEquals(prop, WidthInPxProperty)) { WidthInPx = ((double)value); return; }			break;
   case 10:
    if (ReferenceEquals(prop, HeightInPxProperty)) { HeightInPx = ((double)value); return; }			break;
   case 12:
    if (ReferenceEquals(prop, IsSearchableProperty)) { IsSearchable = ((bool)value); return; }
    if (ReferenceEquals(prop, SplittedItemProperty)) { SplittedItem = ((bool)value); return; }
    if (ReferenceEquals(prop, ContinuationProperty)) { Continuation = ((bool)value); return; }			break;
   case 13:
    if (ReferenceEquals(prop, PositionXInPxProperty)) { PositionXInPx = ((double)value); return; }
    if (ReferenceEquals(prop, PositionYInPxProperty)) { PositionYInPx = ((double)value); return; }			break;
   case 19:
    if (ReferenceEquals(prop, BelongsToPageHeaderProperty)) { BelongsToPageHeader = ((bool)value); return; }
    if (ReferenceEquals(prop, BelongsToPageFooterProperty)) { BelongsToPageFooter = ((bool)value); return; }			break;
   case 22:
    if (ReferenceEquals(prop, RequiresPostProcessingProperty)) { RequiresPostProcessing = ((bool)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  private void Initialize()
  {
   // Goes through the Visible setter, which sees false != true and stores the value through
   // DataObjectImpl.SetValue.
   this.Visible = true;
  }
  public double PositionXInPx
  {
   get { return _positionXInPx; }
   set
   {
   	// On doubles, != is true when either side is NaN, so assigning NaN again still reaches
   	// DataObjectImpl.SetValue each time.
   	if(_positionXInPx != value)
   	{
   		DataObjectImpl.SetValue(this, PositionXInPxProperty, value, null, ref _positionXInPx);
   	}
   }
  }
  public double PositionYInPx
  {
   get { return _positionYInPx; }
   set
   {
   	if(_positionYInPx != value)
   	{
   		DataObjectImpl.SetValue(this, PositionYInPxProperty, value, null, ref _positionYInPx);
   	}
   }
  }
  public double WidthInPx
  {
   get { return _widthInPx; }
   set
   {
   	if(_widthInPx != value)
   	{
   		DataObjectImpl.SetValue(this, WidthInPxProperty, value, null, ref _widthInPx);
   	}
   }
  }
  public double HeightInPx
  {
   get { return _heightInPx; }
   set
   {
   	if(_heightInPx != value)
   	{
   		DataObjectImpl.SetValue(this, HeightInPxProperty, value, null, ref _heightInPx);
   	}
   }
  }
  public int ZIndex
  {
   get { return _zIndex; }
   set
   {
   	// The z-order value is stored only when it actually changes.
   	if(_zIndex != value)
   	{
   		DataObjectImpl.SetValue(this, ZIndexProperty, value, null, ref _zIndex);
   	}
   }
  }
  public double ClipX
  {
   get { return _clipX; }
   set
   {
   	// The clip values are plain doubles and are stored independently, so nothing here ties ClipW
   	// or ClipH to the item's own size.
   	if(_clipX != value)
   	{
   		DataObjectImpl.SetValue(this, ClipXProperty, value, null, ref _clipX);
   	}
   }
  }
  public double ClipY
  {
   get { return _clipY; }
   set
   {
   	if(_clipY != value)
   	{
   		DataObjectImpl.SetValue(this, ClipYProperty, value, null, ref _clipY);
   	}
   }
  }
  public double ClipW
  {
   get { return _clipW; }
   set
   {
   	if(_clipW != value)
   	{
   		DataObjectImpl.SetValue(this, ClipWProperty, value, null, ref _clipW);
   	}
   }
  }
  public double ClipH
  {
   get { return _clipH; }
   set
   {
   	if(_clipH != value)
   	{
   		DataObjectImpl.SetValue(this, ClipHProperty, value, null, ref _clipH);
   	}
   }
  }
  public bool Visible
  {
   get { return _visible; }
   set
   {
   	// Visible is the only boolean here with a registered default of true; the setter itself treats
   	// it like the others.
   	if(_visible != value)
   	{
   		DataObjectImpl.SetValue(this, VisibleProperty, value, null, ref _visible);
   	}
   }
  }
  public bool BelongsToPageHeader
  {
   get { return _belongsToPageHeader; }
   set
   {
   	// Header and footer membership are separate flags, and nothing in this class keeps them
   	// exclusive.
   	if(_belongsToPageHeader != value)
   	{
   		DataObjectImpl.SetValue(this, BelongsToPageHeaderProperty, value, null, ref _belongsToPageHeader);
   	}
   }
  }
  public bool BelongsToPageFooter
  {
   get { return _belongsToPageFooter; }
   set
   {
   	if(_belongsToPageFooter != value)
   	{
   		DataObjectImpl.SetValue(this, BelongsToPageFooterProperty, value, null, ref _belongsToPageFooter);
   	}
   }
  }
  public bool RequiresPostProcessing
  {
   get { return _requiresPostProcessing; }
   set
   {
   	if(_requiresPostProcessing != value)
   	{
   		// Stored like every other flag, with no effect inside this class.
   		DataObjectImpl.SetValue(this, RequiresPostProcessingProperty, value, null, ref _requiresPostProcessing);
   	}
   }
  }
  public bool IsSearchable
  {
   get { return _isSearchable; }
   set
   {
   	if(_isSearchable != value)
   	{
   		DataObjectImpl.SetValue(this, IsSearchableProperty, value, null, ref _isSearchable);
   	}
   }
  }
  public bool SplittedItem
  {
   get { return _splittedItem; }
   set
   {
   	// SplittedItem and Continuation are separate flags with no link between them in this class.
   	if(_splittedItem != value)
   	{
   		DataObjectImpl.SetValue(this, SplittedItemProperty, value, null, ref _splittedItem);
   	}
   }
  }
  public bool Continuation
  {
   get { return _continuation; }
   set
   {
   	if(_continuation != value)
   	{
   		DataObjectImpl.SetValue(this, ContinuationProperty, value, null, ref _continuation);
   	}
   }
  }
  /// <summary>
  /// Backing fields for the sixteen field-backed properties; the extension properties keep their
  /// values outside these fields.
  /// </summary>
  private double _positionXInPx;
  private double _positionYInPx;
  private double _widthInPx;
  private double _heightInPx;
  private int _zIndex;
  private double _clipX;
  private double _clipY;
  private double _clipW;
  private double _clipH;
  /// <summary>
  /// Starts false until Initialize sets it during construction.
  /// </summary>
  private bool _visible;
  private bool _belongsToPageHeader;
  private bool _belongsToPageFooter;
  private bool _requiresPostProcessing;
  private bool _isSearchable;
  private bool _splittedItem;
  private bool _continuation;
 } // class ReportItem

} // namespace Synetors.Reports.Instance
