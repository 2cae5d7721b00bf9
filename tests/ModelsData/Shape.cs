/*
 * Declares Shape, a composite data object whose six properties each have a static descriptor, plus
 * the Color enum and its enum data type. The static DataType supplies a factory and a member
 * loader. Each public setter hands a change to DataObjectImpl along with its descriptor, and
 * GetValue and SetValue map a descriptor back to its typed property. WriteValues emits the stored
 * fields, and the parent hooks keep Parent current.
 */
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;

[assembly: DataXmlnsDefinition("urn:synetors-tests", "Synetors.Tests.Model")]

namespace Synetors.Tests.Model
{
    /// <summary>
    /// A small model type in the generated pattern of 006 and 011: an owned child, a reference
    /// that sets no parent, and a collection of children.
    /// </summary>
    public class Shape : DataObject
    {
        /// <summary>
        /// This field must stay above the descriptor fields, because C# runs static initializers in
        /// textual order and each DataProperty.Create below receives this instance. LoadTypeMembers
        /// is passed in as a delegate, so the descriptors it reads are fetched when it runs.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType("Synetors.Tests.Model", "Shape", DataTypeKind.CompositeType,
            typeof(Shape), typeof(DataObject), null, t => new Shape(), LoadTypeMembers, null);

        /// <summary>
        /// A new property needs its descriptor added here, as well as matching cases in GetValue,
        /// SetValue and WriteValues.
        /// </summary>
        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Add(NameProperty);
            collection.Add(SizeProperty);
            collection.Add(ChildProperty);
            collection.Add(LinkProperty);
            collection.Add(ItemsProperty);
            collection.Add(FillProperty);
        }

        /// <summary>
        /// The defaults "unnamed" and 1 equal the initializers of _name and _size, so a new Shape
        /// already holds its descriptor defaults; keep both in step if either changes.
        /// </summary>
        public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), "unnamed", DataPropertyFlags.None);
        public static readonly DataProperty SizeProperty = DataProperty.Create(DataTypeInstance, "Size", typeof(int), 1, DataPropertyFlags.None);
        public static readonly DataProperty ChildProperty = DataProperty.Create(DataTypeInstance, "Child", typeof(Shape), null, DataPropertyFlags.None);
        /// <summary>
        /// Link differs from Child only by NotSetParent. The tests use it to hold a second
        /// reference to an object that another shape already holds as Child.
        /// </summary>
        public static readonly DataProperty LinkProperty = DataProperty.Create(DataTypeInstance, "Link", typeof(Shape), null, DataPropertyFlags.NotSetParent);
        public static readonly DataProperty ItemsProperty = DataProperty.Create(DataTypeInstance, "Items", typeof(DataCollection<Shape>), null, DataPropertyFlags.None);

        /// <summary>
        /// Red is the first enum member, with value 0, so this default equals what the
        /// uninitialized _fill holds.
        /// </summary>
        public static readonly DataProperty FillProperty = DataProperty.Create(DataTypeInstance, "Fill", typeof(Color), Color.Red, DataPropertyFlags.None);

        private Color _fill;
        private string _name = "unnamed";
        private int _size = 1;
        private Shape _child;
        private Shape _link;
        private DataCollection<Shape> _items;

        public DataObject Parent { get; private set; }

        public override DataType GetDataType() { return DataTypeInstance; }

        protected override void SetParent(DataObject parent, DataProperty property) { Parent = parent; }

        protected override void UnsetParent(DataObject parent) { Parent = null; }

        /// <summary>
        /// Name and Size are written even when they hold their defaults. The three object-valued
        /// properties are written only when set, so an Items collection that was never read leaves
        /// nothing. Fill goes out as its integer, and the base type's values come last.
        /// </summary>
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteString(NameProperty, _name);
            writer.WriteInt(SizeProperty, _size);
            if (_child != null) writer.WriteDataObject(ChildProperty, _child);
            if (_link != null) writer.WriteDataObject(LinkProperty, _link);
            if (_items != null) writer.WriteDataObject(ItemsProperty, _items);
            writer.WriteEnum(FillProperty, (int)_fill, false);
            base.WriteValues(writer);
        }

        /// <summary>
        /// Descriptors are matched by reference identity, so only these exact instances are
        /// recognised; any other descriptor goes to the base type.
        /// </summary>
        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            if (ReferenceEquals(prop, FillProperty)) return Fill;
            if (ReferenceEquals(prop, NameProperty)) return Name;
            if (ReferenceEquals(prop, SizeProperty)) return Size;
            if (ReferenceEquals(prop, ChildProperty)) return Child;
            if (ReferenceEquals(prop, LinkProperty)) return Link;
            // With createDefaultInstance false and Items never read, this returns null rather than
            // building an empty collection as a side effect of the read; with true, the getter
            // builds it.
            if (ReferenceEquals(prop, ItemsProperty)) return createDefaultInstance || _items != null ? Items : null;
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            if (ReferenceEquals(prop, FillProperty)) { Fill = (Color)value; return; }
            if (ReferenceEquals(prop, NameProperty)) { Name = (string)value; return; }
            if (ReferenceEquals(prop, SizeProperty)) { Size = (int)value; return; }
            if (ReferenceEquals(prop, ChildProperty)) { Child = (Shape)value; return; }
            if (ReferenceEquals(prop, LinkProperty)) { Link = (Shape)value; return; }
            if (ReferenceEquals(prop, ItemsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Items");
            base.SetValue(prop, value);
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Assigning the current value returns here, so no change reaches DataObjectImpl
                // and a transaction logs nothing.
                if (_name != value)
                {
                    // Validation runs before the store, so a value refused by an exception leaves
                    // _name as it was.
                    DataObjectImpl.ValidateStringValue(value, "Name");
                    DataObjectImpl.SetValue(this, NameProperty, value, null, ref _name);
                }
            }
        }

        public Color Fill
        {
            get { return _fill; }
            set { if (_fill != value) DataObjectImpl.SetValue(this, FillProperty, value, null, ref _fill); }
        }

        public int Size
        {
            get { return _size; }
            set { if (_size != value) DataObjectImpl.SetValue(this, SizeProperty, value, null, ref _size); }
        }

        public Shape Child
        {
            get { return _child; }
            set { if (_child != value) DataObjectImpl.SetDataObjectValue(this, ChildProperty, value, null, ref _child); }
        }

        public Shape Link
        {
            get { return _link; }
            // The != here compares references, since Shape defines no equality operator.
            set { if (_link != value) DataObjectImpl.SetDataObjectValue(this, LinkProperty, value, null, ref _link); }
        }

        public DataCollection<Shape> Items
        {
            get
            {
                // The collection is built on the first read, owned by this shape under
                // ItemsProperty, and reported once; later reads return the same instance.
                if (_items == null)
                {
                    _items = new DataCollection<Shape>(this, ItemsProperty);
                    DataObjectImpl.NotifyCollectionCreated(this, ItemsProperty, _items);
                }
                return _items;
            }
        }
    }
}

namespace Synetors.Tests.Model
{
    /// <summary>
    /// Red is 0 and Green is 1; these integers are what WriteValues emits and what ColorDataType
    /// registers.
    /// </summary>
    public enum Color
    {
        Red,
        Green
    }

    public static class ColorDataType
    {
        public static readonly DataEnumType Instance = new DataEnumType("Synetors.Tests.Model", "Color", typeof(Color), t => Color.Red, false);

        /// <summary>
        /// Runs before Instance is first read, so both values are registered by then, under the
        /// same names and integers as the enum.
        /// </summary>
        static ColorDataType()
        {
            Instance.Values.Add(new DataEnumValue("Red", (int)Color.Red));
            Instance.Values.Add(new DataEnumValue("Green", (int)Color.Green));
        }
    }
}
