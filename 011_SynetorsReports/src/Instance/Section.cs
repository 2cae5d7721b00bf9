/*
 * Holds one rendered section of a report instance: its child report items, two heights, two flags,
 * a background colour and a link back to the definition Synetors.Reports.Section it was built
 * from. The static DataTypeInstance and the DataProperty fields describe these members to the data
 * model. GetValue, SetValue and WriteValues reach the backing fields through those descriptors,
 * and the typed setters pass changes through DataObjectImpl. Process walks the section and then
 * its items for a post-processor, and CreateNewEmptyReportItemBasedOn yields a copy with no items.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for a rendered section: the items it holds, its safe and
    /// overlapped heights, and the definition section it came from.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Section : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Type descriptor returned by GetDataType; its factory builds instances through the
  /// parameterless constructor, and LoadTypeMembers is the callback that fills its member list.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Section"
   , DataTypeKind.Value
   , typeof(Section)
   , typeof(ReportItem)
    , null
   , t => new Section()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Takes visibility and background from the definition section.
  /// </summary>
  public Section(Synetors.Reports.Section sectionDef)
  {
   // RelatedSection is assigned before sectionDef is read. A null sectionDef therefore leaves the
   // link unset and then throws a NullReferenceException at sectionDef.Visible.
   RelatedSection = sectionDef;
   Visible = sectionDef.Visible;
   Background = sectionDef.Background;
  }
  /// <summary>
  /// Exposes the definition section as the base ReportItem type by reading the backing field
  /// directly, so it is null for a section made with the parameterless constructor.
  /// </summary>
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return _relatedSection; } }
  /// <summary>
  /// Copies the section's settings through Clone and then empties Items.
  /// </summary>
  public override ReportItem CreateNewEmptyReportItemBasedOn()
  {
   // The as cast yields null if Clone returns anything other than a Section; that null is returned
   // as is rather than throwing.
   var res = this.Clone() as Section;
   // Clear goes through the Items getter, which creates the collection if the copy had none, so a
   // non-null result always ends with an empty Items collection.
   if (res != null) res.Items.Clear();
   return res;
  }
  public override void Process(IPostProcessor visitor)
  {
   // The visitor sees the section before any of its items, and each item then runs its own
   // Process, so the walk is depth-first with parents first.
   visitor.PostProcessReportItem(this);
   foreach (var item in this.Items) { item.Process(visitor); }
  }
  /// <summary>
  /// Used by the DataType factory; every field stays at its default: zero heights, both flags
  /// false, a default Color and no related section.
  /// </summary>
  public Section()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // The capacity matches the seven members added below, one for each DataProperty field, in this
   // order.
   collection.Capacity = 7;
   collection.Add(ItemsProperty);
   collection.Add(SafeHeightProperty);
   collection.Add(OverlappedHeightProperty);
   collection.Add(MeasuringRequiredProperty);
   collection.Add(HeaderAndFooterProperty);
   collection.Add(BackgroundProperty);
   collection.Add(RelatedSectionProperty);
  }
  public static readonly DataProperty ItemsProperty = DataProperty.Create(DataTypeInstance, "Items", typeof(DataCollection<ReportItem>), null, default(DataPropertyFlags));
  public static readonly DataProperty SafeHeightProperty = DataProperty.Create(DataTypeInstance, "SafeHeight", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty OverlappedHeightProperty = DataProperty.Create(DataTypeInstance, "OverlappedHeight", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty MeasuringRequiredProperty = DataProperty.Create(DataTypeInstance, "MeasuringRequired", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty HeaderAndFooterProperty = DataProperty.Create(DataTypeInstance, "HeaderAndFooter", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty RelatedSectionProperty = DataProperty.Create(DataTypeInstance, "RelatedSection", typeof(Synetors.Reports.Section), null, DataPropertyFlags.NotSetParent);
  static Section()
  {
   // The definition item is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedSectionProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Items is written only once its collection exists; every other field is always written, and
   // base.WriteValues runs last.
   if (_items != null)
   {
    writer.WriteDataObject(ItemsProperty, _items);
   }
   writer.WriteDouble(SafeHeightProperty, _safeHeight);
   writer.WriteDouble(OverlappedHeightProperty, _overlappedHeight);
   writer.WriteBool(MeasuringRequiredProperty, _measuringRequired);
   writer.WriteBool(HeaderAndFooterProperty, _headerAndFooter);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteDataObject(RelatedSectionProperty, _relatedSection);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // Dispatches on the name length first and then on reference identity, so SafeHeight and
   // Background (10 letters each) share case 10. A property that matches no case, or a name of
   // equal length on a different object, falls through to base.GetValue.
   switch (prop.Name.Length)
   {
   case 5:
    // Returning Items goes through its getter, so reading this property creates an empty
    // collection if none existed, and WriteValues will then write it.
    if (ReferenceEquals(prop, ItemsProperty)) return Items;			break;
   case 10:
    if (ReferenceEquals(prop, SafeHeightProperty)) return SafeHeight;
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;			break;
   case 14:
    if (ReferenceEquals(prop, RelatedSectionProperty)) return RelatedSection;			break;
   case 15:
    if (ReferenceEquals(prop, HeaderAndFooterProperty)) return HeaderAndFooter;			break;
   case 16:
    if (ReferenceEquals(prop, OverlappedHeightProperty)) return OverlappedHeight;			break;
   case 17:
    if (ReferenceEquals(prop, MeasuringRequiredProperty)) return MeasuringRequired;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 5:
    // Items cannot be replaced as a whole. The request is handed to
    // DataObjectImpl.ThrowCannotSetCollectionProperty, and its contents have to be changed through
    // the collection itself.
    if (ReferenceEquals(prop, ItemsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Items");			break;
   case 10:
    // The unboxing casts need the exact type, so a boxed int passed for SafeHeight throws
    // InvalidCastException instead of being converted.
    if (ReferenceEquals(prop, SafeHeightProperty)) { SafeHeight = ((double)value); return; }
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }			break;
   case 14:
    if (ReferenceEquals(prop, RelatedSectionProperty)) { RelatedSection = ((Synetors.Reports.Section)value); return; }			break;
   case 15:
    if (ReferenceEquals(prop, HeaderAndFooterProperty)) { HeaderAndFooter = ((bool)value); return; }			break;
   case 16:
    if (ReferenceEquals(prop, OverlappedHeightProperty)) { OverlappedHeight = ((double)value); return; }			break;
   case 17:
    if (ReferenceEquals(prop, MeasuringRequiredProperty)) { MeasuringRequired = ((bool)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public DataCollection<ReportItem> Items
  {
   get
   {
    // Created on first read, bound to this section and ItemsProperty, and announced once through
    // NotifyCollectionCreated; later reads return the same instance.
    if (_items == null)
    {
     _items = new DataCollection<ReportItem>(this, ItemsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ItemsProperty, _items);
    }
    return _items;
   }
  }
  public double SafeHeight
  {
   get { return _safeHeight; }
   set
   {
   	// DataObjectImpl.SetValue runs only when the value changes, so assigning an equal height does
   	// nothing. Because NaN never equals itself, assigning NaN always goes through.
   	if(_safeHeight != value)
   	{
   		DataObjectImpl.SetValue(this, SafeHeightProperty, value, null, ref _safeHeight);
   	}
   }
  }
  public double OverlappedHeight
  {
   get { return _overlappedHeight; }
   set
   {
   	if(_overlappedHeight != value)
   	{
   		DataObjectImpl.SetValue(this, OverlappedHeightProperty, value, null, ref _overlappedHeight);
   	}
   }
  }
  public bool MeasuringRequired
  {
   get { return _measuringRequired; }
   set
   {
   	if(_measuringRequired != value)
   	{
   		DataObjectImpl.SetValue(this, MeasuringRequiredProperty, value, null, ref _measuringRequired);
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
  public Color Background
  {
   get { return _background; }
   set
   {
   	// Compared with Equals, so assigning a Color that compares equal to the current one skips the
   	// update.
   	if(!Equals(_background, value))
   	{
   		DataObjectImpl.SetValue(this, BackgroundProperty, value, null, ref _background);
   	}
   }
  }
  public Synetors.Reports.Section RelatedSection
  {
   get { return _relatedSection; }
   set
   {
   	if(_relatedSection != value)
   	{
   		// This reference-typed property goes through SetDataObjectValue instead of SetValue, and
   		// its descriptor is created with DataPropertyFlags.NotSetParent.
   		DataObjectImpl.SetDataObjectValue(this, RelatedSectionProperty, value, null, ref _relatedSection);
   	}
   }
  }
  private DataCollection<ReportItem> _items;
  private double _safeHeight;
  private double _overlappedHeight;
  private bool _measuringRequired;
  private bool _headerAndFooter;
  private Color _background;
  private Synetors.Reports.Section _relatedSection;
 } // class Section

} // namespace Synetors.Reports.Instance
