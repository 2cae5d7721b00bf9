namespace Synetors.Models.Data
{
    using Synetors.Models.Data;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Browser;
    using System.Xml;
    using System.Xml.Linq;

    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public enum DataTypeKind
    {
        PrimitiveType,
        CompositeType,
        Enum,
        Bindings,
        ViewModel,
        System = CompositeType,
        Object = CompositeType,
        Regular = CompositeType,
        Value = CompositeType,
        Structural = CompositeType,
        DataObject = CompositeType,
        Default = CompositeType
    }

    [Flags, GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public enum DataPropertyFlags
    {
        Calculated = 8,
        CustomDefault = 0x200,
        EventCommand = 0x400,
        Extension = 1,
        Hidden = 0x800,
        NotCloneable = 2,
        NotPersistent = 4,
        NotSetParent = 0x80,
        NotUndoable = 0x100,
        None = 0,
        Parent = 0x20,
        ParentProperty = 0x40,
        ReadWriteCalculated = 0x10,
        Default = None,
        Serializable = None,
        DataObject = None,
        Accessor = None,
        ReadWrite = None,
        Virtual = Extension,
        Runtime = NotPersistent
    }
}

internal static class ModelCoreAssemblyRef
{
    internal const string AssemblyDescriptionBase = "Synetors Models Data Library Silverlight";
}

namespace Synetors.Models.Data
{
    using System;

    public enum DataMemberType
    {
        Property,
        Event,
        Action,
        Bindings
    }
}



namespace Synetors.Models
{
    using System;

    public static class AssemblyVersion
    {
        public const string AssemblyNamePrefix = "DalbeLor";
        public const string AssemblyNameSuffix = ".v11.2";
        public const string AssemblyProduct = "Synetors Models";
        public const string Build = "20112";
        public const string Configuration = "Release";
        public const string Copyright = "Copyright © 2011";
        public const string EndCopyrightYear = "2011";
        public const string FileVersion = "11.2.20112.1010";
        public const string MajorMinor = "11.2";
        public const string Revision = "1010";
        public const string SatelliteContractVersion = "11.2.0.0";
        public const string SignKey = "0024000004800000A12455BF5ED00CA8D917C9D8F0E43A0E0E77E14AC69381D5DA9E5B6D509C49759A1D101C614A7480AC4BA043E339E25AD4779B0E876214FEB9362651A64CAC9D9BC985B0EA74241B43BCCED3C9EA59FDAD99B0BB3C4DF798D50EC1FC554499789E99A2DEE7484C295808D345EE2CEB63F742CB0629FFB5B8A00AFC84A52C8533ED6BBC71FAF3E9FC81EA5C31525B9EB73D1BA6AF3B689787";
        public const string SilverlightAssemblyNamePrefix = "DalbeLor";
        public const string Version = "11.2.20112.1010";
        public const string ProductTitleSuffix = "";
        public const string CompanyName = "Synetors Inc.";
    }
}






namespace Synetors.Models.Data
{
    using Synetors.Models.Data.Adapters;
    using Synetors.Models.Data.Bindings;
    using Synetors.Models.Data.Clone;
    using Synetors.Models.Data.Serialization;
    using Synetors.Models.Data.Serialization.Migration;
    using Synetors.Models.Data.Transactions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Markup;
    using System.Xml;

    internal delegate void DataCollectionDependencyHandler(IDataCollection collection, DataCollectionChangedAction action, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray);
    public interface IDataActionListener
    {
        void BeginInvoke(DataObject obj, DataAction action, object[] args);
        void EndInvoke(DataObject obj, DataAction action, object[] args);
    }

    public interface IDataCollection : INotifyDataCollectionChanged, IList, ICollection, IEnumerable
    {
        void AddRange(IEnumerable items);
        void AddRange(object[] items);
        bool Contains(Func<object, bool> condition);
        bool ContainsRange(int index, object[] items);
        void CopyTo(IDataCollection collection, bool clear);
        void CopyTo(int index, object[] array, int arrayIndex, int count);
        bool EqualItems(object[] items);
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification="This method is to find an object with an specific type, it doesn't have sense without a type.")]
        TFind Find<TFind>() where TFind: class;
        object Find(Func<object, bool> condition);
        void InsertRange(int index, IEnumerable items);
        void InsertRange(int index, object[] items);
        void MoveTo(IDataCollection collection, bool clear);
        void RemoveRange(IEnumerable items);
        void RemoveRange(int index, int count);
        void RemoveRange(object[] items);
        object[] ToArray();
        bool TryRemove(object item);

        int Capacity { get; set; }
        DataObject OwnerObject { get; }
        DataProperty OwnerProperty { get; }
        DataType ItemType { get; }
    }

    public enum DataCollectionChangedAction
    {
        Add,
        Remove,
        Clear,
        Replace
    }

    internal interface IDataContext
    {
        void NotifyCollectionChanged(IDataCollection collection, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray);
        void NotifyCollectionCreated(DataObject obj, DataProperty property, IDataCollection collection);
        void NotifySetPropertyValue<T>(DataObject obj, DataProperty property, T oldValue, T newValue);
    }

    public interface IDataEventCommandSerializer
    {
        DataEventCommand Deserialize(string value);
        string Serialize(DataEventCommand command);
    }

    internal interface IDataObjectProxyTargetModifier<T, TValue>
    {
        void ModifyProxyTarget(ref T proxyTarget, TValue value);
    }

    public interface IDataProxy
    {
        DataType GetDataType();
        bool RegisterParentProxy(IDataProxy parent, DataProperty parentProperty);
        void RegisterGetProxyFromProperty(IDataProxy value, DataProperty property);
        void MarkModified();
        void MarkProxyPropertyModified(DataProperty property);
        void UnregisterParentProxy(IDataProxy parent, DataProperty parentProperty);

        event EventHandler<DataProxyPropertyGetEventArgs> ProxyPropertyFirstGet;

        object TargetObject { get; }
        bool IsModified { get; }
    }

    public interface IDataProxy<out T> : IDataProxy
    {
        T Target { get; }
    }

    internal interface IDataProxyExtensionProperty
    {
        object GetProxyValue(IDataProxy obj);
        void Initialize(DataType ownerDataType, string name, DependencyProperty property, MethodInfo getMethod, MethodInfo setMethod, DataType type);
        void SetProxyValue(IDataProxy obj, object value);
    }

    internal interface IDataProxyMemberProperty
    {
        void Initialize(DataType ownerDataType, PropertyInfo property, DataType type);
    }

    internal interface IDataProxyReferenceProperty<in TTargetType>
    {
        object GetProxyValue(IDataProxy<TTargetType> obj);
        void SetProxyValue(IDataProxy<TTargetType> obj, object value);
    }

    public interface IDataTypeLoader
    {
        DataType Load(string assemblyName, string namespaceName, string typeName, DataType[] typeArguments);
    }

    public interface IHasDependencies
    {
        void LoadDependencies(DependenciesFactory factory);
    }

    public interface INotifyDataCollectionChanged
    {
        event EventHandler<DataCollectionChangedEventArgs> CollectionChanged;
    }

    internal interface INotifyDataCollectionDependency
    {
        void RegisterCollectionChanged(DataCollectionDependencyHandler handler);
        void UnregisterCollectionChanged(DataCollectionDependencyHandler handler);
    }

    public interface INotifyDataPropertyChanged
    {
        event EventHandler<DataPropertyChangedEventArgs> PropertyChanged;
    }

    public interface IPublicRaiseEvent
    {
        void Raise<TArgs>(DataEvent evnt, TArgs args) where TArgs: EventArgs;
    }
}






namespace Synetors.Models.Data.Adapters
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    public interface IAdaptTo<TSource, TTarget> where TSource: class where TTarget: class
    {
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification="It is the intended usage.")]
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="With", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        IAdapterRegistry With<TAdapter>() where TAdapter: TTarget;
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="With", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        IAdapterRegistry With(IAdapterFactory<TSource, TTarget> factory);
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="With", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        IAdapterRegistry With(Func<TSource, TTarget> factory);
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="With", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        IAdapterRegistry With(TTarget singletonAdapter);
    }

    public interface IAdapted<TSource> where TSource: class
    {
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="To", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        IAdaptTo<TSource, TTarget> To<TTarget>() where TTarget: class;
    }

    public interface IAdapterFactory
    {
        object CreateAdapter(object adaptedObject);
    }

    public interface IAdapterFactory<in TSource, out TTargetType> : IAdapterFactory where TSource: class where TTargetType: class
    {
        TTargetType CreateAdapter(TSource adaptedObject);
    }

    public interface IAdapterRegistry
    {
        IAdapted<TSource> Adapt<TSource>() where TSource: class;
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="As", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        object As<TTarget>(object adaptedObject, Action<TTarget> action) where TTarget: class;
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="As", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        TResult As<TTarget, TResult>(object adaptedObject, Func<TTarget, TResult> func) where TTarget: class;
        IAdapterRegistry Defreeze();
        IAdapterRegistry Freeze();
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="Get", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        object Get(Type target, object adaptedObject);
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId="Get", Justification="It simplifies the use, VS compiler doesn't have problems using reserved words as methods.")]
        TTarget Get<TTarget>(object adaptedObject) where TTarget: class;
        bool Provides(object component, Type type);
        object Require(Type target, object adaptedObject);
        TTarget Require<TTarget>(object adaptedObject) where TTarget: class;
        object TryAs<TTarget>(object adaptedObject, Action<TTarget> action) where TTarget: class;
        TResult TryAs<TTarget, TResult>(object adaptedObject, Func<TTarget, TResult> func) where TTarget: class;
    }
}





namespace Synetors.Models.Data.Bindings
{
    using Synetors.Models.Data;
    using Synetors.Models.Data.Bindings.Evaluation;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification="The intention is to reduce the size needed for the binding mode.")]
    public enum DataBindingMode : byte
    {
        Custom = 7,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId="OneTime", Justification="It is defined in the same way that BindingMode enum in Silverlight.")]
        OneTime = 0,
        SourceEvent = 5,
        SourceItems = 3,
        SourceToTarget = 1,
        TargetSubscribe = 4,
        TwoWay = 2,
        When = 6
    }

    public interface IActionInvoker
    {
        void Invoke(params object[] args);
        void Raise(object sender, object args);
    }

    public interface IConvertContext
    {
        T RegisterDependency<T>(T obj, string propertyName);
        T RegisterDependency<T>(T obj, Type propertyOwner, string propertyName);
        TResult Validate<TObj, TResult>(bool isValid, TObj obj, Func<TObj, IConvertContext, TResult> calculateValue);
        void Bind(object source, object target, DataBindingDefinition[] bindingDefinitions);
        void MarkInvalid();

        object Source { get; }
        object Target { get; }
        DataObject Settings { get; }
        bool IsValid { get; }
    }

    public interface ICustomBindingHandler<TTarget>
    {
        void Subscribe(TTarget target);
        void Unsubscribe(TTarget target);
    }

    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public interface ICustomEventHandler<T>
    {
        void Unsubscribe(T target);
    }

    public interface IDataBindable
    {
        DataBindingElement[] Bindings { get; }
    }

    public interface IDataBindingSource
    {
        object DataSource { get; set; }
    }

    public interface IDataConverter
    {
        object Convert(object value, IConvertContext context);
        object ConvertBack(object value, IConvertContext context);
        void NotifyConvertBindingApplied(object value, object result, IConvertContext context);
        void NotifyConvertBackBindingApplied(object value, object result, IConvertContext context);
    }

    public interface IDataUnbindable
    {
        void Unbind();
    }
}


namespace Synetors.Models.Data.Bindings.Evaluation
{
    using Synetors.Models.Data;
    using System;

    public interface IEvaluationCustomObserver : IEvaluationDependency, IDataUnbindable
    {
        bool RegisterDependency(IEvaluationSource source);
    }

    public interface IEvaluationDependency : IDataUnbindable
    {
        void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2);
    }

    public interface IEvaluationObserver : IEvaluationDependency, IDataUnbindable
    {
        bool RegisterBoundProperty(object obj, Type extensionPropertyOwner, string propertyName, IEvaluationSource source);
        bool RegisterDependency(object obj, Type extensionPropertyOwner, string memberName, IEvaluationSource source);
    }

    public interface IEvaluationSource
    {
        void Update();
    }
}


namespace Synetors.Models.Data.Clone
{
    using System;
    using System.CodeDom.Compiler;

    [Flags, GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public enum CloneOption
    {
        Deep = 1, Ignore = 4, None = 0, Shallow = 2
    }
}


namespace Synetors.Models.Data.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    public enum DataXmlFormat
    {
        ModelsXml,
        Xaml,
        XmlSerializer = ModelsXml,
        XmlStream = ModelsXml
    }

    public delegate void Errback(string message);
    public interface IAsyncDataReferenceLoader
    {
        void GetById(Guid id, IDataReferenceCollector collector, ResultCallback<DataObject> callback, Errback errback);
    }

    public interface IDataBindingsSerializer
    {
        void BeginRead();
        void EndRead();
        void LoadBindingsToWrite(DataObject obj, DataPropertyValueCollection values);
        void Read(DataObject obj, DataProperty property, string bindingExpression);
    }

    public interface IDataCustomReader
    {
        void BeginRead();
        void EndRead(object obj);
        void InsertItem(DataObject obj, DataProperty dataProperty, IDataCollection collection, int index, object item);
        void SetPropertyValue(DataObject obj, DataProperty dataProperty, object value);
    }

    public interface IDataCustomWriter
    {
        void BeginDocument(DataObject root);
        void BeginWrite(DataObject obj);
        void EndDocument(DataObject root);
        void EndWrite(DataObject obj);
        void PrepareValuesToWrite(DataObject obj, DataPropertyValueCollection values);
        bool ShouldWriteAsReference(DataObject obj);
    }

    public interface IDataPropertyWriter
    {
        void WriteBool(DataProperty prop, bool value);
        void WriteByte(DataProperty prop, byte value);
        void WriteByteArray(DataProperty prop, byte[] buffer);
        void WriteByteArray(DataProperty prop, byte[] buffer, int offset, int count);
        void WriteChar(DataProperty prop, char value);
        void WriteDataObject(DataProperty prop, DataObject obj);
        void WriteDateTime(DataProperty prop, DateTime value);
        void WriteDecimal(DataProperty prop, decimal value);
        void WriteDouble(DataProperty prop, double value);
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="flags", Justification="It is used to indicate if the enum contains flags.")]
        void WriteEnum(DataProperty prop, int value, bool flags);
        void WriteFloat(DataProperty prop, float value);
        void WriteGuid(DataProperty prop, Guid value);
        void WriteInt(DataProperty prop, int value);
        void WriteLong(DataProperty prop, long value);
        void WriteObject(DataProperty prop, object obj);
        void WriteShort(DataProperty prop, short value);
        void WriteString(DataProperty prop, string value);
    }

    public interface IDataReferenceCollector
    {
        void AddCollectionReference(DataObject obj, DataProperty dataProperty, IDataCollection collection, int index, Guid itemId, IDataCustomReader customReader);
        void AddPropertyReference(DataObject obj, DataProperty dataProperty, Guid valueId, IDataCustomReader customReader);
        void AddResolvedReference(Guid valueId, DataObject obj);
        void ResolveReferences();
        void ResolveReferences(IDataReferenceLoader loader);
        void ResolveReferences(IAsyncDataReferenceLoader loader, SuccessCallback callback, Errback errback);
        bool TryGetReference(Guid valueId, out DataObject obj);
    }

    public interface IDataReferenceListener
    {
        void OnReferenceWritten(DataObject obj);
    }

    public interface IDataReferenceLoader
    {
        DataObject GetById(Guid id, IDataReferenceCollector collector);
    }

    public interface IDataSerializationContext
    {
        string GetPrefix(DataType type);
        DataType GetType(string typeName);
    }

    public delegate void ResultCallback<in T>(T response);
    public delegate void ResultEnumerableCallback<T>(IEnumerable<T> response);
    public delegate void SuccessCallback();
}


namespace Synetors.Models.Data.Serialization.Migration
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    public interface IDataDocumentProvider
    {
        Stream GetDocument(Guid id, string version);
    }

    public interface IDataXmlDomMigrator : IDataXmlMigrator
    {
        XDocument Migrate(XDocument source, IDataDocumentProvider provider);
    }

    public interface IDataXmlMigrator
    {
        string TypeName { get; }
        string SourceVersion { get; }
        string TargetVersion { get; }
    }

    public interface IDataXmlReaderMigrator : IDataXmlMigrator
    {
        XmlReader Migrate(XmlReader source, IDataDocumentProvider provider);
    }

    public enum MigrationError
    {
        None,
        NoAvailableMigrationPath
    }
}


namespace Synetors.Models.Data.Transactions
{
    using System;
    using System.Collections.ObjectModel;

    public interface IDataDocumentContext
    {
        void Attach();
        void Detach();
        void MarkModified();

        DataDocument Document { get; }
        DateTime LastModificationTime { get; }
    }

    public interface IDataTransaction : IDisposable
    {
        void CommitChanges();
        void CommitChanges(string description);
        void RejectChanges();

        bool Committed { get; }
        string Description { get; set; }
    }

    public interface IDataUndoManager
    {
        IDataTransaction BeginTransaction(string description, ITransactionManager manager);
        void Redo();
        void Undo();

        bool CanRedo { get; }
        bool CanUndo { get; }
        ReadOnlyCollection<DataTask> RedoStack { get; }
        DataTask RedoTask { get; }
        ReadOnlyCollection<DataTask> UndoStack { get; }
        DataTask UndoTask { get; }
        IDataTransaction ActiveTransaction { get; }
        bool IsUndoRedo { get; }

        event EventHandler<DataTransactionEventArgs> Ended;
        event EventHandler<DataTransactionEventArgs> Started;
    }

    public interface ITransactionManager
    {
        DataTransaction BeginTransaction();

        DataTransaction ActiveTransaction { get; }
        bool InProgress { get; }
        bool Autocommit { get; set; }
        bool SupportsNestedTransactions { get; }

        event EventHandler<EventArgs> BeforeCommit;

        event EventHandler<DataTransactionEventArgs> Ended;

        event EventHandler<DataTransactionEventArgs> Started;
    }
}




namespace Synetors.UX.Designer.Data
{
    using System;

    public enum DataLogLevel
    {
        Error, Warning
    }
}
