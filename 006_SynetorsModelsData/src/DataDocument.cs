namespace Synetors.Models.Data
{
    using System;
    using System.Collections.Generic;
    using Synetors.Models.Data.Visitors;

    /// <summary>
    /// A document: a root <see cref="DataObject"/> and every object reachable from it through
    /// persistent, non-calculated properties and collection items. Serialization uses documents to
    /// refer to their objects by uuid, and transactions use them to track modification.
    /// </summary>
    public class DataDocument
    {
        private readonly DataObject _rootObject;
        private HashSet<DataObject> _objects;
        private Dictionary<Guid, DataObject> _objectsByUuid;
        private List<DataObject> _objectsWithoutUuid;

        /// <summary>
        /// Initializes a new document with the specified root object.
        /// </summary>
        /// <param name="root">The root object of the document.</param>
        public DataDocument(DataObject root)
        {
            _rootObject = root;
        }

        /// <summary>
        /// Gets the root object of the document.
        /// </summary>
        public DataObject RootObject
        {
            get { return _rootObject; }
        }

        /// <summary>
        /// Determines whether the specified object belongs to the document.
        /// </summary>
        public bool Contains(DataObject obj)
        {
            this.EnsureIndexed();
            return _objects.Contains(obj);
        }

        /// <summary>
        /// Returns the object of the document whose uuid is the specified one, or null.
        /// </summary>
        public DataObject GetByUuid(Guid uuid)
        {
            this.EnsureIndexed();

            DataObject obj;
            if (_objectsByUuid.TryGetValue(uuid, out obj))
                return obj;

            // Uuids are given out lazily, for example when the writer first refers to an object,
            // so the objects that had none are looked at again.
            this.IndexNewUuids();
            return _objectsByUuid.TryGetValue(uuid, out obj) ? obj : null;
        }

        /// <summary>
        /// Walks the whole document the first time it is asked, and records its objects and their
        /// uuids. Shared objects and loops are visited once; the first object found with a uuid
        /// keeps it. The objects are not collected again, so the document is meant to be used
        /// while its graph is not edited.
        /// </summary>
        private void EnsureIndexed()
        {
            if (_objects != null)
                return;

            _objects = new HashSet<DataObject>();
            _objectsByUuid = new Dictionary<Guid, DataObject>();
            _objectsWithoutUuid = new List<DataObject>();

            DataVisitor.Visit(_rootObject, (property, obj) =>
            {
                // The same properties are left out as when a document is attached to a
                // transaction manager.
                if (property != null && (property.IsCalculated || !property.IsPersistent))
                    return VisitorAction.Skip;

                if (!_objects.Add(obj))
                    return VisitorAction.Skip;

                this.AddUuid(obj);
                return VisitorAction.Continue;
            });
        }

        private void IndexNewUuids()
        {
            List<DataObject> objects = _objectsWithoutUuid;
            _objectsWithoutUuid = new List<DataObject>();
            for (int i = 0; i < objects.Count; i++)
                this.AddUuid(objects[i]);
        }

        private void AddUuid(DataObject obj)
        {
            Guid uuid = DataId.GetUuid(obj);
            if (uuid == Guid.Empty)
                _objectsWithoutUuid.Add(obj);
            else if (!_objectsByUuid.ContainsKey(uuid))
                _objectsByUuid.Add(uuid, obj);
        }
    }
}
