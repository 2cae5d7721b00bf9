/*
 * Exercises graph cloning and graph traversal over the test model Shape, plus a RuledHolder type
 * whose property metadata changes how cloning treats each property. The clone tests check four
 * things: copies are new objects whose parents are the copy, a reference inside the graph is
 * mapped to the copy of its target, an identity UUID is kept only on request, and a CloneWriter
 * hands back the same copy for a source until Reset. The visitor tests build one fixed graph
 * through Tree and compare the exact order in which the depth-first and breadth-first visitors
 * report objects, the Items collection itself included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
using Synetors.Models.Data.Visitors;
using Synetors.Tests.Model;
using Xunit;

namespace Synetors.Tests.Model
{
    /// <summary>
    /// A model type whose properties carry clone rules: Shared is copied shallow, Note is ignored.
    /// </summary>
    public class RuledHolder : DataObject
    {
        /// <summary>
        /// Declared before the two properties because their initializers pass it to
        /// DataProperty.Create, and static field initializers run in textual order.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType("Synetors.Tests.Model", "RuledHolder", DataTypeKind.CompositeType,
            typeof(RuledHolder), typeof(DataObject), null, t => new RuledHolder(), LoadTypeMembers, null);

        public static readonly DataProperty SharedProperty = DataProperty.Create(DataTypeInstance, "Shared", typeof(Shape), null, DataPropertyFlags.NotSetParent);
        public static readonly DataProperty NoteProperty = DataProperty.Create(DataTypeInstance, "Note", typeof(string), null, DataPropertyFlags.None);

        /// <summary>
        /// The static constructor body runs after every static field initializer, so both
        /// properties exist when their clone rules are attached here.
        /// </summary>
        static RuledHolder()
        {
            DataObjectImpl.AddMetadata(SharedProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
            DataObjectImpl.AddMetadata(NoteProperty, new CloneRuleMetadata { Option = CloneOption.Ignore });
        }

        /// <summary>
        /// Given to the DataType constructor as the member loader; it registers both properties so
        /// the type's metadata lists them.
        /// </summary>
        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Add(SharedProperty);
            collection.Add(NoteProperty);
        }

        private Shape _shared;
        private string _note;

        public override DataType GetDataType() { return DataTypeInstance; }

        /// <summary>
        /// Only non-null values are written; the base class then writes its own members.
        /// </summary>
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            if (_shared != null) writer.WriteDataObject(SharedProperty, _shared);
            if (_note != null) writer.WriteString(NoteProperty, _note);
            base.WriteValues(writer);
        }

        /// <summary>
        /// Properties are matched by reference against the static descriptors, and anything else
        /// falls through to the base class; SetValue below dispatches the same way.
        /// </summary>
        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            if (ReferenceEquals(prop, SharedProperty)) return Shared;
            if (ReferenceEquals(prop, NoteProperty)) return Note;
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            if (ReferenceEquals(prop, SharedProperty)) { Shared = (Shape)value; return; }
            if (ReferenceEquals(prop, NoteProperty)) { Note = (string)value; return; }
            base.SetValue(prop, value);
        }

        public Shape Shared
        {
            get { return _shared; }
            // The helper runs only when the reference differs, so assigning the same shape again
            // does nothing.
            set { if (_shared != value) DataObjectImpl.SetDataObjectValue(this, SharedProperty, value, null, ref _shared); }
        }

        public string Note
        {
            get { return _note; }
            set { if (_note != value) DataObjectImpl.SetValue(this, NoteProperty, value, null, ref _note); }
        }
    }
}

namespace Synetors.Tests
{
    public class CloneVisitorTests
    {
        // root(Child=child(Link=a), Items=[a(Child=aa), b])
        private static Shape Tree()
        {
            // Object a is reachable twice, through root.Items and through child.Link, which lets
            // the tests tell traversals that report an object once from those that follow every
            // path.
            var root = new Shape { Name = "root", Size = 3 };
            var a = new Shape { Name = "a", Child = new Shape { Name = "aa" } };
            root.Items.Add(a);
            root.Items.Add(new Shape { Name = "b" });
            root.Child = new Shape { Name = "child", Link = a };
            return root;
        }

        /// <summary>
        /// Labels objects in order assertions; any non-Shape a visitor reports, here the Items
        /// collection, becomes "[items]".
        /// </summary>
        private static string Name(DataObject obj)
        {
            return (obj as Shape)?.Name ?? "[items]";
        }

        [Fact]
        public void CloneCopiesTheGraphIntoNewObjectsWithoutUuid()
        {
            var root = Tree();
            // Gives the source a UUID so the check below can show that a plain Clone drops it.
            DataId.GenerateUuid(root);

            var copy = root.Clone();

            Assert.NotSame(root, copy);
            Assert.Equal("root", copy.Name);
            Assert.Equal(3, copy.Size);
            Assert.NotSame(root.Child, copy.Child);
            Assert.Equal("child", copy.Child.Name);
            // Each cloned child and item gets the copy as its parent, while the source items keep
            // root.
            Assert.Same(copy, copy.Child.Parent);
            Assert.Equal(new[] { "a", "b" }, copy.Items.Select(s => s.Name));
            Assert.NotSame(root.Items[0], copy.Items[0]);
            Assert.Same(copy, copy.Items[0].Parent);
            Assert.Equal("aa", copy.Items[0].Child.Name);
            // A reference inside the graph lands on the copy of its target, not on a second copy.
            Assert.Same(copy.Items[0], copy.Child.Link);
            Assert.Equal(Guid.Empty, DataId.GetUuid(copy));
            // The source is left as it was.
            Assert.Same(root, root.Items[0].Parent);
        }

        [Fact]
        public void CloneKeepsUuidWhenAskedAndLeavesIgnoredPropertiesAtDefault()
        {
            var source = new Shape { Name = "s", Size = 7 };
            Guid id = DataId.GenerateUuid(source);

            // Clone(true) carries the UUID over and Clone(false) leaves it empty.
            Assert.Equal(id, DataId.GetUuid(source.Clone(true)));
            Assert.Equal(Guid.Empty, DataId.GetUuid(source.Clone(false)));

            // The property passed in stays at its default in the copy: Size falls back to 1 here,
            // and in the next clone Name falls back to "unnamed", while the other property is
            // copied ("s", then 7).
            var withUuid = source.Clone(true, Shape.SizeProperty);
            Assert.Equal(id, DataId.GetUuid(withUuid));
            Assert.Equal("s", withUuid.Name);
            Assert.Equal(1, withUuid.Size);

            var withoutUuid = source.Clone(false, Shape.NameProperty);
            Assert.Equal(Guid.Empty, DataId.GetUuid(withoutUuid));
            Assert.Equal("unnamed", withoutUuid.Name);
            Assert.Equal(7, withoutUuid.Size);
        }

        [Fact]
        public void CloneRulesShareShallowPropertiesAndSkipIgnoredOnes()
        {
            var shared = new Shape { Name = "shared" };
            var holder = new RuledHolder { Shared = shared, Note = "note" };

            // Shared has the Shallow rule, so the copy points at the same Shape instance; Note has
            // the Ignore rule, so it stays null although the source holds "note".
            var copy = holder.Clone();

            Assert.Same(shared, copy.Shared);
            Assert.Null(copy.Note);
        }

        [Fact]
        public void CloneWriterReusesCopiesUntilReset()
        {
            var source = new Shape { Name = "s" };
            // A CloneWriter remembers the copy made for each source, so asking again for the same
            // source returns that copy rather than a new one.
            var writer = new CloneWriter();

            var first = source.Clone(writer);
            Assert.Same(first, writer.Clone(source));

            // Reset clears that memory; the next clone builds a new object with the same values.
            writer.Reset();
            var second = writer.Clone(source);
            Assert.NotSame(first, second);
            Assert.Equal("s", second.Name);
        }

        [Fact]
        public void DataVisitorVisitsEachObjectOnceAndSearchesBreadthFirst()
        {
            var root = Tree();
            // Depth-first reaches "aa" (through child.Link) before "b"; breadth-first reaches "b" first.
            var found = DataVisitor.BreadthFirstSearch<Shape>(root, o => Name(o) == "aa" || Name(o) == "b");
            Assert.Same(root.Items[1], found);
            // With no match the search returns null.
            Assert.Null(DataVisitor.BreadthFirstSearch<Shape>(root, o => Name(o) == "none"));

            // Adding deep under child, with a Link back to root, forms a cycle; the visit must
            // still end and report each object once.
            root.Child.Child = new Shape { Name = "deep", Link = root };  // a loop back to the root
            var seen = new List<string>();
            // The filter hands only Shape objects to the action, so the collection itself is not
            // recorded, yet b is still reached through it. Trace: root, child, deep (its Link
            // leads back to root, already seen), then a through child.Link and aa below it, and
            // from Items only b is new.
            DataVisitor.Visit(root, (p, o) => o is Shape, o => seen.Add(Name(o)));
            Assert.Equal(new[] { "root", "child", "deep", "a", "aa", "b" }, seen);
        }

        [Fact]
        public void DepthFirstVisitorSkipsChildrenAndStopsOnReturn()
        {
            var root = Tree();
            var order = new List<string>();
            // The callback gets the property that led to the object, the object and the state
            // value passed to Visit, here the name to stop at.
            var visitor = new DepthFirstVisitor<string>((property, obj, stop) =>
            {
                order.Add(Name(obj));
                // Skip keeps the visitor from going below child, so a is not reached through
                // child.Link and first appears under the Items collection.
                if (Name(obj) == "child")
                    return VisitorAction.Skip;
                if (Name(obj) == stop)
                    return VisitorAction.Return(obj);
                return VisitorAction.Continue;
            });

            // With no Return the walk runs to its end and Visit yields null.
            Assert.Null(visitor.Visit(root, "none"));
            Assert.Equal(new[] { "root", "child", "[items]", "a", "aa", "b" }, order);

            order.Clear();
            // Return stops the walk at once and Visit yields the object given; nothing after a is
            // reported.
            Assert.Same(root.Items[0], visitor.Visit(root, "a"));
            Assert.Equal(new[] { "root", "child", "[items]", "a" }, order);

            // The property passed along is the one that led to the object; items get their collection's.
            var properties = new List<DataProperty>();
            // Trace: root (null), child (Child), a (Link), aa (Child), the collection (Items), a
            // again (Items), aa again (Child), b (Items). That is eight entries for six objects,
            // because this walk follows a both through child.Link and through the collection.
            DataVisitor.DepthFirstVisit(root, (p, o) => { properties.Add(p); return VisitorAction.Continue; });
            Assert.Equal(new[] { null, Shape.ChildProperty, Shape.LinkProperty, Shape.ChildProperty, Shape.ItemsProperty,
                Shape.ItemsProperty, Shape.ChildProperty, Shape.ItemsProperty }, properties);
        }

        [Fact]
        public void BreadthFirstVisitorGoesLevelByLevelSkipsAndStops()
        {
            var root = Tree();
            var order = new List<string>();
            // The breadth-first callback gets the object and the state value but not the property.
            var visitor = new BreadthFirstVisitor<string>((obj, stop) =>
            {
                order.Add(Name(obj));
                if (Name(obj) == "child")
                    return VisitorAction.Skip;
                if (Name(obj) == stop)
                    return VisitorAction.Return(obj);
                return VisitorAction.Continue;
            });

            Assert.Null(visitor.Visit(root, "none"));
            // Level by level: root; then child and the collection; then a and b from the
            // collection (child is skipped, so its Link adds nothing); then aa under a.
            Assert.Equal(new[] { "root", "child", "[items]", "a", "b", "aa" }, order);

            order.Clear();
            // Stopping at b returns it before aa, one level further down, is reported.
            Assert.Same(root.Items[1], visitor.Visit(root, "b"));
            Assert.Equal(new[] { "root", "child", "[items]", "a", "b" }, order);

            // Skipping a collection leaves out its items; a is still reached through child's Link.
            order.Clear();
            // A second visitor that skips whichever object is named by the state value instead of
            // stopping.
            new BreadthFirstVisitor<string>((obj, skip) => { order.Add(Name(obj)); return Name(obj) == skip ? VisitorAction.Skip : VisitorAction.Continue; })
                .Visit(root, "[items]");
            Assert.Equal(new[] { "root", "child", "[items]", "a", "aa" }, order);
        }
    }
}
