/*
 * Holds one rendered table of a report instance: its records, the widths of its columns and
 * heights of its rows, a column count, border and grid line styling, and a link to the definition
 * Synetors.Reports.Table. The constructor that takes a definition copies its visibility and four
 * style values, and all other fields start at their defaults. The static descriptors let GetValue,
 * SetValue and WriteValues reach each backing field by DataProperty, and the three collections are
 * created lazily on first read. Process hands the table and then its records to a post-processor,
 * and CreateNewEmptyReportItemBasedOn gives a copy without records.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for a rendered table: its records, the column widths and row
    /// heights in pixels, and the border and grid line styles.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Table : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Type descriptor returned by GetDataType; its factory uses the parameterless constructor, and
  /// LoadTypeMembers fills its member list.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Table"
   , DataTypeKind.Value
   , typeof(Table)
   , typeof(ReportItem)
    , null
   , t => new Table()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Takes visibility, border and grid line styles from the definition table.
  /// </summary>
  public Table(Synetors.Reports.Table tableDef)
  {
   // The definition link is set first. A null tableDef leaves it unset and then throws a
   // NullReferenceException at tableDef.Visible. ColumnWidths, RowHeights and ColumnsCount are not
   // copied here and start empty or zero.
   RelatedTabular = tableDef;
   Visible = tableDef.Visible;
   BorderColor = tableDef.BorderColor;
   BorderThickness = tableDef.BorderThickness;
   GridLinesColor = tableDef.GridLinesColor;
   GridLinesThickness = tableDef.GridLinesThickness;
  }
  /// <summary>
  /// Returns the backing field as the base ReportItem type; it is null for a table built with the
  /// parameterless constructor.
  /// </summary>
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return _relatedTabular; } }
  /// <summary>
  /// Copies the table's settings through Clone and then empties Records.
  /// </summary>
  public override ReportItem CreateNewEmptyReportItemBasedOn()
  {
   // If Clone returns anything other than a Table, the as cast gives null, and that null is
   // returned without an error.
   var res = this.Clone() as Table;
   // Only Records is emptied. Whatever ColumnWidths, RowHeights, ColumnsCount and the styles hold
   // after Clone stays in the copy.
   if (res != null) res.Records.Clear();
   return res;
  }
  public override void Process(IPostProcessor visitor)
  {
   // The table is visited before its records, and each TableRecord runs its own Process in
   // collection order. ColumnWidths and RowHeights are plain numbers and are not visited.
   visitor.PostProcessReportItem(this);
   foreach (var record in this.Records) { record.Process(visitor); }
  }
  /// <summary>
  /// Used by the DataType factory: no records, no widths or heights, a column count of zero,
  /// default colours, thicknesses and measure, and no related table.
  /// </summary>
  public Table()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // The capacity matches the nine members added below, one for each DataProperty field.
   collection.Capacity = 9;
   collection.Add(RecordsProperty);
   collection.Add(ColumnWidthsProperty);
   collection.Add(RowHeightsProperty);
   collection.Add(ColumnsCountProperty);
   collection.Add(BorderColorProperty);
   collection.Add(BorderThicknessProperty);
   collection.Add(GridLinesColorProperty);
   collection.Add(GridLinesThicknessProperty);
   collection.Add(RelatedTabularProperty);
  }
  /// <summary>
  /// Nothing in this class keeps ColumnsCount in step with ColumnWidths.Count, or RowHeights with
  /// Records.Count; whoever fills the table has to keep them consistent.
  /// </summary>
  public static readonly DataProperty RecordsProperty = DataProperty.Create(DataTypeInstance, "Records", typeof(DataCollection<TableRecord>), null, default(DataPropertyFlags));
  public static readonly DataProperty ColumnWidthsProperty = DataProperty.Create(DataTypeInstance, "ColumnWidths", typeof(DataCollection<double>), null, default(DataPropertyFlags));
  public static readonly DataProperty RowHeightsProperty = DataProperty.Create(DataTypeInstance, "RowHeights", typeof(DataCollection<double>), null, default(DataPropertyFlags));
  public static readonly DataProperty ColumnsCountProperty = DataProperty.Create(DataTypeInstance, "ColumnsCount", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty BorderColorProperty = DataProperty.Create(DataTypeInstance, "BorderColor", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty BorderThicknessProperty = DataProperty.Create(DataTypeInstance, "BorderThickness", typeof(Thickness), default(Thickness), default(DataPropertyFlags));
  public static readonly DataProperty GridLinesColorProperty = DataProperty.Create(DataTypeInstance, "GridLinesColor", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty GridLinesThicknessProperty = DataProperty.Create(DataTypeInstance, "GridLinesThickness", MeasureDataType.Instance, new Measure(), default(DataPropertyFlags));
  public static readonly DataProperty RelatedTabularProperty = DataProperty.Create(DataTypeInstance, "RelatedTabular", typeof(Synetors.Reports.Table), null, DataPropertyFlags.NotSetParent);
  static Table()
  {
   // The definition item is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedTabularProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Each of the three collections is written only once it exists, while the scalar and style
   // fields are always written, with base.WriteValues last.
   if (_records != null)
   {
    writer.WriteDataObject(RecordsProperty, _records);
   }
   if (_columnWidths != null)
   {
    writer.WriteDataObject(ColumnWidthsProperty, _columnWidths);
   }
   if (_rowHeights != null)
   {
    writer.WriteDataObject(RowHeightsProperty, _rowHeights);
   }
   writer.WriteInt(ColumnsCountProperty, _columnsCount);
   writer.WriteObject(BorderColorProperty, _borderColor);
   writer.WriteObject(BorderThicknessProperty, _borderThickness);
   writer.WriteObject(GridLinesColorProperty, _gridLinesColor);
   writer.WriteObject(GridLinesThicknessProperty, _gridLinesThickness);
   writer.WriteDataObject(RelatedTabularProperty, _relatedTabular);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // Dispatches on the name length and then on reference identity. For example, ColumnWidths and
   // ColumnsCount both have 12 letters and share case 12, and GridLinesColor and RelatedTabular
   // both have 14. Anything unmatched falls through to base.GetValue.
   switch (prop.Name.Length)
   {
   case 7:
    // Reading a collection property through its getter creates it if missing, so after this call
    // WriteValues will write an empty collection that it would otherwise skip.
    if (ReferenceEquals(prop, RecordsProperty)) return Records;			break;
   case 10:
    if (ReferenceEquals(prop, RowHeightsProperty)) return RowHeights;			break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) return BorderColor;			break;
   case 12:
    if (ReferenceEquals(prop, ColumnWidthsProperty)) return ColumnWidths;
    if (ReferenceEquals(prop, ColumnsCountProperty)) return ColumnsCount;			break;
   case 14:
    if (ReferenceEquals(prop, GridLinesColorProperty)) return GridLinesColor;
    if (ReferenceEquals(prop, RelatedTabularProperty)) return RelatedTabular;			break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) return BorderThickness;			break;
   case 18:
    if (ReferenceEquals(prop, GridLinesThicknessProperty)) return GridLinesThickness;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 7:
    // Records, RowHeights and ColumnWidths cannot be replaced as a whole; such requests go to
    // DataObjectImpl.ThrowCannotSetCollectionProperty, and their contents are changed through the
    // collections.
    if (ReferenceEquals(prop, RecordsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Records");			break;
   case 10:
    if (ReferenceEquals(prop, RowHeightsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("RowHeights");			break;
   case 11:
    // The unboxing casts need the exact type, so a boxed long passed for ColumnsCount, for
    // example, throws InvalidCastException.
    if (ReferenceEquals(prop, BorderColorProperty)) { BorderColor = ((Color)value); return; }			break;
   case 12:
    if (ReferenceEquals(prop, ColumnWidthsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("ColumnWidths");
    if (ReferenceEquals(prop, ColumnsCountProperty)) { ColumnsCount = ((int)value); return; }			break;
   case 14:
    if (ReferenceEquals(prop, GridLinesColorProperty)) { GridLinesColor = ((Color)value); return; }
    if (ReferenceEquals(prop, RelatedTabularProperty)) { RelatedTabular = ((Synetors.Reports.Table)value); return; }			break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) { BorderThickness = ((Thickness)value); return; }			break;
   case 18:
    if (ReferenceEquals(prop, GridLinesThicknessProperty)) { GridLinesThickness = ((Measure)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public DataCollection<TableRecord> Records
  {
   get
   {
    // Created on first read, bound to this table and its DataProperty, and announced once through
    // NotifyCollectionCreated; ColumnWidths and RowHeights follow the same pattern.
    if (_records == null)
    {
     _records = new DataCollection<TableRecord>(this, RecordsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, RecordsProperty, _records);
    }
    return _records;
   }
  }
  public DataCollection<double> ColumnWidths
  {
   get
   {
    if (_columnWidths == null)
    {
     _columnWidths = new DataCollection<double>(this, ColumnWidthsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ColumnWidthsProperty, _columnWidths);
    }
    return _columnWidths;
   }
  }
  public DataCollection<double> RowHeights
  {
   get
   {
    if (_rowHeights == null)
    {
     _rowHeights = new DataCollection<double>(this, RowHeightsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, RowHeightsProperty, _rowHeights);
    }
    return _rowHeights;
   }
  }
  public int ColumnsCount
  {
   get { return _columnsCount; }
   set
   {
   	// DataObjectImpl.SetValue runs only when the count changes, so assigning the current value
   	// does nothing.
   	if(_columnsCount != value)
   	{
   		DataObjectImpl.SetValue(this, ColumnsCountProperty, value, null, ref _columnsCount);
   	}
   }
  }
  public Color BorderColor
  {
   get { return _borderColor; }
   set
   {
   	// The Color and Thickness setters compare with Equals, so an equal value skips the update.
   	if(!Equals(_borderColor, value))
   	{
   		DataObjectImpl.SetValue(this, BorderColorProperty, value, null, ref _borderColor);
   	}
   }
  }
  public Thickness BorderThickness
  {
   get { return _borderThickness; }
   set
   {
   	if(!Equals(_borderThickness, value))
   	{
   		DataObjectImpl.SetValue(this, BorderThicknessProperty, value, null, ref _borderThickness);
   	}
   }
  }
  public Color GridLinesColor
  {
   get { return _gridLinesColor; }
   set
   {
   	if(!Equals(_gridLinesColor, value))
   	{
   		DataObjectImpl.SetValue(this, GridLinesColorProperty, value, null, ref _gridLinesColor);
   	}
   }
  }
  public Measure GridLinesThickness
  {
   get { return _gridLinesThickness; }
   set
   {
   	// Measure is compared with its != operator here, not with Equals as for the other style
   	// values.
   	if(_gridLinesThickness != value)
   	{
   		DataObjectImpl.SetValue(this, GridLinesThicknessProperty, value, null, ref _gridLinesThickness);
   	}
   }
  }
  public Synetors.Reports.Table RelatedTabular
  {
   get { return _relatedTabular; }
   set
   {
   	if(_relatedTabular != value)
   	{
   		// The definition reference goes through SetDataObjectValue, and its descriptor carries
   		// DataPropertyFlags.NotSetParent; the static constructor also makes clones share this
   		// reference.
   		DataObjectImpl.SetDataObjectValue(this, RelatedTabularProperty, value, null, ref _relatedTabular);
   	}
   }
  }
  private DataCollection<TableRecord> _records;
  private DataCollection<double> _columnWidths;
  private DataCollection<double> _rowHeights;
  private int _columnsCount;
  private Color _borderColor;
  private Thickness _borderThickness;
  private Color _gridLinesColor;
  private Measure _gridLinesThickness;
  private Synetors.Reports.Table _relatedTabular;
 } // class Table

} // namespace Synetors.Reports.Instance
