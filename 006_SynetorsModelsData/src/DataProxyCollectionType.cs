namespace Synetors.Models.Data
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the type of a <see cref="DataProxyCollection&lt;T&gt;"/> defined for a given type.
    /// </summary>
    public class DataProxyCollectionType : DataProxyType
    {

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="DataProxyCollectionType"/>
        /// </summary>
        /// <param name="type">The declaring CLR type</param>
        /// <param name="instanceType">CLR type of this instance.</param>
        /// <param name="createInstanceFunc">Delegate that can create instances of this type.</param>
        /// <param name="createInstanceFromValueFunc">Creates the instance from the given value.</param>
        /// <param name="generatedPropertyCount">The number of generated property fields.</param>
        internal DataProxyCollectionType(Type type,
            Type instanceType,
            Func<DataType, object> createInstanceFunc,
            Func<DataProxyType, object, IDataProxy> createInstanceFromValueFunc,
            int generatedPropertyCount)
            : base(type, instanceType, createInstanceFunc, createInstanceFromValueFunc, generatedPropertyCount)
        {
        }
        #endregion //Constructors

        #region Properties

        #region Public Instance Properties

        #region ItemType
        /// <summary>
        /// Computed once on first read and cached.
        /// </summary>
        private DataType _itemType;

        /// <summary>
        /// Gets the type of the items in this collection type.
        /// </summary>
        public override DataType ItemType
        {
            get
            {
                if (this._itemType == null)
                {
                    // Non-generic lists keep Object as the item type.
                    this._itemType = DataBuiltInTypes.Object;
                    if (this.TargetType.IsGenericType)
                    {
                        Type[] interfaces = this.TargetType.GetInterfaces();
                        for (int i = 0; i < interfaces.Length; i++)
                        {
                            // The last ICollection<> interface found wins, so a type implementing
                            // several takes the item type of the last one.
                            if (interfaces[i].IsGenericType && interfaces[i].GetGenericTypeDefinition() == typeof(ICollection<>))
                                this._itemType = DataTypeCatalog.GetDataType(interfaces[i].GetGenericArguments()[0], true);
                        }
                    }
                }
                return this._itemType;
            }
        }
        #endregion

        #region IsCollection

        /// <summary>
        /// Returns true because this object represents a collection.
        /// </summary>
        public override bool IsCollection
        {
            get { return true; }
        }
        #endregion //IsCollection

        #endregion //Public Instance Properties
        #endregion
    }
}
