namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using Synetors.Models.Data.Serialization;

    #endregion // Using Directives

    /// <summary>
    /// Represents a type definition for a collection type.
    /// </summary>
    public class DataCollectionType : DataType
    {
        #region Constructor

        internal DataCollectionType(string ns, string name, DataTypeKind kind, Type instanceType, Type baseType, Type[] typeArguments, Func<DataType, object> createInstanceFunc, Action<DataType, DataCollection<DataMember>> loadMembersAction, DataSerializer serializer)
            : base(ns, name, kind, instanceType, baseType, typeArguments, createInstanceFunc, loadMembersAction, serializer)
        { }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the most specific item type of a collection.
        /// </summary>
        public override DataType ItemType
        {
            get
            {
                // Any arity other than exactly one type argument falls back to Object, which
                // includes non-generic collections and multi-argument types.
                if (TypeArguments.Length != 1)
                    return DataBuiltInTypes.Object;

                return TypeArguments[0];
            }
        }

        /// <summary>
        /// Gets a value indicating whether the type represents a collection of types.
        /// </summary>
        public override bool IsCollection { get { return true; } }

        #endregion // Properties
    }
}
