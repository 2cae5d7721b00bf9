/*
 * Holds one rendered page: the sections placed on it in order, its number and its row and column
 * among the pages, a HeaderAndFooter flag, and the page settings it was laid out with. Process
 * hands the page to a post-processor and then each section in collection order. The Sections
 * collection is created on first read and cannot be replaced through SetValue. The other members
 * follow the usual pattern of skipping unchanged values and storing through DataObjectImpl.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for a rendered page: its sections in order, its number and place
    /// in the grid of pages, and the page settings it was laid out with.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Page : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Sits above the DataProperty fields, so it already exists when they are created.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Page"
   , DataTypeKind.Value
   , typeof(Page)
   , typeof(ReportItem)
    , null
   , t => new Page()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Only the settings are taken here; number, row and column stay 0 until they are set. Page does
  /// not override RelatedReportItem, so Bindings gives null and DefinitionRect gives Rect.Empty.
  /// </summary>
  public Page(PageSettings pageSettings)
  {
   PageSettings = pageSettings;
  }
  /// <summary>
  /// The page is post-processed before its sections.
  /// </summary>
  public override void Process(IPostProcessor visitor)
  {
   visitor.PostProcessReportItem(this);
   // Reading Sections creates an empty collection when the page has none, and the loop then does
   // nothing.
   foreach (var section in this.Sections) { section.Process(visitor); }
  }
  public Page()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // Capacity 6 matches the six members added.
   collection.Capacity = 6;
   collection.Add(SectionsProperty);
   collection.Add(PageNumberProperty);
   collection.Add(PageRowProperty);
   collection.Add(PageColumnProperty);
   collection.Add(HeaderAndFooterProperty);
   collection.Add(PageSettingsProperty);
  }
  /// <summary>
  /// The default is null because the collection comes from the Sections getter, not from a stored
  /// default.
  /// </summary>
  public static readonly DataProperty SectionsProperty = DataProperty.Create(DataTypeInstance, "Sections", typeof(DataCollection<Section>), null, default(DataPropertyFlags));
  public static readonly DataProperty PageNumberProperty = DataProperty.Create(DataTypeInstance, "PageNumber", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty PageRowProperty = DataProperty.Create(DataTypeInstance, "PageRow", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty PageColumnProperty = DataProperty.Create(DataTypeInstance, "PageColumn", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty HeaderAndFooterProperty = DataProperty.Create(DataTypeInstance, "HeaderAndFooter", typeof(bool), false, default(DataPropertyFlags));
  /// <summary>
  /// Flagged NotSetParent, unlike the other five members.
  /// </summary>
  public static readonly DataProperty PageSettingsProperty = DataProperty.Create(DataTypeInstance, "PageSettings", typeof(PageSettings), null, DataPropertyFlags.NotSetParent);
  static Page()
  {
   // The page settings are the report's own, so a copy points at the same ones.
   DataObjectImpl.AddMetadata(PageSettingsProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Skipped while the collection has never been created, so a page whose Sections was never read
   // writes no Sections entry.
   if (_sections != null)
   {
    writer.WriteDataObject(SectionsProperty, _sections);
   }
   // Numbers and the flag are written even when they are 0 or false.
   writer.WriteInt(PageNumberProperty, _pageNumber);
   writer.WriteInt(PageRowProperty, _pageRow);
   writer.WriteInt(PageColumnProperty, _pageColumn);
   writer.WriteBool(HeaderAndFooterProperty, _headerAndFooter);
   writer.WriteDataObject(PageSettingsProperty, _pageSettings);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // The name length narrows the candidates and identity picks the property; PageNumber and
   // PageColumn share length 10. Reading Sections through here creates the collection if needed.
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, PageRowProperty)) return PageRow;			break;
   case 8:
    if (ReferenceEquals(prop, SectionsProperty)) return Sections;			break;
   case 10:
    if (ReferenceEquals(prop, PageNumberProperty)) return PageNumber;
    if (ReferenceEquals(prop, PageColumnProperty)) return PageColumn;			break;
   case 12:
    if (ReferenceEquals(prop, PageSettingsProperty)) return PageSettings;			break;
   case 15:
    if (ReferenceEquals(prop, HeaderAndFooterProperty)) return HeaderAndFooter;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 7:
    if (ReferenceEquals(prop, PageRowProperty)) { PageRow = ((int)value); return; }			break;
   case 8:
    // The collection cannot be replaced, and ThrowCannotSetCollectionProperty reports that for
    // Sections. Its contents change through the collection itself.
    if (ReferenceEquals(prop, SectionsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Sections");			break;
   case 10:
    if (ReferenceEquals(prop, PageNumberProperty)) { PageNumber = ((int)value); return; }
    if (ReferenceEquals(prop, PageColumnProperty)) { PageColumn = ((int)value); return; }			break;
   case 12:
    if (ReferenceEquals(prop, PageSettingsProperty)) { PageSettings = ((PageSettings)value); return; }			break;
   case 15:
    if (ReferenceEquals(prop, HeaderAndFooterProperty)) { HeaderAndFooter = ((bool)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public DataCollection<Section> Sections
  {
   get
   {
    // Created lazily with this page and SectionsProperty as its owner. NotifyCollectionCreated
    // runs only on creation, never on later reads.
    if (_sections == null)
    {
     _sections = new DataCollection<Section>(this, SectionsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, SectionsProperty, _sections);
    }
    return _sections;
   }
  }
  public int PageNumber
  {
   get { return _pageNumber; }
   set
   {
   	if(_pageNumber != value)
   	{
   		DataObjectImpl.SetValue(this, PageNumberProperty, value, null, ref _pageNumber);
   	}
   }
  }
  public int PageRow
  {
   get { return _pageRow; }
   set
   {
   	if(_pageRow != value)
   	{
   		DataObjectImpl.SetValue(this, PageRowProperty, value, null, ref _pageRow);
   	}
   }
  }
  public int PageColumn
  {
   get { return _pageColumn; }
   set
   {
   	if(_pageColumn != value)
   	{
   		DataObjectImpl.SetValue(this, PageColumnProperty, value, null, ref _pageColumn);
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
  public PageSettings PageSettings
  {
   get { return _pageSettings; }
   set
   {
   	if(_pageSettings != value)
   	{
   		// Stored with SetDataObjectValue rather than SetValue.
   		DataObjectImpl.SetDataObjectValue(this, PageSettingsProperty, value, null, ref _pageSettings);
   	}
   }
  }
  private DataCollection<Section> _sections;
  private int _pageNumber;
  private int _pageRow;
  private int _pageColumn;
  private bool _headerAndFooter;
  private PageSettings _pageSettings;
 } // class Page

} // namespace Synetors.Reports.Instance
