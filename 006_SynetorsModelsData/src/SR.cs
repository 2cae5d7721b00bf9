using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Synetors.Models.Data
{
	#region SR Class
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
	[GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
	[DebuggerNonUserCode]
	public class SR
	{
		private static ResourceManager _resourceManager;
		private static object _internalSyncObject;
		private static CultureInfo _resourceCulture;

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public SR()
		{
		}

		/// <summary>
		/// Returns the object used to synchronize the creation of the ResourceManager.
		/// </summary>
		public static object InternalSyncObject
		{
			get
			{
				if (object.ReferenceEquals(_internalSyncObject, null))
					Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);

				return _internalSyncObject;
			}
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)] 
		public static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(_resourceManager, null))
				{
					Monitor.Enter(InternalSyncObject);
					try
					{
						if (object.ReferenceEquals(_resourceManager, null))
							Interlocked.Exchange(ref _resourceManager, new ResourceManager("Synetors.Models.Data.SR", typeof(SR).Assembly));
					}
					finally { Monitor.Exit(InternalSyncObject); }
				}

				return _resourceManager;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentCulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)] 
		public static CultureInfo Culture
		{
			get { return _resourceCulture; }
			set { _resourceCulture = value; }
		}

		public static string ActiveTransactionCommitedYouShouldDisposeItBeforeBeginNewOne
		{
			get { return ResourceManager.GetString("ActiveTransactionCommitedYouShouldDisposeItBeforeBeginNewOne", _resourceCulture); }
		}

		public static string AdapterRegistryAdapterTypeMustBeSubtypeofTargetType
		{
			get { return ResourceManager.GetString("AdapterRegistryAdapterTypeMustBeSubtypeofTargetType", _resourceCulture); }
		}

		public static string AdapterRegistryAdapterTypeMustHaveASingleArgumentConstructorOrProvideADependenciesFactory
		{
			get { return ResourceManager.GetString("AdapterRegistryAdapterTypeMustHaveASingleArgumentConstructorOrProvideADependenciesFactory", _resourceCulture); }
		}

		public static string AdapterRegistryAdapterTypeMustHaveASingleConstructor
		{
			get { return ResourceManager.GetString("AdapterRegistryAdapterTypeMustHaveASingleConstructor", _resourceCulture); }
		}

		public static string AdapterRegistryAdapterTypeMustReceiveTheAdaptedTypeAsFirstArgumentuctor
		{
			get { return ResourceManager.GetString("AdapterRegistryAdapterTypeMustReceiveTheAdaptedTypeAsFirstArgumentuctor", _resourceCulture); }
		}

		public static string AdapterRegistryInvalidAdapter
		{
			get { return ResourceManager.GetString("AdapterRegistryInvalidAdapter", _resourceCulture); }
		}

		public static string AdapterRegistryMustBeFrozenBeforeAccessingAdapters
		{
			get { return ResourceManager.GetString("AdapterRegistryMustBeFrozenBeforeAccessingAdapters", _resourceCulture); }
		}

		public static string AdapterRegistryMustBeUnfrozenBeforeAddingNewAdapter
		{
			get { return ResourceManager.GetString("AdapterRegistryMustBeUnfrozenBeforeAddingNewAdapter", _resourceCulture); }
		}

		public static string BindingBetweenTwoDependencyObjects
		{
			get { return ResourceManager.GetString("BindingBetweenTwoDependencyObjects", _resourceCulture); }
		}

		public static string BindingCanOnlyAttachTheSameNotifyEventsInstanceSeveralTimes
		{
			get { return ResourceManager.GetString("BindingCanOnlyAttachTheSameNotifyEventsInstanceSeveralTimes", _resourceCulture); }
		}

		public static string BindingCollectionsNotFound
		{
			get { return ResourceManager.GetString("BindingCollectionsNotFound", _resourceCulture); }
		}

		public static string BindingNotCompiledForSpecifiedTypes
		{
			get { return ResourceManager.GetString("BindingNotCompiledForSpecifiedTypes", _resourceCulture); }
		}

		public static string BindingNotCreatedWithAllowNotifyEvents
		{
			get { return ResourceManager.GetString("BindingNotCreatedWithAllowNotifyEvents", _resourceCulture); }
		}

		public static string BindingUnbalancedDetachNotifyEvent
		{
			get { return ResourceManager.GetString("BindingUnbalancedDetachNotifyEvent", _resourceCulture); }
		}

		public static string BindingWithoutADependencyObject
		{
			get { return ResourceManager.GetString("BindingWithoutADependencyObject", _resourceCulture); }
		}

		public static string BindNotSupportedInEvaluation
		{
			get { return ResourceManager.GetString("BindNotSupportedInEvaluation", _resourceCulture); }
		}

		public static string CannotChangeTheGuidOfADataObjectTrackedByADataDocument
		{
			get { return ResourceManager.GetString("CannotChangeTheGuidOfADataObjectTrackedByADataDocument", _resourceCulture); }
		}

		public static string CannotConfigureObjectToTrackChangesUnexpectedBindingFound
		{
			get { return ResourceManager.GetString("CannotConfigureObjectToTrackChangesUnexpectedBindingFound", _resourceCulture); }
		}

		public static string CannotGetItemType
		{
			get { return ResourceManager.GetString("CannotGetItemType", _resourceCulture); }
		}

		public static string CannotSetParentPropertyProperty
		{
			get { return ResourceManager.GetString("CannotSetParentPropertyProperty", _resourceCulture); }
		}

		public static string CollectionWithNullValuesNotSupported
		{
			get { return ResourceManager.GetString("CollectionWithNullValuesNotSupported", _resourceCulture); }
		}

		public static string DataContextShouldTrackChangesToSave
		{
			get { return ResourceManager.GetString("DataContextShouldTrackChangesToSave", _resourceCulture); }
		}

		public static string DataEventCommandSerializerNotDefined
		{
			get { return ResourceManager.GetString("DataEventCommandSerializerNotDefined", _resourceCulture); }
		}

		public static string DataObjectDoesNotSupportTransactions
		{
			get { return ResourceManager.GetString("DataObjectDoesNotSupportTransactions", _resourceCulture); }
		}

		public static string DefaultStoreMustBeSpecifiedWithTrackChanges
		{
			get { return ResourceManager.GetString("DefaultStoreMustBeSpecifiedWithTrackChanges", _resourceCulture); }
		}

		public static string DependenciesFactoryInvalidFirstArgumentType
		{
			get { return ResourceManager.GetString("DependenciesFactoryInvalidFirstArgumentType", _resourceCulture); }
		}

		public static string DependenciesFactoryMoreFirstArgumentsThanActualArguments
		{
			get { return ResourceManager.GetString("DependenciesFactoryMoreFirstArgumentsThanActualArguments", _resourceCulture); }
		}

		public static string DependenciesFactoryNoRegisteredFactoryForTheGivenType
		{
			get { return ResourceManager.GetString("DependenciesFactoryNoRegisteredFactoryForTheGivenType", _resourceCulture); }
		}

		public static string DependencyListNotMarkedToUpdate
		{
			get { return ResourceManager.GetString("DependencyListNotMarkedToUpdate", _resourceCulture); }
		}

		public static string DynamicObjectMustBeUsedWithDynamicTypes
		{
			get { return ResourceManager.GetString("DynamicObjectMustBeUsedWithDynamicTypes", _resourceCulture); }
		}

		public static string ErrorAccessingDeploymentCurrent
		{
			get { return ResourceManager.GetString("ErrorAccessingDeploymentCurrent", _resourceCulture); }
		}

		public static string EventHandlersNotMarkedToRaiseEvent
		{
			get { return ResourceManager.GetString("EventHandlersNotMarkedToRaiseEvent", _resourceCulture); }
		}

		public static string GetDataTypeWasNotCorrectlyOverwritten
		{
			get { return ResourceManager.GetString("GetDataTypeWasNotCorrectlyOverwritten", _resourceCulture); }
		}

		public static string InternalErrorDependencyPropertyTypeNotLoaded
		{
			get { return ResourceManager.GetString("InternalErrorDependencyPropertyTypeNotLoaded", _resourceCulture); }
		}

		public static string InvalidArgumentCount
		{
			get { return ResourceManager.GetString("InvalidArgumentCount", _resourceCulture); }
		}

		public static string InvalidBinaryDataFormat
		{
			get { return ResourceManager.GetString("InvalidBinaryDataFormat", _resourceCulture); }
		}

		public static string LockAlreadyInProcessDeadlock
		{
			get { return ResourceManager.GetString("LockAlreadyInProcessDeadlock", _resourceCulture); }
		}

		public static string LockTimeout
		{
			get { return ResourceManager.GetString("LockTimeout", _resourceCulture); }
		}

		public static string MappingBetweenSameTypesInContext
		{
			get { return ResourceManager.GetString("MappingBetweenSameTypesInContext", _resourceCulture); }
		}

		public static string MissingReferenceRefAttribute
		{
			get { return ResourceManager.GetString("MissingReferenceRefAttribute", _resourceCulture); }
		}

		public static string NoObjectToRead
		{
			get { return ResourceManager.GetString("NoObjectToRead", _resourceCulture); }
		}

		public static string NoOpenTaskForOperation
		{
			get { return ResourceManager.GetString("NoOpenTaskForOperation", _resourceCulture); }
		}

		public static string NoTaskToRedo
		{
			get { return ResourceManager.GetString("NoTaskToRedo", _resourceCulture); }
		}

		public static string NoTaskToUndo
		{
			get { return ResourceManager.GetString("NoTaskToUndo", _resourceCulture); }
		}

		public static string NotOwnedByThisTransactionManager
		{
			get { return ResourceManager.GetString("NotOwnedByThisTransactionManager", _resourceCulture); }
		}

		public static string ObjectAlreadyAssociatedWithATransactionCannotDefineALoadData
		{
			get { return ResourceManager.GetString("ObjectAlreadyAssociatedWithATransactionCannotDefineALoadData", _resourceCulture); }
		}

		public static string ObjectDataTypeIsNotSerializable
		{
			get { return ResourceManager.GetString("ObjectDataTypeIsNotSerializable", _resourceCulture); }
		}

		public static string ObjectDoesNotHaveParentOfExpectedType
		{
			get { return ResourceManager.GetString("ObjectDoesNotHaveParentOfExpectedType", _resourceCulture); }
		}

		public static string StringMustHaveLength1
		{
			get { return ResourceManager.GetString("StringMustHaveLength1", _resourceCulture); }
		}

		public static string ThereIsNoContainerType
		{
			get { return ResourceManager.GetString("ThereIsNoContainerType", _resourceCulture); }
		}

		public static string TransactionAlreadyCommited
		{
			get { return ResourceManager.GetString("TransactionAlreadyCommited", _resourceCulture); }
		}

		public static string TransactionAlreadyInProgress
		{
			get { return ResourceManager.GetString("TransactionAlreadyInProgress", _resourceCulture); }
		}

		public static string TransactionAlreadyRejected
		{
			get { return ResourceManager.GetString("TransactionAlreadyRejected", _resourceCulture); }
		}

		public static string TransactionNoActiveCannotCommitOrRejectChanges
		{
			get { return ResourceManager.GetString("TransactionNoActiveCannotCommitOrRejectChanges", _resourceCulture); }
		}

		public static string TransactionWasCommitCannotRejectChanges
		{
			get { return ResourceManager.GetString("TransactionWasCommitCannotRejectChanges", _resourceCulture); }
		}

		public static string TransactionWasRejectedCannotCommitChanges
		{
			get { return ResourceManager.GetString("TransactionWasRejectedCannotCommitChanges", _resourceCulture); }
		}

		public static string UndoOnOpenTask
		{
			get { return ResourceManager.GetString("UndoOnOpenTask", _resourceCulture); }
		}

		public static string UnexpectedlyReachedEndOfString
		{
			get { return ResourceManager.GetString("UnexpectedlyReachedEndOfString", _resourceCulture); }
		}

		public static string UnknownTypeCode
		{
			get { return ResourceManager.GetString("UnknownTypeCode", _resourceCulture); }
		}

		public static string UnrecognizedAction
		{
			get { return ResourceManager.GetString("UnrecognizedAction", _resourceCulture); }
		}

		public static string ValidateMethodIsOnlyUsedForExtensionProperties
		{
			get { return ResourceManager.GetString("ValidateMethodIsOnlyUsedForExtensionProperties", _resourceCulture); }
		}

		public static string ValueNotAvailable
		{
			get { return ResourceManager.GetString("ValueNotAvailable", _resourceCulture); }
		}

		public static string ValueTypeNotCorrespondToNullableType
		{
			get { return ResourceManager.GetString("ValueTypeNotCorrespondToNullableType", _resourceCulture); }
		}

		public static string WeakHashTableCountConstraintViolatedExpectedValueEqualValue
		{
			get { return ResourceManager.GetString("WeakHashTableCountConstraintViolatedExpectedValueEqualValue", _resourceCulture); }
		}

		public static string WeakHashTableCountConstraintViolatedKeyDoesNotExist
		{
			get { return ResourceManager.GetString("WeakHashTableCountConstraintViolatedKeyDoesNotExist", _resourceCulture); }
		}

		public static string XmlReaderMustBeOverAnElement
		{
			get { return ResourceManager.GetString("XmlReaderMustBeOverAnElement", _resourceCulture); }
		}

		public static string YouMustModifyObjectsInsideATransaction
		{
			get { return ResourceManager.GetString("YouMustModifyObjectsInsideATransaction", _resourceCulture); }
		}

		public static string ActionBindingCannotBeUsedWithActionsWithoutAssociatedEvent(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ActionBindingCannotBeUsedWithActionsWithoutAssociatedEvent", _resourceCulture), arg0);
		}

		public static string ActionNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ActionNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string AdapterRegistryNoAvailableAdapter(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("AdapterRegistryNoAvailableAdapter", _resourceCulture), arg0);
		}

		public static string AdaptSourceTypeMissingMethod(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("AdaptSourceTypeMissingMethod", _resourceCulture), arg0, arg1);
		}

		public static string AdaptTypeMustBeAnInterface(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("AdaptTypeMustBeAnInterface", _resourceCulture), arg0);
		}

		public static string AssemblyCanNotBeLoadedErrorAccessingDeploymentCurrent(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("AssemblyCanNotBeLoadedErrorAccessingDeploymentCurrent", _resourceCulture), arg0);
		}

		public static string AssemblyNotFound(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("AssemblyNotFound", _resourceCulture), arg0);
		}

		public static string BindingBetweenCollectionAndValue(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("BindingBetweenCollectionAndValue", _resourceCulture), arg0, arg1);
		}

		public static string BindingDefinitionUsedWithDifferentObjectTypes(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("BindingDefinitionUsedWithDifferentObjectTypes", _resourceCulture), arg0);
		}

		public static string BindingDependencyPropertyFieldNorPropertyFound(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("BindingDependencyPropertyFieldNorPropertyFound", _resourceCulture), arg0, arg1);
		}

		public static string BindingExpressionAlreadyHasAParent(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("BindingExpressionAlreadyHasAParent", _resourceCulture), arg0);
		}

		public static string BindingPropertyNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("BindingPropertyNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string BindingPropertyNotFound(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("BindingPropertyNotFound", _resourceCulture), arg0, arg1);
		}

		public static string CannotSetCalculatedProperty(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CannotSetCalculatedProperty", _resourceCulture), arg0);
		}

		public static string CannotSetCollectionProperty(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CannotSetCollectionProperty", _resourceCulture), arg0);
		}

		public static string CannotSetParentProperty(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CannotSetParentProperty", _resourceCulture), arg0);
		}

		public static string CantDetachFromAnUnregisteredParent(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CantDetachFromAnUnregisteredParent", _resourceCulture), arg0);
		}

		public static string CantRegisterAssemblyUnderNameTheAssemblyIsAlreadyRegisteredUnderThatName(Object arg0, Object arg1, Object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CantRegisterAssemblyUnderNameTheAssemblyIsAlreadyRegisteredUnderThatName", _resourceCulture), arg0, arg1, arg2);
		}

		public static string CollectionWithNullValuesNotSupportedInProperty(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CollectionWithNullValuesNotSupportedInProperty", _resourceCulture), arg0);
		}

		public static string CommandNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CommandNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string ConverterMustBeAnInstanceOfDataConverter(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ConverterMustBeAnInstanceOfDataConverter", _resourceCulture), arg0, arg1);
		}

		public static string CouldNotFindTokenAt(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CouldNotFindTokenAt", _resourceCulture), arg0);
		}

		public static string CouldntFindDataTypeForType(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CouldntFindDataTypeForType", _resourceCulture), arg0, arg1);
		}

		public static string CreateInstanceNotSupported(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CreateInstanceNotSupported", _resourceCulture), arg0);
		}

		public static string DataReferenceNotResolvedAndLoaderNotDefined(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataReferenceNotResolvedAndLoaderNotDefined", _resourceCulture), arg0);
		}

		public static string DataTypeDoesntHaveAContentProperty(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeDoesntHaveAContentProperty", _resourceCulture), arg0);
		}

		public static string DataTypeDoesntHaveDataTypeInstanceField(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeDoesntHaveDataTypeInstanceField", _resourceCulture), arg0, arg1);
		}

		public static string DataTypeIsNotAPrimitiveType(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeIsNotAPrimitiveType", _resourceCulture), arg0);
		}

		public static string DataTypeIsNotComparable(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeIsNotComparable", _resourceCulture), arg0);
		}

		public static string DataTypeLoaderAlreadyRegistered(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeLoaderAlreadyRegistered", _resourceCulture), arg0);
		}

		public static string DataTypeLoaderNotRegistered(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeLoaderNotRegistered", _resourceCulture), arg0);
		}

		public static string DataTypeNotFound(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeNotFound", _resourceCulture), arg0, arg1);
		}

		public static string DataTypeNotFoundInXmlNamespace(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataTypeNotFoundInXmlNamespace", _resourceCulture), arg0, arg1);
		}

		public static string DependenciesFactoryNoRegisteredFactoryForTheName(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DependenciesFactoryNoRegisteredFactoryForTheName", _resourceCulture), arg0);
		}

		public static string DependenciesFactoryNoRegisteredFactoryForTheType(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DependenciesFactoryNoRegisteredFactoryForTheType", _resourceCulture), arg0);
		}

		public static string DependenciesFactoryNoValidConstructorFound(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DependenciesFactoryNoValidConstructorFound", _resourceCulture), arg0);
		}

		public static string DependencyPropertyNorGetValueMethodFound(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DependencyPropertyNorGetValueMethodFound", _resourceCulture), arg0, arg1);
		}

		public static string EmptyTypeNamespaceUriPrefix(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("EmptyTypeNamespaceUriPrefix", _resourceCulture), arg0);
		}

		public static string EnumNameNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("EnumNameNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string EnumTooBigToBinarySerialization(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("EnumTooBigToBinarySerialization", _resourceCulture), arg0);
		}

		public static string EnumValueNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("EnumValueNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string EventNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("EventNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string ExpectedColonAtIndex(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ExpectedColonAtIndex", _resourceCulture), arg0);
		}

		public static string ExpectedMethodGetInstanceInWrapperType(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ExpectedMethodGetInstanceInWrapperType", _resourceCulture), arg0);
		}

		public static string ExtensionPropertiesMustBeReadWithReadExtensionPropertiesMethod(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ExtensionPropertiesMustBeReadWithReadExtensionPropertiesMethod", _resourceCulture), arg0);
		}

		public static string ExtensionPropertyNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ExtensionPropertyNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string IdAlreadyAssigned(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("IdAlreadyAssigned", _resourceCulture), arg0);
		}

		public static string InvalidElementExtension(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidElementExtension", _resourceCulture), arg0);
		}

		public static string InvalidMarkupExtension(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidMarkupExtension", _resourceCulture), arg0);
		}

		public static string InvalidReadObjectType(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidReadObjectType", _resourceCulture), arg0, arg1);
		}

		public static string InvalidTypeNameFormat(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidTypeNameFormat", _resourceCulture), arg0);
		}

		public static string InvalidTypeNamespaceUriMissingAssembly(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidTypeNamespaceUriMissingAssembly", _resourceCulture), arg0);
		}

		public static string MappingAlreadyRegisteredForTypes(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MappingAlreadyRegisteredForTypes", _resourceCulture), arg0, arg1);
		}

		public static string MappingNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MappingNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string MappingNotDefinedFromTypeToTypeOrBaseTypes(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MappingNotDefinedFromTypeToTypeOrBaseTypes", _resourceCulture), arg0, arg1);
		}

		public static string MissingAssemblyNameInAssemblyQualifiedName(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MissingAssemblyNameInAssemblyQualifiedName", _resourceCulture), arg0);
		}

		public static string NamespaceNotDefinedForPrefix(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("NamespaceNotDefinedForPrefix", _resourceCulture), arg0);
		}

		public static string NoAvailableMigrationPathFromTo(Object arg0, Object arg1, Object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("NoAvailableMigrationPathFromTo", _resourceCulture), arg0, arg1, arg2);
		}

		public static string NonDataObjectsCannotBeDefinedInXmlElement(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("NonDataObjectsCannotBeDefinedInXmlElement", _resourceCulture), arg0, arg1);
		}

		public static string NonDataObjectsMustProvideASerializer(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("NonDataObjectsMustProvideASerializer", _resourceCulture), arg0, arg1);
		}

		public static string NotEnoughSpaceToStorePropertyInBinaryForm(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("NotEnoughSpaceToStorePropertyInBinaryForm", _resourceCulture), arg0);
		}

		public static string NullValueFoundStringPropertiesCannotBeNull(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("NullValueFoundStringPropertiesCannotBeNull", _resourceCulture), arg0, arg1);
		}

		public static string ObjectAlreadyAssociatedWithAContext(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ObjectAlreadyAssociatedWithAContext", _resourceCulture), arg0, arg1);
		}

		public static string ObjectAlreadyHasAParent(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ObjectAlreadyHasAParent", _resourceCulture), arg0);
		}

		public static string ObjectMustHaveTypeOrInheritsFromIt(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ObjectMustHaveTypeOrInheritsFromIt", _resourceCulture), arg0);
		}

		public static string PrimitiveTypeDoesntHaveADefaultConstructorMustProvideADefaultValue(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PrimitiveTypeDoesntHaveADefaultConstructorMustProvideADefaultValue", _resourceCulture), arg0);
		}

		public static string PrimitiveTypeMustHaveASerialierToReadFromBinary(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PrimitiveTypeMustHaveASerialierToReadFromBinary", _resourceCulture), arg0);
		}

		public static string PrimitiveTypeMustHaveASerialierToWriteInBinary(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PrimitiveTypeMustHaveASerialierToWriteInBinary", _resourceCulture), arg0);
		}

		public static string PropertyCannotBeMapped(Object arg0, Object arg1, Object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyCannotBeMapped", _resourceCulture), arg0, arg1, arg2);
		}

		public static string PropertyCannotBeNull(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyCannotBeNull", _resourceCulture), arg0);
		}

		public static string PropertyCollectionItemsNotSerializableValueCannotBeConverted(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyCollectionItemsNotSerializableValueCannotBeConverted", _resourceCulture), arg0, arg1);
		}

		public static string PropertyDoesNotExist(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyDoesNotExist", _resourceCulture), arg0);
		}

		public static string PropertyNorExtensionPropertyDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNorExtensionPropertyDefined", _resourceCulture), arg0, arg1);
		}

		public static string PropertyNotDefined(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotDefined", _resourceCulture), arg0, arg1);
		}

		public static string PropertyNotDefinedInLayout(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotDefinedInLayout", _resourceCulture), arg0);
		}

		public static string PropertyNotDefinedInType(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotDefinedInType", _resourceCulture), arg0, arg1);
		}

		public static string PropertyNotFoundForBinding(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotFoundForBinding", _resourceCulture), arg0, arg1);
		}

		public static string PropertyNotSerializableCannotBeDefinedInContent(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotSerializableCannotBeDefinedInContent", _resourceCulture), arg0);
		}

		public static string PropertyNotSerializableCannotBeSetFromString(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotSerializableCannotBeSetFromString", _resourceCulture), arg0, arg1);
		}

		public static string PropertyNotSerializableCannotGetItAsString(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotSerializableCannotGetItAsString", _resourceCulture), arg0, arg1);
		}

		public static string PropertyNotSerializableValueCannotBeConverted(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PropertyNotSerializableValueCannotBeConverted", _resourceCulture), arg0, arg1);
		}

		public static string ProxyCannotBeDefinedOverADataObject(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ProxyCannotBeDefinedOverADataObject", _resourceCulture), arg0, arg1);
		}

		public static string ProxyEnumCannotBeCreateHere(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ProxyEnumCannotBeCreateHere", _resourceCulture), arg0);
		}

		public static string ProxyPropertyMustBeSetWithProxyValues(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ProxyPropertyMustBeSetWithProxyValues", _resourceCulture), arg0, arg1);
		}

		public static string TaskManagerAssociatiedWithDifferentContextOfTransaction(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TaskManagerAssociatiedWithDifferentContextOfTransaction", _resourceCulture), arg0);
		}

		public static string ThereAreMoreThanOneParentOfTypeT(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ThereAreMoreThanOneParentOfTypeT", _resourceCulture), arg0);
		}

		public static string ThereIsADataSetWithDifferentTypeAndSameNameInContext(Object arg0, Object arg1, Object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ThereIsADataSetWithDifferentTypeAndSameNameInContext", _resourceCulture), arg0, arg1, arg2);
		}

		public static string ThereIsNoConverterForTypes(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ThereIsNoConverterForTypes", _resourceCulture), arg0, arg1);
		}

		public static string TooManyLayouts(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TooManyLayouts", _resourceCulture), arg0);
		}

		public static string TypeAlreadyHasADataTypeCannotCreateAProxy(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeAlreadyHasADataTypeCannotCreateAProxy", _resourceCulture), arg0);
		}

		public static string TypeDoesntCreateDataObjectInstancesItCannotBeRead(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeDoesntCreateDataObjectInstancesItCannotBeRead", _resourceCulture), arg0);
		}

		public static string TypeDoesntHaveADefaultConstructorCannotCreateInstances(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeDoesntHaveADefaultConstructorCannotCreateInstances", _resourceCulture), arg0);
		}

		public static string TypeIsNotAnEntity(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeIsNotAnEntity", _resourceCulture), arg0);
		}

		public static string TypeIsNotAValidEventDelegate(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeIsNotAValidEventDelegate", _resourceCulture), arg0);
		}

		public static string TypeNotFoundInXmlNamespace(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeNotFoundInXmlNamespace", _resourceCulture), arg0, arg1);
		}

		public static string UnbalancedTaskOperations(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("UnbalancedTaskOperations", _resourceCulture), arg0);
		}

		public static string UnexpectedProxyInProxyCollection(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("UnexpectedProxyInProxyCollection", _resourceCulture), arg0);
		}

		public static string UnrecognizedTokenAtIndex(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("UnrecognizedTokenAtIndex", _resourceCulture), arg0);
		}

		public static string ValueDoesntNeedProxy(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ValueDoesntNeedProxy", _resourceCulture), arg0);
		}

		public static string ValueMustBeAnICommandToBeBoundToAnEvent(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ValueMustBeAnICommandToBeBoundToAnEvent", _resourceCulture), arg0, arg1);
		}

		public static string ValuesAddedInCollectionNeedToBeDataProxyForType(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ValuesAddedInCollectionNeedToBeDataProxyForType", _resourceCulture), arg0, arg1);
		}

		public static string WeakHashTableCountConstraintViolatedExpectedCountGotCount(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("WeakHashTableCountConstraintViolatedExpectedCountGotCount", _resourceCulture), arg0, arg1);
		}

		public static string XmlNamespaceNotAvailable(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("XmlNamespaceNotAvailable", _resourceCulture), arg0);
		}

		public static string XmlNamespaceNotDefined(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("XmlNamespaceNotDefined", _resourceCulture), arg0);
		}

		public static string XmlNamespaceNotDefinedInCurrentXmlDocument(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("XmlNamespaceNotDefinedInCurrentXmlDocument", _resourceCulture), arg0);
		}

		public class ResourceNames
		{
			public const string ActionBindingCannotBeUsedWithActionsWithoutAssociatedEvent = "ActionBindingCannotBeUsedWithActionsWithoutAssociatedEvent";
			public const string ActionNotDefined = "ActionNotDefined";
			public const string ActiveTransactionCommitedYouShouldDisposeItBeforeBeginNewOne = "ActiveTransactionCommitedYouShouldDisposeItBeforeBeginNewOne";
			public const string AdapterRegistryAdapterTypeMustBeSubtypeofTargetType = "AdapterRegistryAdapterTypeMustBeSubtypeofTargetType";
			public const string AdapterRegistryAdapterTypeMustHaveASingleArgumentConstructorOrProvideADependenciesFactory = "AdapterRegistryAdapterTypeMustHaveASingleArgumentConstructorOrProvideADependenciesFactory";
			public const string AdapterRegistryAdapterTypeMustHaveASingleConstructor = "AdapterRegistryAdapterTypeMustHaveASingleConstructor";
			public const string AdapterRegistryAdapterTypeMustReceiveTheAdaptedTypeAsFirstArgumentuctor = "AdapterRegistryAdapterTypeMustReceiveTheAdaptedTypeAsFirstArgumentuctor";
			public const string AdapterRegistryInvalidAdapter = "AdapterRegistryInvalidAdapter";
			public const string AdapterRegistryMustBeFrozenBeforeAccessingAdapters = "AdapterRegistryMustBeFrozenBeforeAccessingAdapters";
			public const string AdapterRegistryMustBeUnfrozenBeforeAddingNewAdapter = "AdapterRegistryMustBeUnfrozenBeforeAddingNewAdapter";
			public const string AdapterRegistryNoAvailableAdapter = "AdapterRegistryNoAvailableAdapter";
			public const string AdaptSourceTypeMissingMethod = "AdaptSourceTypeMissingMethod";
			public const string AdaptTypeMustBeAnInterface = "AdaptTypeMustBeAnInterface";
			public const string AssemblyCanNotBeLoadedErrorAccessingDeploymentCurrent = "AssemblyCanNotBeLoadedErrorAccessingDeploymentCurrent";
			public const string AssemblyNotFound = "AssemblyNotFound";
			public const string BindingBetweenCollectionAndValue = "BindingBetweenCollectionAndValue";
			public const string BindingBetweenTwoDependencyObjects = "BindingBetweenTwoDependencyObjects";
			public const string BindingCanOnlyAttachTheSameNotifyEventsInstanceSeveralTimes = "BindingCanOnlyAttachTheSameNotifyEventsInstanceSeveralTimes";
			public const string BindingCollectionsNotFound = "BindingCollectionsNotFound";
			public const string BindingDefinitionUsedWithDifferentObjectTypes = "BindingDefinitionUsedWithDifferentObjectTypes";
			public const string BindingDependencyPropertyFieldNorPropertyFound = "BindingDependencyPropertyFieldNorPropertyFound";
			public const string BindingExpressionAlreadyHasAParent = "BindingExpressionAlreadyHasAParent";
			public const string BindingNotCompiledForSpecifiedTypes = "BindingNotCompiledForSpecifiedTypes";
			public const string BindingNotCreatedWithAllowNotifyEvents = "BindingNotCreatedWithAllowNotifyEvents";
			public const string BindingPropertyNotDefined = "BindingPropertyNotDefined";
			public const string BindingPropertyNotFound = "BindingPropertyNotFound";
			public const string BindingUnbalancedDetachNotifyEvent = "BindingUnbalancedDetachNotifyEvent";
			public const string BindingWithoutADependencyObject = "BindingWithoutADependencyObject";
			public const string BindNotSupportedInEvaluation = "BindNotSupportedInEvaluation";
			public const string CannotChangeTheGuidOfADataObjectTrackedByADataDocument = "CannotChangeTheGuidOfADataObjectTrackedByADataDocument";
			public const string CannotConfigureObjectToTrackChangesUnexpectedBindingFound = "CannotConfigureObjectToTrackChangesUnexpectedBindingFound";
			public const string CannotGetItemType = "CannotGetItemType";
			public const string CannotSetCalculatedProperty = "CannotSetCalculatedProperty";
			public const string CannotSetCollectionProperty = "CannotSetCollectionProperty";
			public const string CannotSetParentProperty = "CannotSetParentProperty";
			public const string CannotSetParentPropertyProperty = "CannotSetParentPropertyProperty";
			public const string CantDetachFromAnUnregisteredParent = "CantDetachFromAnUnregisteredParent";
			public const string CantRegisterAssemblyUnderNameTheAssemblyIsAlreadyRegisteredUnderThatName = "CantRegisterAssemblyUnderNameTheAssemblyIsAlreadyRegisteredUnderThatName";
			public const string CollectionWithNullValuesNotSupported = "CollectionWithNullValuesNotSupported";
			public const string CollectionWithNullValuesNotSupportedInProperty = "CollectionWithNullValuesNotSupportedInProperty";
			public const string CommandNotDefined = "CommandNotDefined";
			public const string ConverterMustBeAnInstanceOfDataConverter = "ConverterMustBeAnInstanceOfDataConverter";
			public const string CouldNotFindTokenAt = "CouldNotFindTokenAt";
			public const string CouldntFindDataTypeForType = "CouldntFindDataTypeForType";
			public const string CreateInstanceNotSupported = "CreateInstanceNotSupported";
			public const string DataContextShouldTrackChangesToSave = "DataContextShouldTrackChangesToSave";
			public const string DataEventCommandSerializerNotDefined = "DataEventCommandSerializerNotDefined";
			public const string DataObjectDoesNotSupportTransactions = "DataObjectDoesNotSupportTransactions";
			public const string DataReferenceNotResolvedAndLoaderNotDefined = "DataReferenceNotResolvedAndLoaderNotDefined";
			public const string DataTypeDoesntHaveAContentProperty = "DataTypeDoesntHaveAContentProperty";
			public const string DataTypeDoesntHaveDataTypeInstanceField = "DataTypeDoesntHaveDataTypeInstanceField";
			public const string DataTypeIsNotAPrimitiveType = "DataTypeIsNotAPrimitiveType";
			public const string DataTypeIsNotComparable = "DataTypeIsNotComparable";
			public const string DataTypeLoaderAlreadyRegistered = "DataTypeLoaderAlreadyRegistered";
			public const string DataTypeLoaderNotRegistered = "DataTypeLoaderNotRegistered";
			public const string DataTypeNotFound = "DataTypeNotFound";
			public const string DataTypeNotFoundInXmlNamespace = "DataTypeNotFoundInXmlNamespace";
			public const string DefaultStoreMustBeSpecifiedWithTrackChanges = "DefaultStoreMustBeSpecifiedWithTrackChanges";
			public const string DependenciesFactoryInvalidFirstArgumentType = "DependenciesFactoryInvalidFirstArgumentType";
			public const string DependenciesFactoryMoreFirstArgumentsThanActualArguments = "DependenciesFactoryMoreFirstArgumentsThanActualArguments";
			public const string DependenciesFactoryNoRegisteredFactoryForTheGivenType = "DependenciesFactoryNoRegisteredFactoryForTheGivenType";
			public const string DependenciesFactoryNoRegisteredFactoryForTheName = "DependenciesFactoryNoRegisteredFactoryForTheName";
			public const string DependenciesFactoryNoRegisteredFactoryForTheType = "DependenciesFactoryNoRegisteredFactoryForTheType";
			public const string DependenciesFactoryNoValidConstructorFound = "DependenciesFactoryNoValidConstructorFound";
			public const string DependencyListNotMarkedToUpdate = "DependencyListNotMarkedToUpdate";
			public const string DependencyPropertyNorGetValueMethodFound = "DependencyPropertyNorGetValueMethodFound";
			public const string DynamicObjectMustBeUsedWithDynamicTypes = "DynamicObjectMustBeUsedWithDynamicTypes";
			public const string EmptyTypeNamespaceUriPrefix = "EmptyTypeNamespaceUriPrefix";
			public const string EnumNameNotDefined = "EnumNameNotDefined";
			public const string EnumTooBigToBinarySerialization = "EnumTooBigToBinarySerialization";
			public const string EnumValueNotDefined = "EnumValueNotDefined";
			public const string ErrorAccessingDeploymentCurrent = "ErrorAccessingDeploymentCurrent";
			public const string EventHandlersNotMarkedToRaiseEvent = "EventHandlersNotMarkedToRaiseEvent";
			public const string EventNotDefined = "EventNotDefined";
			public const string ExpectedColonAtIndex = "ExpectedColonAtIndex";
			public const string ExpectedMethodGetInstanceInWrapperType = "ExpectedMethodGetInstanceInWrapperType";
			public const string ExtensionPropertiesMustBeReadWithReadExtensionPropertiesMethod = "ExtensionPropertiesMustBeReadWithReadExtensionPropertiesMethod";
			public const string ExtensionPropertyNotDefined = "ExtensionPropertyNotDefined";
			public const string GetDataTypeWasNotCorrectlyOverwritten = "GetDataTypeWasNotCorrectlyOverwritten";
			public const string IdAlreadyAssigned = "IdAlreadyAssigned";
			public const string InternalErrorDependencyPropertyTypeNotLoaded = "InternalErrorDependencyPropertyTypeNotLoaded";
			public const string InvalidArgumentCount = "InvalidArgumentCount";
			public const string InvalidBinaryDataFormat = "InvalidBinaryDataFormat";
			public const string InvalidElementExtension = "InvalidElementExtension";
			public const string InvalidMarkupExtension = "InvalidMarkupExtension";
			public const string InvalidReadObjectType = "InvalidReadObjectType";
			public const string InvalidTypeNameFormat = "InvalidTypeNameFormat";
			public const string InvalidTypeNamespaceUriMissingAssembly = "InvalidTypeNamespaceUriMissingAssembly";
			public const string LockAlreadyInProcessDeadlock = "LockAlreadyInProcessDeadlock";
			public const string LockTimeout = "LockTimeout";
			public const string MappingAlreadyRegisteredForTypes = "MappingAlreadyRegisteredForTypes";
			public const string MappingBetweenSameTypesInContext = "MappingBetweenSameTypesInContext";
			public const string MappingNotDefined = "MappingNotDefined";
			public const string MappingNotDefinedFromTypeToTypeOrBaseTypes = "MappingNotDefinedFromTypeToTypeOrBaseTypes";
			public const string MissingAssemblyNameInAssemblyQualifiedName = "MissingAssemblyNameInAssemblyQualifiedName";
			public const string MissingReferenceRefAttribute = "MissingReferenceRefAttribute";
			public const string NamespaceNotDefinedForPrefix = "NamespaceNotDefinedForPrefix";
			public const string NoAvailableMigrationPathFromTo = "NoAvailableMigrationPathFromTo";
			public const string NonDataObjectsCannotBeDefinedInXmlElement = "NonDataObjectsCannotBeDefinedInXmlElement";
			public const string NonDataObjectsMustProvideASerializer = "NonDataObjectsMustProvideASerializer";
			public const string NoObjectToRead = "NoObjectToRead";
			public const string NoOpenTaskForOperation = "NoOpenTaskForOperation";
			public const string NoTaskToRedo = "NoTaskToRedo";
			public const string NoTaskToUndo = "NoTaskToUndo";
			public const string NotEnoughSpaceToStorePropertyInBinaryForm = "NotEnoughSpaceToStorePropertyInBinaryForm";
			public const string NotOwnedByThisTransactionManager = "NotOwnedByThisTransactionManager";
			public const string NullValueFoundStringPropertiesCannotBeNull = "NullValueFoundStringPropertiesCannotBeNull";
			public const string ObjectAlreadyAssociatedWithAContext = "ObjectAlreadyAssociatedWithAContext";
			public const string ObjectAlreadyAssociatedWithATransactionCannotDefineALoadData = "ObjectAlreadyAssociatedWithATransactionCannotDefineALoadData";
			public const string ObjectAlreadyHasAParent = "ObjectAlreadyHasAParent";
			public const string ObjectDataTypeIsNotSerializable = "ObjectDataTypeIsNotSerializable";
			public const string ObjectDoesNotHaveParentOfExpectedType = "ObjectDoesNotHaveParentOfExpectedType";
			public const string ObjectMustHaveTypeOrInheritsFromIt = "ObjectMustHaveTypeOrInheritsFromIt";
			public const string PrimitiveTypeDoesntHaveADefaultConstructorMustProvideADefaultValue = "PrimitiveTypeDoesntHaveADefaultConstructorMustProvideADefaultValue";
			public const string PrimitiveTypeMustHaveASerialierToReadFromBinary = "PrimitiveTypeMustHaveASerialierToReadFromBinary";
			public const string PrimitiveTypeMustHaveASerialierToWriteInBinary = "PrimitiveTypeMustHaveASerialierToWriteInBinary";
			public const string PropertyCannotBeMapped = "PropertyCannotBeMapped";
			public const string PropertyCannotBeNull = "PropertyCannotBeNull";
			public const string PropertyCollectionItemsNotSerializableValueCannotBeConverted = "PropertyCollectionItemsNotSerializableValueCannotBeConverted";
			public const string PropertyDoesNotExist = "PropertyDoesNotExist";
			public const string PropertyNorExtensionPropertyDefined = "PropertyNorExtensionPropertyDefined";
			public const string PropertyNotDefined = "PropertyNotDefined";
			public const string PropertyNotDefinedInLayout = "PropertyNotDefinedInLayout";
			public const string PropertyNotDefinedInType = "PropertyNotDefinedInType";
			public const string PropertyNotFoundForBinding = "PropertyNotFoundForBinding";
			public const string PropertyNotSerializableCannotBeDefinedInContent = "PropertyNotSerializableCannotBeDefinedInContent";
			public const string PropertyNotSerializableCannotBeSetFromString = "PropertyNotSerializableCannotBeSetFromString";
			public const string PropertyNotSerializableCannotGetItAsString = "PropertyNotSerializableCannotGetItAsString";
			public const string PropertyNotSerializableValueCannotBeConverted = "PropertyNotSerializableValueCannotBeConverted";
			public const string ProxyCannotBeDefinedOverADataObject = "ProxyCannotBeDefinedOverADataObject";
			public const string ProxyEnumCannotBeCreateHere = "ProxyEnumCannotBeCreateHere";
			public const string ProxyPropertyMustBeSetWithProxyValues = "ProxyPropertyMustBeSetWithProxyValues";
			public const string StringMustHaveLength1 = "StringMustHaveLength1";
			public const string TaskManagerAssociatiedWithDifferentContextOfTransaction = "TaskManagerAssociatiedWithDifferentContextOfTransaction";
			public const string ThereAreMoreThanOneParentOfTypeT = "ThereAreMoreThanOneParentOfTypeT";
			public const string ThereIsADataSetWithDifferentTypeAndSameNameInContext = "ThereIsADataSetWithDifferentTypeAndSameNameInContext";
			public const string ThereIsNoContainerType = "ThereIsNoContainerType";
			public const string ThereIsNoConverterForTypes = "ThereIsNoConverterForTypes";
			public const string TooManyLayouts = "TooManyLayouts";
			public const string TransactionAlreadyCommited = "TransactionAlreadyCommited";
			public const string TransactionAlreadyInProgress = "TransactionAlreadyInProgress";
			public const string TransactionAlreadyRejected = "TransactionAlreadyRejected";
			public const string TransactionNoActiveCannotCommitOrRejectChanges = "TransactionNoActiveCannotCommitOrRejectChanges";
			public const string TransactionWasCommitCannotRejectChanges = "TransactionWasCommitCannotRejectChanges";
			public const string TransactionWasRejectedCannotCommitChanges = "TransactionWasRejectedCannotCommitChanges";
			public const string TypeAlreadyHasADataTypeCannotCreateAProxy = "TypeAlreadyHasADataTypeCannotCreateAProxy";
			public const string TypeDoesntCreateDataObjectInstancesItCannotBeRead = "TypeDoesntCreateDataObjectInstancesItCannotBeRead";
			public const string TypeDoesntHaveADefaultConstructorCannotCreateInstances = "TypeDoesntHaveADefaultConstructorCannotCreateInstances";
			public const string TypeIsNotAnEntity = "TypeIsNotAnEntity";
			public const string TypeIsNotAValidEventDelegate = "TypeIsNotAValidEventDelegate";
			public const string TypeNotFoundInXmlNamespace = "TypeNotFoundInXmlNamespace";
			public const string UnbalancedTaskOperations = "UnbalancedTaskOperations";
			public const string UndoOnOpenTask = "UndoOnOpenTask";
			public const string UnexpectedlyReachedEndOfString = "UnexpectedlyReachedEndOfString";
			public const string UnexpectedProxyInProxyCollection = "UnexpectedProxyInProxyCollection";
			public const string UnknownTypeCode = "UnknownTypeCode";
			public const string UnrecognizedAction = "UnrecognizedAction";
			public const string UnrecognizedTokenAtIndex = "UnrecognizedTokenAtIndex";
			public const string ValidateMethodIsOnlyUsedForExtensionProperties = "ValidateMethodIsOnlyUsedForExtensionProperties";
			public const string ValueDoesntNeedProxy = "ValueDoesntNeedProxy";
			public const string ValueMustBeAnICommandToBeBoundToAnEvent = "ValueMustBeAnICommandToBeBoundToAnEvent";
			public const string ValueNotAvailable = "ValueNotAvailable";
			public const string ValuesAddedInCollectionNeedToBeDataProxyForType = "ValuesAddedInCollectionNeedToBeDataProxyForType";
			public const string ValueTypeNotCorrespondToNullableType = "ValueTypeNotCorrespondToNullableType";
			public const string WeakHashTableCountConstraintViolatedExpectedCountGotCount = "WeakHashTableCountConstraintViolatedExpectedCountGotCount";
			public const string WeakHashTableCountConstraintViolatedExpectedValueEqualValue = "WeakHashTableCountConstraintViolatedExpectedValueEqualValue";
			public const string WeakHashTableCountConstraintViolatedKeyDoesNotExist = "WeakHashTableCountConstraintViolatedKeyDoesNotExist";
			public const string XmlNamespaceNotAvailable = "XmlNamespaceNotAvailable";
			public const string XmlNamespaceNotDefined = "XmlNamespaceNotDefined";
			public const string XmlNamespaceNotDefinedInCurrentXmlDocument = "XmlNamespaceNotDefinedInCurrentXmlDocument";
			public const string XmlReaderMustBeOverAnElement = "XmlReaderMustBeOverAnElement";
			public const string YouMustModifyObjectsInsideATransaction = "YouMustModifyObjectsInsideATransaction";
		}
	}
	#endregion
}
