/*
 * Clones DataObject instances through a CloneWriter, with overloads that pick the writer: the
 * plain CloneWriter, a writer that also copies the Uuid extension property, or one that also drops
 * an explicit list of properties. Each writer subclass changes only IgnoreProperty and defers to
 * the base rule for everything else.
 */
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;


namespace Synetors.Models.Data.Clone {
    public static class CloneExtensions {

        public static T Clone<T>( this T source ) where T : DataObject {
            // Defaults to not copying the Uuid, so the clone's Uuid follows whatever the base
            // CloneWriter rules decide.
            return source.Clone<T>( false );
        }

        public static T Clone<T>( this T source, bool cloneUuid ) where T : DataObject {
            return source.Clone<T>( cloneUuid ? ( CloneWriter )new WithUuidCloneWriter() : new CloneWriter() );
        }

        /// <summary>
        /// Passing no ignored properties yields an empty params array, so only the uuid flag then
        /// changes the base rules.
        /// </summary>
        public static T Clone<T>( this T source, bool cloneUuid, params DataProperty[] ignoredProperties ) where T : DataObject {
            return source.Clone<T>( new IgnorePropertyCloneWriter( cloneUuid, ignoredProperties ) );
        }

        public static T Clone<T>( this T source, CloneWriter writer ) where T : DataObject {
            return writer.Clone<T>( source );
        }

        #region IgnorePropertyCloneWriter
        private class IgnorePropertyCloneWriter : CloneWriter {
            private readonly bool _includeUuid;
            private readonly DataProperty[] _ignoredProperties;

            public IgnorePropertyCloneWriter( bool cloneUuid, DataProperty[] ignoredProperties ) {
                _includeUuid = cloneUuid;
                _ignoredProperties = ignoredProperties;
            }

            protected override bool IgnoreProperty( DataProperty property, CloneRuleMetadata rules ) {
                // A listed property is dropped even when it is the Uuid property and cloneUuid is
                // true; any other property follows the base rule, except that the Uuid property is
                // kept when cloneUuid is set.
                return
                    // Force the ignore on ignored properties.
                    System.Array.IndexOf( _ignoredProperties, property ) != -1 ||
                    ( base.IgnoreProperty( property, rules ) &&
                        ( !_includeUuid || property != DataId.UuidExtensionProperty ) );
            }
        }
        #endregion // IgnorePropertyCloneWriter

        #region WithUuidCloneWriter
        private class WithUuidCloneWriter : CloneWriter {
            protected override bool IgnoreProperty( DataProperty property, CloneRuleMetadata rules ) {
                // The Uuid property is never ignored here; every other property follows the base
                // rule.
                return base.IgnoreProperty( property, rules ) && property != DataId.UuidExtensionProperty;
            }
        }
        #endregion // WithUuidCloneWriter
    }
}
