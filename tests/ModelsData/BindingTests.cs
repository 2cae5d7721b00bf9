/*
 * Tests for a data-binding layer: each binding kind (one-time, source-to-target, two-way, item
 * collections, subscriptions, actions and conditional), converters, and calculated properties on
 * the small Caption model type. Most tests build a source and a target, join them through the Bind
 * helper, change one side and assert what the other side shows. The helper converters and event
 * sources nested in BindingTests give bindings something to convert, subscribe to or raise. The
 * static definitions NameToName and NameTwoWay are shared by several tests. The converter catalog
 * that one test registers into is static and outlives that test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Bindings;
using Synetors.Models.Data.Serialization;
using Synetors.Tests.Model;
using Xunit;

namespace Synetors.Tests.Model
{
    /// <summary>
    /// A small model type with calculated properties in the generated pattern: Text is read-only
    /// (Shape.Name and Shape.Size), Size is read-write and passes through to Shape.Size.
    /// </summary>
    public class Caption : DataObject
    {
        /// <summary>
        /// The factory lambda builds a new Caption and LoadTypeMembers lists its properties. The
        /// three property fields below pass this field to DataProperty.Create, and C# runs static
        /// initializers in textual order, so it must stay above them or they would receive null.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType("Synetors.Tests.Model", "Caption", DataTypeKind.CompositeType,
            typeof(Caption), typeof(DataObject), null, t => new Caption(), LoadTypeMembers, null);

        /// <summary>
        /// The property fields are read here, so this only sees them after the static initializers
        /// have run; the order added is Shape, Text, Size.
        /// </summary>
        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Add(ShapeProperty);
            collection.Add(TextProperty);
            collection.Add(SizeProperty);
        }

        /// <summary>
        /// Shape is the only stored property; Text and Size are calculated from it and keep no
        /// backing value of their own.
        /// </summary>
        public static readonly DataProperty ShapeProperty = DataProperty.Create(DataTypeInstance, "Shape", typeof(Shape), null, DataPropertyFlags.NotSetParent);
        public static readonly DataProperty TextProperty = DataProperty.Create(DataTypeInstance, "Text", typeof(string), null, (DataPropertyFlags)14);
        public static readonly DataProperty SizeProperty = DataProperty.Create(DataTypeInstance, "Size", typeof(int), 0, (DataPropertyFlags)30);

        private Shape _shape;
        /// <summary>
        /// Evaluated on demand by the Text getter; the expression object owns the dependencies that
        /// trigger a recompute.
        /// </summary>
        private readonly DataPropertyExpression<Caption, string> _text;
        private readonly DataPropertyReadWriteExpression<Caption, int> _size;

        public Caption()
        {
            // The getter registers each read: Shape on the caption, then Name and Size on that
            // shape, so a change to any of them recomputes Text. Replacing Shape moves the watch
            // to the new shape. When Shape is null, Text reads as null, as the null-path test
            // expects.
            _text = new DataPropertyExpression<Caption, string>(this, TextProperty,
                (o, e) => { var s = e.RegisterDependency(o, "Shape").Shape; return e.RegisterDependency(s, "Name").Name + "/" + e.RegisterDependency(s, "Size").Size; });
            // The read registers Shape and then Shape.Size; the write delegate sends the value
            // straight to the current Shape's Size, and the recompute then follows from that Size
            // change.
            _size = new DataPropertyReadWriteExpression<Caption, int>(this, SizeProperty,
                (o, e) => e.RegisterDependency(e.RegisterDependency(o, "Shape").Shape, "Size").Size, (o, v) => o.Shape.Size = v);
        }

        public override DataType GetDataType() { return DataTypeInstance; }

        /// <summary>
        /// Only Shape is written, and only when it is set; Text and Size are derived from it and so
        /// are never stored.
        /// </summary>
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            if (_shape != null) writer.WriteDataObject(ShapeProperty, _shape);
            base.WriteValues(writer);
        }

        /// <summary>
        /// Dispatch is by reference identity with the static property objects; Text and Size run
        /// their expressions rather than reading a field, and any other property falls through to
        /// the base class.
        /// </summary>
        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            if (ReferenceEquals(prop, ShapeProperty)) return Shape;
            if (ReferenceEquals(prop, TextProperty)) return Text;
            if (ReferenceEquals(prop, SizeProperty)) return Size;
            return base.GetValue(prop, createDefaultInstance);
        }

        /// <summary>
        /// Text is read-only, so setting it throws; setting Size writes through to Shape.Size.
        /// </summary>
        protected override void SetValue(DataProperty prop, object value)
        {
            if (ReferenceEquals(prop, ShapeProperty)) { Shape = (Shape)value; return; }
            if (ReferenceEquals(prop, TextProperty)) DataObjectImpl.ThrowCannotSetCalculatedProperty("Text");
            if (ReferenceEquals(prop, SizeProperty)) { Size = (int)value; return; }
            base.SetValue(prop, value);
        }

        public Shape Shape
        {
            get { return _shape; }
            // The reference check skips the call when the same shape is assigned again;
            // SetDataObjectValue updates _shape through the ref.
            set { if (_shape != value) DataObjectImpl.SetDataObjectValue(this, ShapeProperty, value, null, ref _shape); }
        }

        public string Text { get { return _text.Evaluate(); } }

        public int Size
        {
            // Each read runs the expression, which returns the value computed from the current
            // Shape.
            get { return _size.Evaluate(); }
            set { _size.SetValue(value); }
        }
    }
}

namespace Synetors.Tests
{
    public class BindingTests
    {
        /// <summary>
        /// One-way Name copy: the read registers Name so later source changes are followed; there
        /// is no converter and there are no value bindings. Reused as the inner binding for When,
        /// value bindings and item bindings.
        /// </summary>
        private static readonly DataBindingDefinition NameToName = DataBindingDefinition.SourceToTarget<Shape, Shape, string, string>(
            (s, e) => e.RegisterDependency(s, "Name").Name, (t, e, v) => t.Name = v, null, null);

        /// <summary>
        /// Both sides register Name on their read, so a change on either side is written to the
        /// other.
        /// </summary>
        private static readonly DataBindingDefinition NameTwoWay = DataBindingDefinition.TwoWay<Shape, Shape, string, string>(
            (s, e) => e.RegisterDependency(s, "Name").Name, (t, e) => e.RegisterDependency(t, "Name").Name,
            (s, e, v) => s.Name = v, (t, e, v) => t.Name = v, null, null);

        /// <summary>
        /// Each call makes a new context, so bindings made by separate calls share nothing. The
        /// returned binding is what Unbind acts on; a OneTime bind returns null because nothing
        /// stays live.
        /// </summary>
        private static DataBinding Bind(object source, object target, DataBindingDefinition definition)
        {
            var context = new DataBindingContext();
            return context.Bind(context.GetRelation(source, target), definition);
        }

        private static string Names(System.Collections.IEnumerable items)
        {
            // Joins names with commas, e.g. items named b and a give "b,a"; Cast throws if an item
            // is not a Shape.
            return string.Join(",", items.Cast<Shape>().Select(s => s.Name));
        }

        /// <summary>
        /// Int to text with a '#' prefix: 3 becomes "#3" and "#42" comes back as 42.
        /// </summary>
        private sealed class SizeToText : DataConverter<int, string>
        {
            public override string Convert(int value, IConvertContext context) { return "#" + value; }

            public override int ConvertBack(string value, IConvertContext context)
            {
                if (!value.StartsWith("#"))
                {
                    // Text without the prefix is marked invalid; the test expects the source to
                    // keep its old value then, so the 0 returned here is not written.
                    context.MarkInvalid();
                    return 0;
                }
                return int.Parse(value.Substring(1));
            }
        }

        /// <summary>Makes a new Shape for each source Shape; the value bindings fill it.</summary>
        private sealed class NewShape : DataConverter<Shape, Shape>
        {
            /// <summary>
            /// Ignores the source shape and returns a new empty one each time; the value bindings
            /// attached to the definition then fill it. ConvertBack throws, so this converter only
            /// suits one-way use.
            /// </summary>
            public override Shape Convert(Shape value, IConvertContext context) { return new Shape(); }
            public override Shape ConvertBack(Shape value, IConvertContext context) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Minimal event source; HasClickHandler lets a test check that unbinding removed its
        /// handler.
        /// </summary>
        private sealed class Button
        {
            public event EventHandler<EventArgs> Click;
            public void PerformClick() { var h = Click; if (h != null) h(this, EventArgs.Empty); }
            public bool HasClickHandler { get { return Click != null; } }
        }

        /// <summary>
        /// Subscribes in its constructor and removes the same method in Unsubscribe, forwarding
        /// each click's sender and arguments to the invoker.
        /// </summary>
        private sealed class ClickHandler : ICustomEventHandler<Button>
        {
            private readonly IActionInvoker _invoker;
            public ClickHandler(Button button, IActionInvoker invoker) { _invoker = invoker; button.Click += OnClick; }
            private void OnClick(object sender, EventArgs e) { _invoker.Raise(sender, e); }
            public void Unsubscribe(Button target) { target.Click -= OnClick; }
        }

        private sealed class Note : INotifyPropertyChanged
        {
            private string _text;
            /// <summary>
            /// Raises PropertyChanged on every set, even when the value is unchanged.
            /// </summary>
            public string Text { get { return _text; } set { _text = value; var h = PropertyChanged; if (h != null) h(this, new PropertyChangedEventArgs("Text")); } }
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// True while any handler is attached; used to check that unbinding detached the
            /// binding.
            /// </summary>
            public bool IsObserved { get { return PropertyChanged != null; } }
        }

        /// <summary>
        /// No converter from this type to string exists until MetersToText is registered in the
        /// catalog.
        /// </summary>
        private struct Meters { public int Value; }

        private sealed class MetersToText : DataConverter<Meters, string>
        {
            /// <summary>
            /// Value 5 becomes "5m".
            /// </summary>
            public override string Convert(Meters value, IConvertContext context) { return value.Value + "m"; }
            public override Meters ConvertBack(string value, IConvertContext context) { throw new NotSupportedException(); }
        }

        // One test per job.

        [Fact]
        public void OneTimeCopiesTheSourceValueOnce()
        {
            var source = new Shape { Name = "a" };
            var target = new Shape();
            // OneTime copies "a" at bind time and returns no binding, so the later change to "b"
            // never reaches the target.
            Assert.Null(Bind(source, target, DataBindingDefinition.OneTime<Shape, Shape, string, string>(
                (s, e) => e.RegisterDependency(s, "Name").Name, (t, e, v) => t.Name = v, null, null)));
            Assert.Equal("a", target.Name);
            source.Name = "b";
            Assert.Equal("a", target.Name);
        }

        [Fact]
        public void SourceToTargetFollowsTheSourceUntilUnbound()
        {
            var source = new Shape { Name = "a" };
            var target = new Shape();
            // The initial bind copies "a"; each later Name change follows until Unbind, after
            // which "c" is not copied.
            var binding = Bind(source, target, NameToName);
            Assert.Equal("a", target.Name);
            source.Name = "b";
            Assert.Equal("b", target.Name);
            binding.Unbind();
            source.Name = "c";
            Assert.Equal("b", target.Name);
        }

        [Fact]
        public void TwoWayKeepsEachSideInStepWithTheOtherUntilUnbound()
        {
            var source = new Shape { Name = "a" };
            var target = new Shape();
            // The first copy runs source to target. Then each side's change reaches the other: b
            // to source, c to target, d to source. After Unbind, neither e nor f crosses over.
            var binding = Bind(source, target, NameTwoWay);
            Assert.Equal("a", target.Name);
            target.Name = "b";
            Assert.Equal("b", source.Name);
            source.Name = "c";
            Assert.Equal("c", target.Name);
            target.Name = "d";
            Assert.Equal("d", source.Name);
            binding.Unbind();
            target.Name = "e";
            Assert.Equal("d", source.Name);
            source.Name = "f";
            Assert.Equal("e", target.Name);
        }

        [Fact]
        public void ConverterIsAppliedToTheTargetAndBackToTheSource()
        {
            var source = new Shape { Size = 3 };
            var target = new Shape();
            // Convert runs on the way to the target (3 to "#3"); ConvertBack runs on the way back
            // ("#42" to 42).
            Bind(source, target, DataBindingDefinition.TwoWay<Shape, Shape, int, string>(
                (s, e) => e.RegisterDependency(s, "Size").Size, (t, e) => e.RegisterDependency(t, "Name").Name,
                (s, e, v) => s.Size = v, (t, e, v) => t.Name = v, new SizeToText(), null));
            Assert.Equal("#3", target.Name);
            target.Name = "#42";
            Assert.Equal(42, source.Size);
            source.Size = 7;
            Assert.Equal("#7", target.Name);
        }

        [Fact]
        public void SourceItemsKeepTheTargetCollectionInStepUntilUnbound()
        {
            var source = new Shape();
            source.Items.Add(new Shape { Name = "a" });
            var target = new List<Shape> { new Shape { Name = "stale" } };
            // The target is rebuilt to match the source, so "stale" is gone at once. Trace: insert
            // b at 0 gives b,a; AddRange gives b,a,c,d; RemoveAt(1) drops a; replacing index 0
            // with e gives e,c,d.
            var binding = Bind(source, target, DataBindingDefinition.SourceItems<Shape, List<Shape>>((s, e) => s.Items, (t, e) => t, null, null));
            Assert.Equal("a", Names(target));
            source.Items.Insert(0, new Shape { Name = "b" });
            source.Items.AddRange(new[] { new Shape { Name = "c" }, new Shape { Name = "d" } });
            Assert.Equal("b,a,c,d", Names(target));
            source.Items.RemoveAt(1);
            source.Items[0] = new Shape { Name = "e" };
            Assert.Equal("e,c,d", Names(target));
            source.Items.Clear();
            Assert.Empty(target);
            binding.Unbind();
            source.Items.Add(new Shape());
            Assert.Empty(target);
        }

        [Fact]
        public void SortedSourceItemsPutEachItemInItsPlace()
        {
            var source = new ObservableCollection<Shape> { new Shape { Name = "c", Size = 3 }, new Shape { Name = "a", Size = 1 } };
            var target = new List<Shape>();
            // Target order comes from the Size comparer, not source order: c(3),a(1) gives a,c;
            // b(2) lands between them; RemoveAt(0) removes c, which is first in the source,
            // leaving a,b.
            Bind(source, target, DataBindingDefinition.SourceItems<ObservableCollection<Shape>, List<Shape>, Shape>(
                (s, e) => s, (t, e) => t, (x, y) => x.Size.CompareTo(y.Size), null, null, null));
            Assert.Equal("a,c", Names(target));
            source.Add(new Shape { Name = "b", Size = 2 });
            Assert.Equal("a,b,c", Names(target));
            source.RemoveAt(0);
            Assert.Equal("a,b", Names(target));
        }

        [Fact]
        public void TargetSubscribeRunsForEachSourceValueAndIsUndoneWhenItGoes()
        {
            var calls = new List<string>();
            // The subscribe delegate runs for each value the binding produces, and the unsubscribe
            // delegate runs when that value is replaced or the binding is unbound.
            var subscribe = DataBindingDefinition.TargetSubscribe<Shape, Shape>((c, s, t) => calls.Add("+" + s.Name), (c, s, t) => calls.Add("-" + s.Name));
            var source = new Shape { Child = new Shape { Name = "a" } };
            var binding = Bind(source, new Shape(), DataBindingDefinition.SourceToTarget<Shape, Shape, Shape, Shape>(
                (s, e) => e.RegisterDependency(s, "Child").Child, (t, e, v) => t.Link = v, null, new[] { subscribe }));
            // Binding produced Child a, so only "+a" so far; replacing Child unsubscribes a before
            // subscribing b, and Unbind adds "-b".
            Assert.Equal(new[] { "+a" }, calls);
            source.Child = new Shape { Name = "b" };
            Assert.Equal(new[] { "+a", "-a", "+b" }, calls);
            binding.Unbind();
            Assert.Equal(new[] { "+a", "-a", "+b", "-b" }, calls);
        }

        [Fact]
        public void SourceActionRunsTheActionOnTheSourceWhenTheTargetRaisesUntilUnbound()
        {
            var invoked = new List<Tuple<DataObject, object[]>>();
            // Registers an action named Grow on Shape with one string parameter; its delegate
            // records the object and arguments it was invoked with.
            var action = new DataAction(Shape.DataTypeInstance, "Grow", new[] { typeof(string) }, (o, args) => invoked.Add(Tuple.Create(o, args)));
            var source = new Shape();
            var button = new Button();
            EventHandler<EventArgs> handler = null;
            // The handler is held in a local so the unsubscribe lambda removes the very delegate
            // the subscribe lambda added. The argument mapper ignores the event args and always
            // supplies {"x"}.
            var binding = Bind(source, button, DataBindingDefinition.SourceAction<Button, EventArgs>(action,
                (t, invoker) => t.Click += handler = (s, e) => invoker.Raise(s, e), (t, invoker) => t.Click -= handler, e => new object[] { "x" }));
            button.PerformClick();
            Assert.Same(source, invoked.Single().Item1);
            Assert.Equal(new object[] { "x" }, invoked.Single().Item2);
            binding.Unbind();
            Assert.False(button.HasClickHandler);

            // The stateful form: the target makes a handler object, which unsubscribes it.
            var stateful = Bind(source, button, DataBindingDefinition.SourceAction<Button>(action, (t, invoker) => new ClickHandler(t, invoker)));
            button.PerformClick();
            Assert.Equal(2, invoked.Count);
            stateful.Unbind();
            Assert.False(button.HasClickHandler);
        }

        [Fact]
        public void WhenAppliesItsBindingsOnlyIfTheConditionHoldsAndUnbindsThem()
        {
            var source = new Shape { Name = "a" };
            var byType = new Shape();
            var byObject = new Shape();
            var skipped = new Shape();
            // When with a predicate tests the target's data type; When<T> tests the target
            // object's type. The skipped target is a Shape, so neither Caption condition holds and
            // its name never changes.
            var binding = Bind(source, byType, DataBindingDefinition.When(t => t == Shape.DataTypeInstance, new[] { NameToName }));
            Bind(source, byObject, DataBindingDefinition.When<Shape>(NameToName));
            Bind(source, skipped, DataBindingDefinition.When(t => t == Caption.DataTypeInstance, new[] { NameToName }));
            Bind(source, skipped, DataBindingDefinition.When<Caption>(NameToName));
            source.Name = "b";
            Assert.Equal("b", byType.Name);
            Assert.Equal("b", byObject.Name);
            // Nothing ever set skipped.Name, so it still reads the Shape default asserted here.
            Assert.Equal("unnamed", skipped.Name);
            // Only the byType binding is unbound; it stops at "b", while the byObject binding is
            // left in place.
            binding.Unbind();
            source.Name = "c";
            Assert.Equal("b", byType.Name);
        }

        [Fact]
        public void CalculatedPropertyRecomputesWhenWhatItReadsChanges()
        {
            var shape = new Shape { Name = "a", Size = 1 };
            var caption = new Caption { Shape = shape };
            Assert.Equal("a/1", caption.Text);
            var texts = new List<object>();
            // Subscribed after the first read, so the initial "a/1" is not recorded.
            caption.PropertyChanged += (s, e) => { if (e.Property == Caption.TextProperty) texts.Add(e.NewValue); };
            shape.Name = "b";
            shape.Size = 2;
            caption.Shape = new Shape { Name = "c", Size = 3 };
            shape.Name = "old";
            // Name change gives "b/1", Size change "b/2", a new Shape "c/3". The rename of the
            // replaced shape adds nothing because the dependencies moved to the new one.
            Assert.Equal(new object[] { "b/1", "b/2", "c/3" }, texts);
        }

        [Fact]
        public void ReadWriteCalculatedPropertyWritesThroughAndRecomputes()
        {
            var shape = new Shape { Size = 1 };
            var caption = new Caption { Shape = shape };
            Assert.Equal(1, caption.Size);
            var sizes = new List<object>();
            caption.PropertyChanged += (s, e) => { if (e.Property == Caption.SizeProperty) sizes.Add(e.NewValue); };
            // Setting Size writes 5 into shape.Size, which reports 5; a direct shape.Size change
            // reports 6.
            caption.Size = 5;
            shape.Size = 6;
            Assert.Equal(new object[] { 5, 6 }, sizes);
        }

        // The rules and branches the jobs rest on.

        [Fact]
        public void AReadThatMeetsANullLeavesTheTargetAndFollowsOnceThePathIsFilled()
        {
            var source = new Shape();
            var target = new Shape { Name = "kept" };
            // The read goes through Child, which is null at first; the target keeps "kept" rather
            // than being cleared. Once Child is set, both Child and Child.Name changes are
            // followed.
            Bind(source, target, DataBindingDefinition.SourceToTarget<Shape, Shape, string, string>(
                (s, e) => e.RegisterDependency(e.RegisterDependency(s, "Child").Child, "Name").Name, (t, e, v) => t.Name = v, null, null));
            Assert.Equal("kept", target.Name);
            source.Child = new Shape { Name = "a" };
            Assert.Equal("a", target.Name);
            source.Child.Name = "b";
            Assert.Equal("b", target.Name);

            // Same rule for a calculated property: Text is null with no Shape, and the first
            // recorded change is "c/2".
            var caption = new Caption();
            Assert.Null(caption.Text);
            var texts = new List<object>();
            caption.PropertyChanged += (s, e) => { if (e.Property == Caption.TextProperty) texts.Add(e.NewValue); };
            caption.Shape = new Shape { Name = "c", Size = 2 };
            Assert.Equal(new object[] { "c/2" }, texts);
        }

        [Fact]
        public void OneTimeAndSourceToTargetConvertTooAndAnInvalidConversionChangesNothing()
        {
            var source = new Shape { Size = 3 };
            var once = new Shape();
            var follows = new Shape();
            var twoWay = new Shape();
            // Three bindings read the same Size: the one-time one stays "#3", the following one
            // tracks "#4".
            Bind(source, once, DataBindingDefinition.OneTime<Shape, Shape, int, string>((s, e) => e.RegisterDependency(s, "Size").Size, (t, e, v) => t.Name = v, new SizeToText(), null));
            Bind(source, follows, DataBindingDefinition.SourceToTarget<Shape, Shape, int, string>((s, e) => e.RegisterDependency(s, "Size").Size, (t, e, v) => t.Name = v, new SizeToText(), null));
            Bind(source, twoWay, DataBindingDefinition.TwoWay<Shape, Shape, int, string>((s, e) => e.RegisterDependency(s, "Size").Size, (t, e) => e.RegisterDependency(t, "Name").Name,
                (s, e, v) => s.Size = v, (t, e, v) => t.Name = v, new SizeToText(), null));
            source.Size = 4;
            Assert.Equal("#3", once.Name);
            Assert.Equal("#4", follows.Name);
            // "bad" fails ConvertBack, so Size stays 4; "#5" writes 5, and the following binding
            // then shows "#5" because it watches the same Size.
            twoWay.Name = "bad";
            Assert.Equal(4, source.Size);
            twoWay.Name = "#5";
            Assert.Equal(5, source.Size);
            Assert.Equal("#5", follows.Name);
        }

        [Fact]
        public void WithoutAConverterTheCatalogOneIsUsedAndAMissingOneIsRefused()
        {
            // A factory so the definition can be built twice: before registration, building it
            // throws ArgumentException because no converter from Meters to string exists.
            Func<DataBindingDefinition> define = () => DataBindingDefinition.SourceToTarget<Shape, Shape, Meters, string>(
                (s, e) => new Meters { Value = e.RegisterDependency(s, "Size").Size }, (t, e, v) => t.Name = v, null, null);
            Assert.Throws<ArgumentException>(() => define());
            // The catalog is static, so this registration stays for the rest of the test run.
            DataConverterCatalog.Register(new MetersToText());
            var source = new Shape { Size = 4 };
            var target = new Shape();
            Bind(source, target, define());
            source.Size = 5;
            Assert.Equal("5m", target.Name);
        }

        [Fact]
        public void ValueBindingsFollowTheCurrentValueAndStopWithTheOldOne()
        {
            // The outer binding and its value binding both watch Name: the change that replaces
            // the value binding must not also run the one it replaced.
            var source = new Shape { Name = "a" };
            var target = new Shape();
            // The outer read registers Name yet returns the source itself, so each Name change
            // reruns it, makes a new Shape through NewShape and attaches NameToName to that.
            // Trace: first gets "a", "b" makes a second shape, and first still reads "a" after
            // "c", so its value binding stopped.
            Bind(source, target, DataBindingDefinition.SourceToTarget<Shape, Shape, Shape, Shape>(
                (s, e) => { e.RegisterDependency(s, "Name"); return s; }, (t, e, v) => t.Link = v, new NewShape(), new[] { NameToName }));
            var first = target.Link;
            Assert.Equal("a", first.Name);
            source.Name = "b";
            Assert.NotSame(first, target.Link);
            Assert.Equal("b", target.Link.Name);
            source.Name = "c";
            Assert.Equal("c", target.Link.Name);
            Assert.Equal("a", first.Name);
        }

        [Fact]
        public void OneTimeWithValueBindingsKeepsOnlyTheValueBindingsLive()
        {
            var source = new Shape { Child = new Shape { Name = "a" } };
            var target = new Shape();
            // The outer copy runs once, making one shape, but its NameToName value binding from
            // Child stays live: the rename to "b" reaches it, while replacing Child does not
            // change Link.
            var binding = Bind(source, target, DataBindingDefinition.OneTime<Shape, Shape, Shape, Shape>(
                (s, e) => e.RegisterDependency(s, "Child").Child, (t, e, v) => t.Link = v, new NewShape(), new[] { NameToName }));
            var made = target.Link;
            Assert.Equal("a", made.Name);
            source.Child.Name = "b";
            Assert.Equal("b", made.Name);
            source.Child = new Shape { Name = "c" };
            Assert.Same(made, target.Link);
            binding.Unbind();
            source.Child.Name = "d";
            Assert.Equal("b", made.Name);
        }

        [Fact]
        public void TwoWayBindingsInAChainCarryAChangeBothWays()
        {
            var a = new Shape { Name = "a" };
            var b = new Shape();
            var c = new Shape();
            // a feeds b, then b feeds c, so c starts as "a". A change at c goes back through b to
            // a, and a change at a goes forward to c.
            Bind(a, b, NameTwoWay);
            Bind(b, c, NameTwoWay);
            Assert.Equal("a", c.Name);
            c.Name = "c";
            Assert.Equal("c", a.Name);
            a.Name = "x";
            Assert.Equal("x", c.Name);
        }

        [Fact]
        public void SortedSourceItemsFilterKeepEqualItemsInSourceOrderAndRefilterOnChange()
        {
            var source = new Shape();
            source.Items.AddRange(new[] { new Shape { Name = "a", Size = 1 }, new Shape { Name = "b", Size = 0 }, new Shape { Name = "c", Size = 1 } });
            var target = new List<Shape>();
            // The filter registers Name, so renaming an item reruns it. Trace: a(1),b(0),c(1)
            // gives b,a,c; inserting d(1) gives b,a,c,d; renaming a to "x" filters it out, giving
            // b,d,c; replacing b with e(0) gives e,d,c.
            Bind(source, target, DataBindingDefinition.SourceItems<Shape, List<Shape>, Shape>(
                (s, e) => s.Items, (t, e) => t, (x, y) => x.Size.CompareTo(y.Size), (x, e) => e.RegisterDependency(x, "Name").Name != "x", null, null));
            Assert.Equal("b,a,c", Names(target));
            source.Items.Insert(0, new Shape { Name = "d", Size = 1 });
            Assert.Equal("b,a,c,d", Names(target));
            source.Items[1].Name = "x";
            Assert.Equal("b,d,c", Names(target));
            source.Items[2] = new Shape { Name = "e", Size = 0 };
            Assert.Equal("e,d,c", Names(target));
        }

        [Fact]
        public void SourceItemsFollowAReplacedSourceCollectionAndDropTheOldOne()
        {
            var source = new Shape { Child = new Shape() };
            source.Child.Items.Add(new Shape { Name = "a" });
            var target = new List<Shape>();
            // The collection is reached through Child, which is registered, so replacing Child
            // switches the target to the new collection. Items added to the old one are ignored,
            // and a null Child empties the target.
            Bind(source, target, DataBindingDefinition.SourceItems<Shape, List<Shape>>((s, e) => e.RegisterDependency(s, "Child").Child.Items, (t, e) => t, null, null));
            Assert.Equal("a", Names(target));
            var old = source.Child;
            source.Child = new Shape();
            source.Child.Items.Add(new Shape { Name = "b" });
            old.Items.Add(new Shape { Name = "z" });
            Assert.Equal("b", Names(target));
            source.Child = null;
            Assert.Empty(target);
        }

        [Fact]
        public void ConvertedItemsGetItemBindingsThatStopWhenTheItemLeaves()
        {
            var source = new Shape();
            var a = new Shape { Name = "a" };
            source.Items.Add(a);
            var target = new List<Shape>();
            // Each source item is converted to a new Shape with NameToName bound from the item to
            // it; removing the item drops the made shape and stops that binding, so "c" never
            // arrives.
            Bind(source, target, DataBindingDefinition.SourceItems<Shape, List<Shape>>((s, e) => s.Items, (t, e) => t, new NewShape(), new[] { NameToName }));
            var made = target.Single();
            Assert.NotSame(a, made);
            a.Name = "b";
            Assert.Equal("b", made.Name);
            source.Items.Remove(a);
            Assert.Empty(target);
            a.Name = "c";
            Assert.Equal("b", made.Name);
        }

        [Fact]
        public void SourceItemsFollowMovesReplacesAndResetsOfAnObservableCollection()
        {
            var source = new ObservableCollection<Shape> { new Shape { Name = "a" }, new Shape { Name = "b" }, new Shape { Name = "c" } };
            var target = new List<Shape>();
            // Move, item replacement and Clear are each followed: a moves to the end, b,d,a after
            // the replace, then empty.
            Bind(source, target, DataBindingDefinition.SourceItems<ObservableCollection<Shape>, List<Shape>>((s, e) => s, (t, e) => t, null, null));
            source.Move(0, 2);
            Assert.Equal("b,c,a", Names(target));
            source[1] = new Shape { Name = "d" };
            Assert.Equal("b,d,a", Names(target));
            source.Clear();
            Assert.Empty(target);
        }

        [Fact]
        public void AnINotifyPropertyChangedSourceIsFollowedAndLeftWhenUnbound()
        {
            var note = new Note { Text = "a" };
            var target = new Shape();
            // Note is not a DataObject; registering Text follows it through
            // INotifyPropertyChanged, and Unbind detaches the handler.
            var binding = Bind(note, target, DataBindingDefinition.SourceToTarget<Note, Shape, string, string>(
                (s, e) => e.RegisterDependency(s, "Text").Text, (t, e, v) => t.Name = v, null, null));
            Assert.Equal("a", target.Name);
            note.Text = "b";
            Assert.Equal("b", target.Name);
            binding.Unbind();
            Assert.False(note.IsObserved);
        }

        [Fact]
        public void ACalculatedPropertyFeedsABindingAfterEachRecompute()
        {
            var shape = new Shape { Name = "a", Size = 1 };
            var target = new Shape();
            // The binding reads the calculated Text; each recompute of Text is a change the
            // binding follows, so shape changes reach the target through Caption.
            Bind(new Caption { Shape = shape }, target, DataBindingDefinition.SourceToTarget<Caption, Shape, string, string>(
                (s, e) => e.RegisterDependency(s, "Text").Text, (t, e, v) => t.Name = v, null, null));
            Assert.Equal("a/1", target.Name);
            shape.Name = "b";
            Assert.Equal("b/1", target.Name);
            shape.Size = 2;
            Assert.Equal("b/2", target.Name);
        }
    }
}
