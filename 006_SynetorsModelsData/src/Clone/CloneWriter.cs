/*
 * Copies DataObject graphs by acting as the property writer that DataSerializer.Write feeds: each
 * value a source writes for a property is set on the current target object instead of being
 * stored. Clone creates the root copy and CopyTo serializes a source into it, recursing through
 * WriteDataObject, WriteObject and the collection item loop for nested objects. A shared identity
 * map from source to copy makes each mapped source object copied once, so shared references and
 * cycles stay shared in the copy. The map survives across Clone calls until Reset, so several
 * copies made by one writer share nested instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data.Clone
{
    public class CloneWriter : IDataPropertyWriter
    {
        /// <summary>
        /// Maps each visited source data object, collection and array to its copy; a second
        /// encounter reuses that copy and skips copying its values again.
        /// </summary>
        private readonly Dictionary<object, object> _identityMap;
        /// <summary>
        /// The object that incoming Write calls set values on; CopyTo swaps it for each nested
        /// object and restores the outer one afterwards.
        /// </summary>
        private DataObject _target;
        /// <summary>
        /// Rules used when a property carries no CloneRuleMetadata, so unannotated properties are
        /// copied deep.
        /// </summary>
        private static readonly CloneRuleMetadata _DefaultRules = new CloneRuleMetadata() { Option = CloneOption.Deep };

        #region Constructor

        public CloneWriter() 
        {
            _identityMap = new Dictionary<object, object>();
        }
        #endregion //Constructor

        #region Properties

        #region IdentityMap

        protected Dictionary<object, object> IdentityMap
        {
            get { return _identityMap; }
        }

        #endregion //IdentityMap

        #endregion //Properties

        #region Methods

        #region Public

        /// <summary>
        /// If source was already copied by an earlier Clone without Reset, the earlier copy is
        /// returned unchanged; the root has no property, so no clone rules apply to it.
        /// </summary>
        public T Clone<T>( T source ) where T : DataObject
        {
            bool isNew;
            T target = New<T>( source, null, out isNew );

            if ( isNew )
                CopyTo<DataObject>( null, source, target );

            return target;
        }

        /// <summary>
        /// Clearing the map makes the next Clone build new copies instead of returning or reusing
        /// ones from earlier calls.
        /// </summary>
        public void Reset()
        {
            _identityMap.Clear();
            _target = null;
        }

        #endregion //Public

        #region Protected

        /// <summary>
        /// Writes every property of source into target through the serializer, then copies
        /// collection items, which the property writes do not cover.
        /// </summary>
        protected virtual void CopyTo<T>(DataProperty property, DataObject source, DataObject target)
        {
            DataObject oldTarget = _target;

            // Set before Write so the Write callbacks land on this target; restored at the end so
            // an outer CopyTo continues on its own target.
            _target = target;

            DataSerializer.Write( this, source );

            // The source may be a data collection and we also need to clone 
            // the items.
            IDataCollection sourceCollection = source as IDataCollection;
            if(sourceCollection != null)
            {
                IDataCollection targetCollection = (IDataCollection)_target;

                // && binds tighter than ||: items are added as the same references when the owning
                // property has a Shallow rule, or when the item type is primitive and not Object,
                // regardless of property.
                if (property is null == false &&
                    this.ShallowCopy(property, property.GetMetadata<CloneRuleMetadata>() ?? _DefaultRules) ||

                    sourceCollection.ItemType.IsPrimitiveType &&
                    sourceCollection.ItemType != DataBuiltInTypes.Object)
                {
                    targetCollection.AddRange(sourceCollection);
                }
                else
                {
                    // Cache of the last item's CLR type and its data type, so a run of same-typed
                    // items needs one catalog lookup; items string, string, Guid take two lookups.
                    Type itemType = null;
                    DataType dataType = null;

                    int count = sourceCollection.Count;
                    for( int i = 0; i < count; i++ )
                    {
                        object item = ((IList)sourceCollection)[i];

                        if(item is null)
                        {
                            targetCollection.Add(item);
                            continue;
                        }

                        DataObject dataObjectItem = item as DataObject;
                        if(dataObjectItem != null)
                        {
                            bool isNewItem;
                            // The copy is added before its values are copied, and New maps it
                            // first, so an item that reaches itself again gets this same copy.
                            DataObject targetItem = New<DataObject>( dataObjectItem, property, out isNewItem );

                            targetCollection.Add(targetItem);

                            if(isNewItem)
                                CopyTo<DataObject>( property, dataObjectItem, targetItem );
                            continue;
                        }

                        Type t = item.GetType();
                        if(t.IsPrimitive)
                        {
                            targetCollection.Add(item);
                            continue;
                        }

                        if(itemType != t)
                        {
                            itemType = t;
                            dataType = DataTypeCatalog.GetDataType(itemType);
                        }

                        if( dataType.Serializer != null )
                        {
                            // Round-trips the item through its serializer's string form to get a
                            // separate instance; items whose type has no serializer are added as
                            // the same reference.
                            object newItem = dataType.Serializer.ObjectFromString(dataType, dataType.Serializer.ObjectToString(dataType, item));

                            targetCollection.Add(newItem);
                        }
                        else
                        {
                            targetCollection.Add(item);
                        }
                    }
                }
            }

            _target = oldTarget;
        }

        /// <summary>
        /// A property is skipped when it is not cloneable or its rule is Ignore.
        /// </summary>
        protected virtual bool IgnoreProperty(DataProperty property, CloneRuleMetadata rules)
        {
            return !property.IsCloneable || rules.Option == CloneOption.Ignore;
        }

        /// <summary>
        /// Only an explicit Shallow rule gives a shallow copy; the default rule is Deep, so this is
        /// false for unannotated properties.
        /// </summary>
        protected virtual bool ShallowCopy(DataProperty property, CloneRuleMetadata rules)
        {
            return rules.Option == CloneOption.Shallow;
        }

        /// <summary>
        /// Creates an empty instance of the source's runtime data type and reports it as new, so
        /// callers fill it with CopyTo; an override that returns an existing object can set isNew
        /// false to skip that copying.
        /// </summary>
        protected virtual T Clone<T>(T source, DataProperty property, out bool isNew) where T : DataObject
        {
            isNew = true;
            DataType sourceDataType = source.GetDataType();
            T target = sourceDataType.CreateInstance() as T;
            return target;
        }
        #endregion //Protected

        #region Private

        /// <summary>
        /// Returns the mapped copy if there is one; otherwise creates it and maps it before any
        /// values are copied, so a cycle back to source during copying resolves to this copy.
        /// </summary>
        private T New<T>(T source, DataProperty property, out bool isNew)
            where T : DataObject
        {
            object target;
            if (_identityMap.TryGetValue(source, out target))
            {
                isNew = false;
                return (T)target;
            }

            T clone = this.Clone(source, property, out isNew);
            _identityMap.Add(source, clone);
            return clone;
        }

        /// <summary>
        /// Assigns the value directly unless the property is ignored, so reference values passed
        /// here, such as a byte array, are shared with the source.
        /// </summary>
        private void WritePrimitive( DataProperty property, object value )
        {
            CloneRuleMetadata rules = property.GetMetadata<CloneRuleMetadata>() ?? _DefaultRules;

            if(IgnoreProperty( property, rules ) == false)
                property.SetValue(_target, value);
        }

        #endregion //Private

        #endregion //Methods

        #region IDataPropertyWriter Members

        void IDataPropertyWriter.WriteBool( DataProperty prop, bool value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteByte( DataProperty prop, byte value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteByteArray( DataProperty prop, byte[] buffer )
        {
            WritePrimitive( prop, buffer );
        }

        /// <summary>
        /// Copies only the requested range into a new array; offset 2 and count 3 take buffer[2],
        /// buffer[3] and buffer[4].
        /// </summary>
        void IDataPropertyWriter.WriteByteArray( DataProperty prop, byte[] buffer, int offset, int count )
        {
            byte[] data = new byte[count];
            Array.Copy( buffer, offset, data, 0, count );
            WritePrimitive( prop, data );
        }

        void IDataPropertyWriter.WriteChar( DataProperty prop, char value )
        {
            WritePrimitive( prop, value );
        }

        /// <summary>
        /// Ignored properties leave the target untouched and null sets null; a non-collection
        /// object is shared under Shallow and otherwise copied through New, while a collection
        /// fills the target's existing collection.
        /// </summary>
        void IDataPropertyWriter.WriteDataObject( DataProperty prop, DataObject obj )
        {
            CloneRuleMetadata rules = prop.GetMetadata<CloneRuleMetadata>() ?? _DefaultRules;

            if(IgnoreProperty( prop, rules ))
                return;

            if ( obj != null )
            {
                if ( prop.Type.IsCollection == false )
                {
                    if( ShallowCopy( prop, rules ) )
                    {
                        prop.SetValue( _target, obj );
                    }
                    else
                    {
                        bool isNew;
                        DataObject target = New<DataObject>( obj, prop, out isNew );
                        // The copy is assigned before its values are copied, so the target
                        // property holds it even when it was already mapped and isNew is false.
                        prop.SetValue(_target, target);

                        if ( isNew )
                        {
                            CopyTo<DataObject>( prop, obj, target );
                        }
                    }
                }
                else
                {
                    // A collection already mapped has been filled, so it is skipped rather than
                    // filled twice.
                    if ( _identityMap.ContainsKey(obj) == false)
                    {
                        // Uses the collection the target already holds for this property instead
                        // of creating one, and maps it before filling.
                        DataObject target = (DataObject)prop.GetValue(_target);
                        _identityMap.Add(obj, target);
                        CopyTo<DataObject>( prop, obj, target );
                    }
                }
            }
            else
            {
                prop.SetValue( _target, null );
            }
        }

        void IDataPropertyWriter.WriteDateTime( DataProperty prop, DateTime value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteDecimal( DataProperty prop, decimal value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteDouble( DataProperty prop, double value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteEnum( DataProperty prop, int value, bool flags )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteFloat( DataProperty prop, float value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteGuid( DataProperty prop, Guid value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteInt( DataProperty prop, int value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteLong( DataProperty prop, long value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteObject( DataProperty prop, object obj )
        {
            CloneRuleMetadata rules = prop.GetMetadata<CloneRuleMetadata>() ?? _DefaultRules;

            if(IgnoreProperty( prop, rules ))
                return;

            // Primitive values other than Object, and enums, are assigned as given.
            if ( (prop.Type.IsPrimitiveType && prop.Type != DataBuiltInTypes.Object)
                || prop.Type.IsEnumType)
            {
                prop.SetValue( _target, obj );
                return;
            }

            DataObject sourceObject = obj as DataObject;
            if(sourceObject != null)
            {
                ((IDataPropertyWriter)this).WriteDataObject( prop, sourceObject );
                return;
            }

            // Handle if the object is an array
            Array sourceArray = obj as Array;
            if(sourceArray != null)
            {
                Type type = sourceArray.GetType().GetElementType();

                // Check if we have already cloned this array
                object target;
                if(_identityMap.TryGetValue(sourceArray, out target) == false)
                {
                    // A new array with copied elements is built only for DataObject element types
                    // without a Shallow rule; other arrays are copied with Array.Clone, whose
                    // elements are the same references.
                    if( type.IsPrimitive == false &&
                        (type.IsSubclassOf(typeof(DataObject)) ||
                         type == typeof(DataObject)) &&
                        ShallowCopy(prop, rules) == false )
                    {
                        Array array = Array.CreateInstance( type, sourceArray.Length );
                        for ( int i = 0; i < sourceArray.Length; i++ )
                        {
                            DataObject dataObject = sourceArray.GetValue(i) as DataObject;

                            if ( dataObject != null )
                            {
                                bool isNew;
                                DataObject newItem = New<DataObject>( dataObject, prop, out isNew );
                                array.SetValue(newItem, i);

                                if ( isNew )
                                    CopyTo<DataObject>( prop, dataObject, newItem );
                            }
                            else
                            {
                                array.SetValue( null, i );
                            }
                        }

                        target = array;
                    }
                    else
                    {
                        target = sourceArray.Clone();
                    }

                    _identityMap.Add(sourceArray, target);
                }

                prop.SetValue(_target, target);
                return;
            }

            // Any other value, such as the System.Type values DataBindings writes, is assigned as
            // the same reference.
            prop.SetValue( _target, obj );
        }

        void IDataPropertyWriter.WriteShort( DataProperty prop, short value )
        {
            WritePrimitive( prop, value );
        }

        void IDataPropertyWriter.WriteString( DataProperty prop, string value )
        {
            WritePrimitive( prop, value );
        }

        #endregion
    }
}
