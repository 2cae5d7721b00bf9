/*
 * Attribute holding two types, one for data store requirements and one for the loader, fixed at
 * construction; they match the two Type arguments that ReportItemProcessorDataStorageProxy takes.
 */
using System;

namespace Synetors.Reports.Engine
{
    internal sealed class RequireDataStoreAttribute : Attribute
    {
        public RequireDataStoreAttribute(Type dataStoreRequirementsType, Type dataStoreLoaderType)
        {
            DataStoreRequirementsType = dataStoreRequirementsType;
            DataStoreLoaderType = dataStoreLoaderType;
        }

        public Type DataStoreRequirementsType { get; private set; }

        public Type DataStoreLoaderType { get; private set; }
    }
}
