using System;
using System.CodeDom.Compiler;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The report definition: its sections, groups, data sources, parameters and page settings.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Report : ReportItem, IDataRegion, ILocalizableItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Report"
   , DataTypeKind.Regular
   , typeof(Report)
   , typeof(ReportItem)
   , null
   , t => new Report()
   , LoadTypeMembers
   , null);
  public Report()
  {
   this.PageSettings = new PageSettings();
   this.DesignTimeSettings = new DesignTimeSettings();
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 13;
   collection.Add(SectionsProperty);
   collection.Add(GroupsProperty);
   collection.Add(DataSourcesProperty);
   collection.Add(DataSourceNameProperty);
   collection.Add(ParametersProperty);
   collection.Add(PageSettingsProperty);
   collection.Add(DesignTimeSettingsProperty);
   collection.Add(EmbeddedImagesProperty);
   collection.Add(FiltersProperty);
   collection.Add(SortExpressionsProperty);
   collection.Add(NoRowsMessageProperty);
   collection.Add(LanguageProperty);
   collection.Add(CalendarProperty);
  }
  public static readonly DataProperty SectionsProperty = DataProperty.Create(DataTypeInstance, "Sections", typeof(DataCollection<Section>), null, DataPropertyFlags.None);
  public static readonly DataProperty GroupsProperty = DataProperty.Create(DataTypeInstance, "Groups", typeof(DataCollection<Group>), null, DataPropertyFlags.None);
  public static readonly DataProperty DataSourcesProperty = DataProperty.Create(DataTypeInstance, "DataSources", typeof(DataCollection<DataSource>), null, DataPropertyFlags.None);
  public static readonly DataProperty DataSourceNameProperty = DataProperty.Create(DataTypeInstance, "DataSourceName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ParametersProperty = DataProperty.Create(DataTypeInstance, "Parameters", typeof(DataCollection<Parameter>), null, DataPropertyFlags.None);
  public static readonly DataProperty PageSettingsProperty = DataProperty.Create(DataTypeInstance, "PageSettings", typeof(PageSettings), null, DataPropertyFlags.None);
  public static readonly DataProperty DesignTimeSettingsProperty = DataProperty.Create(DataTypeInstance, "DesignTimeSettings", typeof(DesignTimeSettings), null, DataPropertyFlags.None);
  public static readonly DataProperty EmbeddedImagesProperty = DataProperty.Create(DataTypeInstance, "EmbeddedImages", typeof(DataCollection<EmbeddedImage>), null, DataPropertyFlags.None);
  public static readonly DataProperty FiltersProperty = DataProperty.Create(DataTypeInstance, "Filters", typeof(DataCollection<Filter>), null, DataPropertyFlags.None);
  public static readonly DataProperty SortExpressionsProperty = DataProperty.Create(DataTypeInstance, "SortExpressions", typeof(DataCollection<SortExpression>), null, DataPropertyFlags.None);
  public static readonly DataProperty NoRowsMessageProperty = DataProperty.Create(DataTypeInstance, "NoRowsMessage", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty LanguageProperty = DataProperty.Create(DataTypeInstance, "Language", LanguageDataType.Instance, new Language(string.Empty), DataPropertyFlags.None);
  public static readonly DataProperty CalendarProperty = DataProperty.Create(DataTypeInstance, "Calendar", CalendarTypeDataType.Instance, default(CalendarType), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   if (_sections != null)
   {
    writer.WriteDataObject(SectionsProperty, _sections);
   }
   if (_groups != null)
   {
    writer.WriteDataObject(GroupsProperty, _groups);
   }
   if (_dataSources != null)
   {
    writer.WriteDataObject(DataSourcesProperty, _dataSources);
   }
   writer.WriteString(DataSourceNameProperty, _dataSourceName);
   if (_parameters != null)
   {
    writer.WriteDataObject(ParametersProperty, _parameters);
   }
   if (_pageSettings != null)
   {
    writer.WriteDataObject(PageSettingsProperty, _pageSettings);
   }
   if (_designTimeSettings != null)
   {
    writer.WriteDataObject(DesignTimeSettingsProperty, _designTimeSettings);
   }
   if (_embeddedImages != null)
   {
    writer.WriteDataObject(EmbeddedImagesProperty, _embeddedImages);
   }
   if (_filters != null)
   {
    writer.WriteDataObject(FiltersProperty, _filters);
   }
   if (_sortExpressions != null)
   {
    writer.WriteDataObject(SortExpressionsProperty, _sortExpressions);
   }
   writer.WriteString(NoRowsMessageProperty, _noRowsMessage);
   writer.WriteObject(LanguageProperty, _language);
   writer.WriteEnum(CalendarProperty, (int)_calendar, false);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, GroupsProperty)) return Groups;
    break;
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) return Filters;
    break;
   case 8:
    if (ReferenceEquals(prop, SectionsProperty)) return Sections;
    if (ReferenceEquals(prop, LanguageProperty)) return Language;
    if (ReferenceEquals(prop, CalendarProperty)) return Calendar;
    break;
   case 10:
    if (ReferenceEquals(prop, ParametersProperty)) return Parameters;
    break;
   case 11:
    if (ReferenceEquals(prop, DataSourcesProperty)) return DataSources;
    break;
   case 12:
    if (ReferenceEquals(prop, PageSettingsProperty)) return PageSettings;
    break;
   case 13:
    if (ReferenceEquals(prop, NoRowsMessageProperty)) return NoRowsMessage;
    break;
   case 14:
    if (ReferenceEquals(prop, DataSourceNameProperty)) return DataSourceName;
    if (ReferenceEquals(prop, EmbeddedImagesProperty)) return EmbeddedImages;
    break;
   case 15:
    if (ReferenceEquals(prop, SortExpressionsProperty)) return SortExpressions;
    break;
   case 18:
    if (ReferenceEquals(prop, DesignTimeSettingsProperty)) return DesignTimeSettings;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, GroupsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Groups");
    break;
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Filters");
    break;
   case 8:
    if (ReferenceEquals(prop, SectionsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Sections");
    if (ReferenceEquals(prop, LanguageProperty)) { Language = ((Language)value); return; }
    if (ReferenceEquals(prop, CalendarProperty)) { Calendar = ((CalendarType)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, ParametersProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Parameters");
    break;
   case 11:
    if (ReferenceEquals(prop, DataSourcesProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("DataSources");
    break;
   case 12:
    if (ReferenceEquals(prop, PageSettingsProperty)) { PageSettings = ((PageSettings)value); return; }
    break;
   case 13:
    if (ReferenceEquals(prop, NoRowsMessageProperty)) { NoRowsMessage = ((string)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, DataSourceNameProperty)) { DataSourceName = ((string)value); return; }
    if (ReferenceEquals(prop, EmbeddedImagesProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("EmbeddedImages");
    break;
   case 15:
    if (ReferenceEquals(prop, SortExpressionsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("SortExpressions");
    break;
   case 18:
    if (ReferenceEquals(prop, DesignTimeSettingsProperty)) { DesignTimeSettings = ((DesignTimeSettings)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public DataCollection<Section> Sections
  {
   get
   {
    if (_sections == null)
    {
     _sections = new DataCollection<Section>(this, SectionsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, SectionsProperty, _sections);
    }
    return _sections;
   }
  }

  public DataCollection<Group> Groups
  {
   get
   {
    if (_groups == null)
    {
     _groups = new DataCollection<Group>(this, GroupsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, GroupsProperty, _groups);
    }
    return _groups;
   }
  }

  public DataCollection<DataSource> DataSources
  {
   get
   {
    if (_dataSources == null)
    {
     _dataSources = new DataCollection<DataSource>(this, DataSourcesProperty);
     DataObjectImpl.NotifyCollectionCreated(this, DataSourcesProperty, _dataSources);
    }
    return _dataSources;
   }
  }

  public string DataSourceName
  {
   get { return _dataSourceName; }
   set
   {
    if (_dataSourceName != value)
    {
     DataObjectImpl.SetValue(this, DataSourceNameProperty, value, null, ref _dataSourceName);
    }
   }
  }

  public DataCollection<Parameter> Parameters
  {
   get
   {
    if (_parameters == null)
    {
     _parameters = new DataCollection<Parameter>(this, ParametersProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ParametersProperty, _parameters);
    }
    return _parameters;
   }
  }

  public PageSettings PageSettings
  {
   get { return _pageSettings; }
   set
   {
    if (_pageSettings != value)
    {
     DataObjectImpl.SetValue(this, PageSettingsProperty, value, null, ref _pageSettings);
    }
   }
  }

  public DesignTimeSettings DesignTimeSettings
  {
   get { return _designTimeSettings; }
   set
   {
    if (_designTimeSettings != value)
    {
     DataObjectImpl.SetValue(this, DesignTimeSettingsProperty, value, null, ref _designTimeSettings);
    }
   }
  }

  public DataCollection<EmbeddedImage> EmbeddedImages
  {
   get
   {
    if (_embeddedImages == null)
    {
     _embeddedImages = new DataCollection<EmbeddedImage>(this, EmbeddedImagesProperty);
     DataObjectImpl.NotifyCollectionCreated(this, EmbeddedImagesProperty, _embeddedImages);
    }
    return _embeddedImages;
   }
  }

  public DataCollection<Filter> Filters
  {
   get
   {
    if (_filters == null)
    {
     _filters = new DataCollection<Filter>(this, FiltersProperty);
     DataObjectImpl.NotifyCollectionCreated(this, FiltersProperty, _filters);
    }
    return _filters;
   }
  }

  public DataCollection<SortExpression> SortExpressions
  {
   get
   {
    if (_sortExpressions == null)
    {
     _sortExpressions = new DataCollection<SortExpression>(this, SortExpressionsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, SortExpressionsProperty, _sortExpressions);
    }
    return _sortExpressions;
   }
  }

  public string NoRowsMessage
  {
   get { return _noRowsMessage; }
   set
   {
    if (_noRowsMessage != value)
    {
     DataObjectImpl.SetValue(this, NoRowsMessageProperty, value, null, ref _noRowsMessage);
    }
   }
  }

  public Language Language
  {
   get { return _language; }
   set
   {
    if (!Equals(_language, value))
    {
     DataObjectImpl.SetValue(this, LanguageProperty, value, null, ref _language);
    }
   }
  }

  public CalendarType Calendar
  {
   get { return _calendar; }
   set
   {
    if (_calendar != value)
    {
     DataObjectImpl.SetValue(this, CalendarProperty, value, null, ref _calendar);
    }
   }
  }

  private DataCollection<Section> _sections;
  private DataCollection<Group> _groups;
  private DataCollection<DataSource> _dataSources;
  private string _dataSourceName = string.Empty;
  private DataCollection<Parameter> _parameters;
  private PageSettings _pageSettings;
  private DesignTimeSettings _designTimeSettings;
  private DataCollection<EmbeddedImage> _embeddedImages;
  private DataCollection<Filter> _filters;
  private DataCollection<SortExpression> _sortExpressions;
  private string _noRowsMessage = string.Empty;
  private Language _language = new Language(string.Empty);
  private CalendarType _calendar;

  /// <summary>
  /// The margins of the page, as the page settings hold them; null when the report has no page
  /// settings.
  /// </summary>
  public Margin Margin
  {
   get { return this.PageSettings == null ? null : this.PageSettings.Margin; }
  }
  /// <summary>
  /// Set while the report runs; not saved with the definition.
  /// </summary>
  public bool InvoiceMode { get; set; }
  /// <summary>
  /// The data region is the item itself.
  /// </summary>
  public ReportItem ReportItem { get { return this; } set { } }
  protected override System.Collections.IEnumerable GetChildren()
  {
   return this.Sections;
  }
  /// <summary>
  /// False when a section is wider than the printable width of the page, that is the oriented
  /// page width less the left and right margins.
  /// </summary>
  public bool ValidateSectionsSize()
  {
   if (this.PageSettings == null || this.PageSettings.PaperSize == null) return true;
   double available = this.PageSettings.OrientedWidth.InPixels;
   if (this.PageSettings.Margin != null)
   {
    available -= this.PageSettings.Margin.Left.InPixels + this.PageSettings.Margin.Right.InPixels;
   }
   return this.Sections.All(section => section.Width.InPixels <= available
    || Measure.EqualsTolerance(section.Width, new Measure(available, Unit.Pixels)));
  }
 } // class Report

} // namespace Synetors.Reports
