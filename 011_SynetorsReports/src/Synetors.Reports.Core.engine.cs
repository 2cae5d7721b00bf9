using System.Linq;

namespace Synetors.Reports {
    #region Synetors.Reports.TabularColumns
    
    
    /// <summary>
    /// holds all the column definitions and outline groups on the table columns
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
    internal class TabularColumns : Synetors.Models.Data.DataObject {
        
        public static readonly Synetors.Models.Data.DataType DataTypeInstance;
        
        public static readonly Synetors.Models.Data.DataProperty GroupsProperty;
        
        private readonly System.Collections.Generic.IEnumerable<string> _possibleProperties = new string[] {
                "Left",
                "Top",
                "Width",
                "Height"
            };
        
        public static readonly Synetors.Models.Data.DataProperty ItemsProperty;
        
        private Synetors.Models.Data.DataCollection<Group> _groups;
        
        private Synetors.Models.Data.DataCollection<TabularColumn> _items;
        
        protected override void SetParent(Synetors.Models.Data.DataObject parent, Synetors.Models.Data.DataProperty property) {
            base.SetParent(parent, property);
            this.Table = parent as Table;
            if (this.Table != null) {
                this.Table.PropertyChanged += OnTablePropertyChanged;
            }
        }
        
        private void OnTablePropertyChanged(object sender, Synetors.Models.Data.DataPropertyChangedEventArgs e) {
            if (_possibleProperties.Contains(e.Property.Name)) {
                this.Raise(Synetors.Models.Data.DataObject.PropertyChangedEvent, new Synetors.Models.Data.DataPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue));
            }
        }
        
        public Table Table {
            get;
            set;
        }
        
        static TabularColumns() {
            DataTypeInstance = new Synetors.Models.Data.DataType("Synetors.Reports", "TabularColumns", Synetors.Models.Data.DataTypeKind.Object, typeof(TabularColumns), typeof(Synetors.Models.Data.DataObject), null, ((t) => {
                return new TabularColumns();
            }), LoadTypeMembers, null);
            GroupsProperty = Synetors.Models.Data.DataProperty.Create(DataTypeInstance, "Groups", typeof(Synetors.Models.Data.DataCollection<Group>), null, Synetors.Models.Data.DataPropertyFlags.None);
            ItemsProperty = Synetors.Models.Data.DataProperty.Create(DataTypeInstance, "Items", typeof(Synetors.Models.Data.DataCollection<TabularColumn>), null, Synetors.Models.Data.DataPropertyFlags.None);
            Synetors.Models.Data.DataObjectImpl.SetMetadataCapacity(DataTypeInstance, 1);
            Synetors.Models.Data.Serialization.SerializationMetadata serializationMetadata = new Synetors.Models.Data.Serialization.SerializationMetadata();
            serializationMetadata.Content = "Items";
            Synetors.Models.Data.DataObjectImpl.AddMetadata(DataTypeInstance, serializationMetadata);
        }
        
        public TabularColumns() {
        }
        
        private static void LoadTypeMembers(Synetors.Models.Data.DataType type, Synetors.Models.Data.DataCollection<Synetors.Models.Data.DataMember> collection) {
            collection.Capacity = 2;
            collection.Add(GroupsProperty);
            collection.Add(ItemsProperty);
        }
        
        public override Synetors.Models.Data.DataType GetDataType() {
            return DataTypeInstance;
        }
        
        /// <summary>
        /// Writes serialization information for properties to the provided <see cref="T:Synetors.Models.Data.Serialization.IDataPropertyWriter"/>.
        /// </summary>
        /// <param name="writer">The data writer.</param>
        protected override void WriteValues(Synetors.Models.Data.Serialization.IDataPropertyWriter writer) {
            if ((_groups != null)) {
                writer.WriteDataObject(GroupsProperty, _groups);
            }
            if ((_items != null)) {
                writer.WriteDataObject(ItemsProperty, _items);
            }
            base.WriteValues(writer);
        }
        
        /// <summary>
        ///  Returns the current value of the given property.
        /// </summary>
        /// <param name="prop">The property whose value should be retrieved</param>
        /// <param name="createDefaultInstance">Whether to create a default instance if the property has not been set.</param>
        /// <returns>The current value of the given property.</returns>
        protected override object GetValue(Synetors.Models.Data.DataProperty prop, bool createDefaultInstance) {
            switch (((Synetors.Models.Data.DataMember)(prop)).Name.Length) {
                case 5:
                    if ((prop == ItemsProperty)) {
                        return this.Items;
                    }
                    break;
                case 6:
                    if ((prop == GroupsProperty)) {
                        return this.Groups;
                    }
                    break;
            }
            return base.GetValue(prop, createDefaultInstance);
        }
        
        /// <summary>
        ///  Sets the value of the given property.
        /// </summary>
        /// <param name="prop">The property whose value should be set</param>
        /// <param name="value">The value to set to the property.</param>
        /// <exception cref="T:System.InvalidOperationException">If the property is read-only.</exception>
        protected override void SetValue(Synetors.Models.Data.DataProperty prop, object value) {
            switch (((Synetors.Models.Data.DataMember)(prop)).Name.Length) {
                case 5:
                    if ((prop == ItemsProperty)) {
                        Synetors.Models.Data.DataObjectImpl.ThrowCannotSetCollectionProperty("Items");
                    }
                    break;
                case 6:
                    if ((prop == GroupsProperty)) {
                        Synetors.Models.Data.DataObjectImpl.ThrowCannotSetCollectionProperty("Groups");
                    }
                    break;
            }
            base.SetValue(prop, value);
        }
        
        public Synetors.Models.Data.DataCollection<Group> Groups {
            get {
                if ((_groups == null)) {
                    _groups = new Synetors.Models.Data.DataCollection<Group>(this, GroupsProperty);
                    Synetors.Models.Data.DataObjectImpl.NotifyCollectionCreated(this, GroupsProperty, _groups);
                }
                return _groups;
            }
        }
        
        public Synetors.Models.Data.DataCollection<TabularColumn> Items {
            get {
                if ((_items == null)) {
                    _items = new Synetors.Models.Data.DataCollection<TabularColumn>(this, ItemsProperty);
                    Synetors.Models.Data.DataObjectImpl.NotifyCollectionCreated(this, ItemsProperty, _items);
                }
                return _items;
            }
        }
    }
    #endregion Synetors.Reports.TabularColumns
    
    #region Synetors.Reports.TabularRows
    
    
    /// <summary>
    /// holds all the row definitions for the table and the outline groups that exist for the rows
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
    internal class TabularRows : Synetors.Models.Data.DataObject {
        
        public static readonly Synetors.Models.Data.DataType DataTypeInstance;
        
        public static readonly Synetors.Models.Data.DataProperty GroupsProperty;
        
        private readonly System.Collections.Generic.IEnumerable<string> _possibleProperties = new string[] {
                "Left",
                "Top",
                "Width",
                "Height"
            };
        
        public static readonly Synetors.Models.Data.DataProperty ItemsProperty;
        
        private Synetors.Models.Data.DataCollection<Group> _groups;
        
        private Synetors.Models.Data.DataCollection<TabularRow> _items;
        
        protected override void SetParent(Synetors.Models.Data.DataObject parent, Synetors.Models.Data.DataProperty property) {
            base.SetParent(parent, property);
            this.Table = parent as Table;
            if (this.Table != null) {
                this.Table.PropertyChanged += OnTablePropertyChanged;
            }
        }
        
        private void OnTablePropertyChanged(object sender, Synetors.Models.Data.DataPropertyChangedEventArgs e) {
            if (_possibleProperties.Contains(e.Property.Name)) {
                this.Raise(Synetors.Models.Data.DataObject.PropertyChangedEvent, new Synetors.Models.Data.DataPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue));
            }
        }
        
        public Table Table {
            get;
            set;
        }
        
        static TabularRows() {
            DataTypeInstance = new Synetors.Models.Data.DataType("Synetors.Reports", "TabularRows", Synetors.Models.Data.DataTypeKind.Object, typeof(TabularRows), typeof(Synetors.Models.Data.DataObject), null, ((t) => {
                return new TabularRows();
            }), LoadTypeMembers, null);
            GroupsProperty = Synetors.Models.Data.DataProperty.Create(DataTypeInstance, "Groups", typeof(Synetors.Models.Data.DataCollection<Group>), null, Synetors.Models.Data.DataPropertyFlags.None);
            ItemsProperty = Synetors.Models.Data.DataProperty.Create(DataTypeInstance, "Items", typeof(Synetors.Models.Data.DataCollection<TabularRow>), null, Synetors.Models.Data.DataPropertyFlags.None);
            Synetors.Models.Data.DataObjectImpl.SetMetadataCapacity(DataTypeInstance, 1);
            Synetors.Models.Data.Serialization.SerializationMetadata serializationMetadata = new Synetors.Models.Data.Serialization.SerializationMetadata();
            serializationMetadata.Content = "Items";
            Synetors.Models.Data.DataObjectImpl.AddMetadata(DataTypeInstance, serializationMetadata);
        }
        
        public TabularRows() {
        }
        
        private static void LoadTypeMembers(Synetors.Models.Data.DataType type, Synetors.Models.Data.DataCollection<Synetors.Models.Data.DataMember> collection) {
            collection.Capacity = 2;
            collection.Add(GroupsProperty);
            collection.Add(ItemsProperty);
        }
        
        public override Synetors.Models.Data.DataType GetDataType() {
            return DataTypeInstance;
        }
        
        /// <summary>
        /// Writes serialization information for properties to the provided <see cref="T:Synetors.Models.Data.Serialization.IDataPropertyWriter"/>.
        /// </summary>
        /// <param name="writer">The data writer.</param>
        protected override void WriteValues(Synetors.Models.Data.Serialization.IDataPropertyWriter writer) {
            if ((_groups != null)) {
                writer.WriteDataObject(GroupsProperty, _groups);
            }
            if ((_items != null)) {
                writer.WriteDataObject(ItemsProperty, _items);
            }
            base.WriteValues(writer);
        }
        
        /// <summary>
        ///  Returns the current value of the given property.
        /// </summary>
        /// <param name="prop">The property whose value should be retrieved</param>
        /// <param name="createDefaultInstance">Whether to create a default instance if the property has not been set.</param>
        /// <returns>The current value of the given property.</returns>
        protected override object GetValue(Synetors.Models.Data.DataProperty prop, bool createDefaultInstance) {
            switch (((Synetors.Models.Data.DataMember)(prop)).Name.Length) {
                case 5:
                    if ((prop == ItemsProperty)) {
                        return this.Items;
                    }
                    break;
                case 6:
                    if ((prop == GroupsProperty)) {
                        return this.Groups;
                    }
                    break;
            }
            return base.GetValue(prop, createDefaultInstance);
        }
        
        /// <summary>
        ///  Sets the value of the given property.
        /// </summary>
        /// <param name="prop">The property whose value should be set</param>
        /// <param name="value">The value to set to the property.</param>
        /// <exception cref="T:System.InvalidOperationException">If the property is read-only.</exception>
        protected override void SetValue(Synetors.Models.Data.DataProperty prop, object value) {
            switch (((Synetors.Models.Data.DataMember)(prop)).Name.Length) {
                case 5:
                    if ((prop == ItemsProperty)) {
                        Synetors.Models.Data.DataObjectImpl.ThrowCannotSetCollectionProperty("Items");
                    }
                    break;
                case 6:
                    if ((prop == GroupsProperty)) {
                        Synetors.Models.Data.DataObjectImpl.ThrowCannotSetCollectionProperty("Groups");
                    }
                    break;
            }
            base.SetValue(prop, value);
        }
        
        public Synetors.Models.Data.DataCollection<Group> Groups {
            get {
                if ((_groups == null)) {
                    _groups = new Synetors.Models.Data.DataCollection<Group>(this, GroupsProperty);
                    Synetors.Models.Data.DataObjectImpl.NotifyCollectionCreated(this, GroupsProperty, _groups);
                }
                return _groups;
            }
        }
        
        public Synetors.Models.Data.DataCollection<TabularRow> Items {
            get {
                if ((_items == null)) {
                    _items = new Synetors.Models.Data.DataCollection<TabularRow>(this, ItemsProperty);
                    Synetors.Models.Data.DataObjectImpl.NotifyCollectionCreated(this, ItemsProperty, _items);
                }
                return _items;
            }
        }
    }
    #endregion Synetors.Reports.TabularRows
    
    #region Synetors.Reports.ReportExportAttribute
    
    /// <summary>
    /// Represents the base attribute that is used to customize report definition/datasource/exporter exports.
    /// </summary>
    /// <remarks>
    /// <para>When implementing a new export attribute you must supply meta-data in the constructor to configure
    /// the export.  This may include the parameters for the exporter, report, or datasource.</para>
    /// </remarks>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple=false)]
    [System.ComponentModel.Composition.MetadataAttribute()]
    public abstract class ReportExportAttribute : System.ComponentModel.Composition.ExportAttribute {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Synetors.Reports.ReportExportAttribute"/> class.  
        /// </summary>
        /// <remarks>
        /// Refer to the constructor arguments for argument descriptions.
        /// </remarks>
        protected ReportExportAttribute(string contractName) : 
                base(contractName) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Synetors.Reports.ReportExportAttribute"/> class.  
        /// </summary>
        /// <remarks>
        /// Refer to the constructor arguments for argument descriptions.
        /// </remarks>
        protected ReportExportAttribute(System.Type contractType) : 
                base(contractType) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Synetors.Reports.ReportExportAttribute"/> class.  
        /// </summary>
        /// <remarks>
        /// Refer to the constructor arguments for argument descriptions.
        /// </remarks>
        protected ReportExportAttribute(string contractName, System.Type contractType) : 
                base(contractName, contractType) {
        }
        
        /// <summary>
        /// Gets or sets the report's search pattern (an optional filter parameter to narrow down the candidate reports).
        /// </summary>
        public string ReportSearchPattern {
            get;
            set;
        }
    }
    #endregion Synetors.Reports.ReportExportAttribute
    
    #region Synetors.Reports.ReportDataSourceExportAttribute
    
    /// <summary>
    /// Represents the attribute that is used to customize a report datasource's export.
    /// </summary>
    [System.ComponentModel.Composition.MetadataAttribute()]
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple=false)]
    public sealed class ReportDataSourceExportAttribute : Synetors.Reports.ReportExportAttribute {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Synetors.Reports.ReportDataSourceExportAttribute"/> class.
        /// </summary>
        public ReportDataSourceExportAttribute() : 
                base(typeof(Synetors.Reports.IReportDataSourceProvider)) {
        }
    }
    #endregion Synetors.Reports.ReportDataSourceExportAttribute
}
namespace Synetors.Reports.Server {
    #region Synetors.Reports.Server.ReportData
    
    /// <summary>
    /// ReportProcessorService Service request operation (BeginCreatingReport) payload.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ReportData {
        
        /// <summary>
        /// Gets or sets the ReportProcessorApplication session's token
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Token {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the serialized ReportDefinition for the report we want to create.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReportDefinition {
            get;
            set;
        }
    }
    #endregion Synetors.Reports.Server.ReportData
    
    #region Synetors.Reports.Server.ReportPageRange
    
    /// <summary>
    /// ReportProcessorService service operation (BeginGetPageRange) return type.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ReportPageRange {
        
        /// <summary>
        /// Gets or sets the colllection of pages we want to export from.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<byte[]> Pages {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the IReportDataSource object (serialized using the Client's ReportDataSourceProvider). This object needs to be passed around to the client so that it can be used for future requests with matching ReportId's.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<Synetors.Reports.Server.SerializedReportDataSource> SerializedReportDataSources {
            get;
            set;
        }
        
        /// <summary>
        /// Determines whether this instance contains the report data source whose report data source id matches the identifier of the instance passed in.
        /// </summary>
        /// <param name="serializedReportDataSourceToCheck"></param>
        /// <returns></returns>
        internal bool ContainsSerializedReportDataSource(Synetors.Reports.Server.SerializedReportDataSource serializedReportDataSourceToCheck) {
            DataContract.NotNull(serializedReportDataSourceToCheck, "serializedReportDataSourceToCheck");
            foreach (Synetors.Reports.Server.SerializedReportDataSource serializedReportDataSource in SerializedReportDataSources) {
                if ((serializedReportDataSource.ReportDataSourceId == serializedReportDataSourceToCheck.ReportDataSourceId)) {
                    return true;
                }
            }
            return false;
        }
    }
    #endregion Synetors.Reports.Server.ReportPageRange
    
    #region Synetors.Reports.Server.ReportFragments
    
    /// <summary>
    /// ReportProcessorService service operation (BeginGetFragments and GetFragments) return type.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ReportFragments {
        
        /// <summary>
        /// Gets or sets the colllection of fragments we want to export.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<byte[]> Fragments {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the IReportDataSource object (serialized using the Client's ReportDataSourceProvider). This object needs to be passed around to the client so that it can be used for future requests with matching ReportId's.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<Synetors.Reports.Server.SerializedReportDataSource> SerializedReportDataSources {
            get;
            set;
        }
        
        /// <summary>
        /// Determines whether this instance contains the report data source whose report data source id matches the identifier of the instance passed in.
        /// </summary>
        /// <param name="serializedReportDataSourceToCheck"></param>
        /// <returns></returns>
        internal bool ContainsSerializedReportDataSource(Synetors.Reports.Server.SerializedReportDataSource serializedReportDataSourceToCheck) {
            DataContract.NotNull(serializedReportDataSourceToCheck, "serializedReportDataSourceToCheck");
            foreach (Synetors.Reports.Server.SerializedReportDataSource serializedReportDataSource in SerializedReportDataSources) {
                if ((serializedReportDataSource.ReportDataSourceId == serializedReportDataSourceToCheck.ReportDataSourceId)) {
                    return true;
                }
            }
            return false;
        }
    }
    #endregion Synetors.Reports.Server.ReportFragments
    
    #region Synetors.Reports.Server.SerializedReportDataSource
    
    /// <summary>
    /// Represents an IReportDataSource object that has been serialized.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SerializedReportDataSource {
        
        /// <summary>
        /// Gets or sets the data source identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ReportDataSourceId {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the actual serialized report data source.
        /// </summary>
        /// <value>The report data source.</value>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] ReportDataSource {
            get;
            set;
        }
    }
    #endregion Synetors.Reports.Server.SerializedReportDataSource
    
    #region Synetors.Reports.Server.ReportProcessorServiceErrorData
    
    /// <summary>
    /// Response returned when server encounters an exception while processing ReportProcessorService.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.InvalidSessionEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.CannotCreateRecordsEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.CannotReadReportEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ExporterEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReportDefinitionNotFoundEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReportItemProcessorEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.CancelExecutionEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.GeneralValidationEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.InvalidPageRangeEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.RecursiveParameterDefinitionEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.BindingEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ChartInvalidValueMemberPathEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ChartMemberPathEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.DataSourceNotFoundEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.EmptyDataSourceEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.InvalidDataSourceReferenceEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.InvalidFilterEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.InvalidGroupReferenceEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.InvalidGroupWithoutGroupExpressions)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ParseExpressionEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.PostProcessingExpressionLocationEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ParameterValueEngineError)), System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.WritePageEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.CreateNewSessionEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.DataEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.GetFragmentsEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.GetPageCountEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.GetPageEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReportStructureEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.GetPageRangeEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.GetParametersEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReportDefinitionDownloadTimeoutEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.PlannerEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ProcessingReportEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReadPageEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.RepaginateEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReportDefinitionEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.ReportStorageEngineError)), 
    System.Runtime.Serialization.KnownTypeAttribute(typeof(Synetors.Reports.RuntimeDataSourceEngineError))]
    public class ReportProcessorServiceErrorData {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Synetors.Reports.Server.ReportProcessorServiceErrorData"/> class.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="includeDetail">if set to <c>true</c> [include detail].</param>
        public ReportProcessorServiceErrorData(System.Exception ex, bool includeDetail) {
            DataContract.NotNull(ex, "ex");
            Synetors.Reports.Engine.InternalEngineException internalEngineException = ex as Synetors.Reports.Engine.InternalEngineException;
            this.Message = ex.Message;
            this.Detail = (includeDetail ? ex.ToString() : string.Empty);
            this.EngineErrorsList = (((internalEngineException == null) || (internalEngineException.Errors == null)) ? 
                        new Synetors.Reports.EngineError[0] : System.Linq.Enumerable.ToArray<Synetors.Reports.EngineError>(internalEngineException.Errors));
        }
        
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the detail.
        /// </summary>
        /// <value>The detail.</value>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Detail {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the engine errors list.
        /// </summary>
        /// <value>The engine errors list.</value>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Synetors.Reports.EngineError[] EngineErrorsList {
            get;
            set;
        }
    }
    #endregion Synetors.Reports.Server.ReportProcessorServiceErrorData
}
namespace Synetors.Reports {
    
    #region Synetors.Reports.DataContract
    
    /// <summary>
    /// Defines helper methods used to validate contracts (caveat emptor).
    /// </summary>
    internal static class DataContract {
        
        // Define a parameter which could be used to attribute another parameter as validated for not being null.
        private sealed class ValidatedNotNullAttribute : System.Attribute {
            
            public ValidatedNotNullAttribute() {
            }
        }
        
        /// <summary>
        /// Validates that the parameter specified by <paramref name="value"/> was not null.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <exception cref="T:System.ArgumentNullException">If <paramref name="value"/> is null.</exception>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public static void NotNull([DataContract.ValidatedNotNullAttribute()] object value, string parameterName) {
            if ((value == null)) {
                throw new System.ArgumentNullException(parameterName);
            }
        }
        
        /// <summary>
        /// Validates that the value (of the parameter specified by <paramref name="value"/>) was not null and returns the value.
        /// </summary>
        /// <typeparam name="T">The type of the value being validated.</typeparam>
        /// <param name="value">The value of the parameter being validated.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <returns>The validated parameter</returns>
        /// <exception cref="T:System.ArgumentNullException">If <paramref name="value"/> is null.</exception>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public static T PassThroughNonNull<T>([DataContract.ValidatedNotNullAttribute()] T value, string parameterName) where T : class {
            if ((value == null)) {
                throw new System.ArgumentNullException(parameterName);
            }
            return value;
        }
    }
    #endregion Synetors.Reports.DataContract
    
    #region Synetors.Reports.InternalCompositionInitializer
    
    /// <summary>
    /// Provides methods for initializing imports on objects and parts.
    /// </summary>
    internal static class InternalCompositionInitializer {
        
        internal static readonly object ComposeLock = new object();
        
        /// <summary>
        /// Initializes the MEF imports for the given attribute marked part.
        /// </summary>
        /// <param name="attributedPart"></param>
        internal static void SatisfyImports(object attributedPart) {
            DataContract.NotNull(attributedPart, "attributedPart");
            Synetors.Reports.InternalCompositionInitializer.SatisfyImports(System.ComponentModel.Composition.AttributedModelServices.CreatePart(attributedPart));
        }
        
        /// <summary>
        /// Initializes the MEF imports for the given part.
        /// </summary>
        internal static void SatisfyImports(System.ComponentModel.Composition.Primitives.ComposablePart part) {
            DataContract.NotNull(part, "part");
            if (part.ExportDefinitions.Any()) {
                throw new System.ArgumentException(Synetors.Reports.SR.TypeHasExportsErrorMsg(part.ToString()), "part");
            }
            
            System.ComponentModel.Composition.Hosting.CompositionBatch batch = new System.ComponentModel.Composition.Hosting.CompositionBatch();
            batch.AddPart(part);
            System.ComponentModel.Composition.Hosting.CompositionContainer container;
            Synetors.Reports.InternalCompositionHost.TryGetOrCreateContainer(Synetors.Reports.InternalCompositionInitializer.CreateCompositionContainer, out container);
            lock (Synetors.Reports.InternalCompositionInitializer.ComposeLock) {
                container.Compose(batch);
            }
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "catalog lives as much as the application does")]
        private static System.ComponentModel.Composition.Hosting.CompositionContainer CreateCompositionContainer() {
            System.Collections.Generic.IEnumerable<System.ComponentModel.Composition.Primitives.ComposablePartCatalog> catalogs = Synetors.Reports.InternalCompositionInitializer.GetAssemblyList().Select<System.Reflection.Assembly, System.ComponentModel.Composition.Primitives.ComposablePartCatalog>(((assembly) => {
                return new System.ComponentModel.Composition.Hosting.AssemblyCatalog(assembly);
            }));
            return new System.ComponentModel.Composition.Hosting.CompositionContainer(new System.ComponentModel.Composition.Hosting.AggregateCatalog(catalogs), new System.ComponentModel.Composition.Hosting.ExportProvider[0]);
        }
        
        private static System.Collections.Generic.IEnumerable<System.Reflection.Assembly> GetAssemblyList() {
            return System.Windows.Deployment.Current.Parts.Select(((assemblyPart) => {
                        return assemblyPart.Assembly ?? Synetors.Reports.InternalCompositionInitializer.LoadPart(assemblyPart);
                    })).Where(((assembly) => {
                        return (assembly != null);
                    })).ToList<System.Reflection.Assembly>();
        }
        
        /// <summary>
        /// Loads a part from its resource stream; Application and StreamResourceInfo are PresentationFramework
        /// types, which Mono lacks, so they stay in this method: the parts of this host are all loaded already.
        /// </summary>
        private static System.Reflection.Assembly LoadPart(System.Windows.AssemblyPart assemblyPart) {
            System.Windows.Resources.StreamResourceInfo resourceStream = System.Windows.Application.GetResourceStream(new System.Uri(assemblyPart.Source, System.UriKind.Relative));
            return ((resourceStream != null) ? assemblyPart.Load(resourceStream.Stream) : null);
        }
    }
    #endregion Synetors.Reports.InternalCompositionInitializer
    
    #region Synetors.Reports.LinqFlattenExtension
    
    internal static class LinqFlattenExtension {
        
        public static System.Collections.Generic.IEnumerable<T> Flatten<T>(this T node, System.Func<T, System.Collections.Generic.IEnumerable<T>> children) {
            yield return node;
            if ((children != null)) {
                foreach (T t in children(node)) {
                    foreach (T t1 in t.Flatten<T>(children)) {
                        yield return t1;
                    }
                }
            }
        }
    }
    #endregion Synetors.Reports.LinqFlattenExtension
}
