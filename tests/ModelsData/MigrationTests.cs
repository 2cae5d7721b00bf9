/*
 * Checks that XML documents written at an older model version are brought up to the current one
 * while DataXmlReader loads them. Note declares version "2" through RootModelMetadata, and each
 * test document states its version and root type name in a Synetors.Models processing instruction.
 * Migrations come either from the static DataMigration registry or from a DataMigrationManager
 * passed in the reader settings. A manager chains steps by source and target version, mixing
 * reader-level and DOM-level migrators, and throws MigrationException when no chain reaches the
 * current version.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Models.Data.Serialization.Migration;
using Synetors.Tests.Model;
using Xunit;

namespace Synetors.Tests.Model
{
    /// <summary>
    /// A model type at document version "2" (RootModelMetadata): version "1" called Title "Caption".
    /// </summary>
    public class Note : DataObject
    {
        public static readonly DataType DataTypeInstance;
        public static readonly DataProperty TitleProperty;

        static Note()
        {
            // Created first because TitleProperty's Create call needs the type; the metadata then
            // marks Note as a root model at version "2", the version a reader migrates to.
            DataTypeInstance = new DataType("Synetors.Tests.Model", "Note", DataTypeKind.CompositeType,
                typeof(Note), typeof(DataObject), null, t => new Note(), LoadTypeMembers, null);
            TitleProperty = DataProperty.Create(DataTypeInstance, "Title", typeof(string), "", DataPropertyFlags.None);
            DataObjectImpl.AddMetadata(DataTypeInstance, new RootModelMetadata { Version = "2", Name = "Note" });
        }

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Add(TitleProperty);
        }

        /// <summary>
        /// Starts at "", the same default the property descriptor is given.
        /// </summary>
        private string _title = "";

        public override DataType GetDataType() { return DataTypeInstance; }

        protected override void WriteValues(IDataPropertyWriter writer)
        {
            // Title is written even when empty, so every saved note carries the attribute.
            writer.WriteString(TitleProperty, _title);
            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            if (ReferenceEquals(prop, TitleProperty)) return Title;
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            if (ReferenceEquals(prop, TitleProperty)) { Title = (string)value; return; }
            base.SetValue(prop, value);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    // Validation comes before the store call, so it sees the new value while
                    // _title still holds the old one.
                    DataObjectImpl.ValidateStringValue(value, "Title");
                    DataObjectImpl.SetValue(this, TitleProperty, value, null, ref _title);
                }
            }
        }
    }
}

namespace Synetors.Tests
{
    public class MigrationTests
    {
        [Fact]
        public void OldDocumentIsMigratedByRegisteredMigrationWhileRead()
        {
            // Registered in the static registry, which the reader consults here without any
            // settings; the step moves the Caption value into a Title attribute.
            DataMigration.Register("Note", "1", "2", (document, services) =>
            {
                XAttribute caption = document.Root.Attribute("Caption");
                document.Root.SetAttributeValue("Title", caption.Value);
                caption.Remove();
            });
            // A document written now carries the current version and loads unchanged.
            string current = DataXmlWriter.SaveToString(new Note { Title = "now" });
            Assert.Equal("now", DataXmlReader.LoadFromString<Note>(current).Title);

            // Version "1" in the processing instruction triggers the step, so the Caption value
            // ends up in Title.
            var old = DataXmlReader.LoadFromString<Note>(
                "<?Synetors.Models version=\"1\" name=\"Note\"?><Note xmlns=\"urn:synetors-tests\" Caption=\"old\" />");
            Assert.Equal("old", old.Title);
        }

        /// <summary>
        /// Reader-level step from "0" to "1": it buffers the whole input in an XDocument, renames
        /// Text to Caption and hands back a reader over the result.
        /// </summary>
        private class RenameAttribute : DataXmlReaderMigrator
        {
            public RenameAttribute() : base("Note", "0", "1") { }

            public override XmlReader Migrate(XmlReader source, IDataDocumentProvider provider)
            {
                var document = XDocument.Load(source);
                XAttribute text = document.Root.Attribute("Text");
                document.Root.SetAttributeValue("Caption", text.Value);
                text.Remove();
                return document.CreateReader();
            }
        }

        /// <summary>
        /// DOM-level step that ends at "2"; the type name and source version are parameters so one
        /// class serves the chaining, wildcard and error tests.
        /// </summary>
        private class CaptionToTitle : DataXmlDomMigrator
        {
            public CaptionToTitle(string typeName, string sourceVersion) : base(typeName, sourceVersion, "2") { }

            public override XDocument Migrate(XDocument source, IDataDocumentProvider provider)
            {
                XAttribute caption = source.Root.Attribute("Caption");
                source.Root.SetAttributeValue("Title", caption.Value);
                caption.Remove();
                return source;
            }
        }

        [Fact]
        public void MigrationStepsChainFromReaderToDomMigrators()
        {
            var manager = new DataMigrationManager();
            manager.Register(new RenameAttribute());
            manager.Register(new CaptionToTitle("Note", "1"));
            // For version "0" the manager runs RenameAttribute to reach "1", then CaptionToTitle
            // to reach "2": Text becomes Caption, then Title.
            var note = DataXmlReader.LoadFromString<Note>(
                "<?Synetors.Models version=\"0\" name=\"Note\"?><Note xmlns=\"urn:synetors-tests\" Text=\"older\" />",
                new DataXmlReaderSettings { MigrationManager = manager });
            Assert.Equal("older", note.Title);
        }

        [Fact]
        public void RenamedRootTypeIsMigratedToTheLatestVersion()
        {
            var manager = new DataMigrationManager();
            // With LastVersion as the target, this single step takes version 1 to the current
            // version; it renames the OldNote root to Note in the document's default namespace so
            // the reader then finds the Note type.
            manager.Register("OldNote", "1", DataMigrationManager.LastVersion, (document, services) =>
            {
                document.Root.Name = services.DefaultNamespace + "Note";
            });
            var note = DataXmlReader.LoadFromString<Note>(
                "<?Synetors.Models version=\"1\" name=\"OldNote\"?><OldNote xmlns=\"urn:synetors-tests\" Title=\"renamed\" />",
                new DataXmlReaderSettings { MigrationManager = manager });
            Assert.Equal("renamed", note.Title);

            // The same namespace declared twice on the root, as default and with a prefix.
            note = DataXmlReader.LoadFromString<Note>(
                "<?Synetors.Models version=\"1\" name=\"OldNote\"?><OldNote xmlns=\"urn:synetors-tests\" xmlns:t=\"urn:synetors-tests\" Title=\"twice\" />",
                new DataXmlReaderSettings { MigrationManager = manager });
            Assert.Equal("twice", note.Title);
        }

        [Fact]
        public void ForcedCheckMigratesUnversionedDocumentThroughWildcardMigrator()
        {
            var manager = new DataMigrationManager();
            // Registered for any type. With ForceMigrationCheck set, a document that has no
            // processing instruction is still checked and runs through this migrator, turning
            // Caption into Title.
            manager.Register(new CaptionToTitle(DataMigrationManager.AnyType, ""));
            var note = DataXmlReader.LoadFromString<Note>(
                "<Note xmlns=\"urn:synetors-tests\" Caption=\"plain\" />",
                new DataXmlReaderSettings { MigrationManager = manager, ForceMigrationCheck = true });
            Assert.Equal("plain", note.Title);
        }

        [Fact]
        public void MissingMigrationPathThrowsMigrationException()
        {
            var manager = new DataMigrationManager();
            manager.Register(new CaptionToTitle("Note", "1"));
            // Only the step from 1 to 2 exists, so a version "5" document has no path to "2".
            var ex = Assert.Throws<MigrationException>(() => DataXmlReader.LoadFromString<Note>(
                "<?Synetors.Models version=\"5\" name=\"Note\"?><Note xmlns=\"urn:synetors-tests\" />",
                new DataXmlReaderSettings { MigrationManager = manager }));
            Assert.Equal(MigrationError.NoAvailableMigrationPath, ex.Error);
            Assert.Equal(Synetors.Models.Data.SR.NoAvailableMigrationPathFromTo("5", "2", "5"), ex.Message);

            // An empty manager asked directly to go from 1 to 2 fails the same way, its message
            // built from "1", "2" and "1".
            ex = Assert.Throws<MigrationException>(() => new DataMigrationManager().Migrate(
                XmlReader.Create(new System.IO.StringReader("<Note />")), null, "Note", "1", "2"));
            Assert.Equal(Synetors.Models.Data.SR.NoAvailableMigrationPathFromTo("1", "2", "1"), ex.Message);
            // A second migrator for the same type and versions is refused.
            Assert.Throws<ArgumentException>(() => manager.Register(new CaptionToTitle("Note", "1")));
        }
    }
}
