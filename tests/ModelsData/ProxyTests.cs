/*
 * Tests the proxy layer that exposes plain CLR objects as data objects. DataProxyType.Create
 * builds a data type by reflection over a target class. DataProxyMapper wraps a target in a
 * DataObjectProxy<T> whose property writes go to the target, raise PropertyChanged and mark the
 * proxy as modified. Enum properties get a DataProxyEnumType that takes numbers, lists get a
 * DataProxyCollection kept in step with the list, nested objects and structs get their own proxies
 * whose changes reach the parent, and attached dependency properties become extension properties.
 * Proxied objects survive an XML round trip as new targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Tests.ProxyModel;
using Xunit;
using DataObject = Synetors.Models.Data.DataObject;

namespace Synetors.Tests.ProxyModel
{
    public enum Mood { Calm, Happy, Angry }

    [Flags]
    public enum Access { None = 0, Read = 1, Write = 2 }

    public class Address
    {
        public string City { get; set; }
    }

    /// <summary>
    /// Mixes the member kinds the proxy handles differently: settable scalars, an enum, a nested
    /// class, a pre-filled list, a list that starts null, a get-only list and a computed value.
    /// </summary>
    public class Person
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public Mood Mood { get; set; }
        public Address Home { get; set; }
        public List<Person> Friends { get; set; } = new List<Person>();
        public List<string> Tags { get; set; }
        public List<string> Notes { get; } = new List<string>();
        public int Double => Level * 2;
    }

    /// <summary>
    /// Two nodes pointing at each other give a cycle of proxies.
    /// </summary>
    public class Node
    {
        public string Name { get; set; }
        public Node Next { get; set; }
    }

    /// <summary>
    /// A struct value: a proxy for it must copy a changed value back into its owner.
    /// </summary>
    public struct Point2
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class Sketch
    {
        public Point2 Origin { get; set; }
    }

    /// <summary>
    /// Color is an attached dependency property with default "none"; proxies expose it as an
    /// extension property.
    /// </summary>
    public class Tagged : DependencyObject
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.RegisterAttached("Color", typeof(string), typeof(Tagged), new PropertyMetadata("none"));
        public static string GetColor(DependencyObject o) { return (string)o.GetValue(ColorProperty); }
        public static void SetColor(DependencyObject o, string v) { o.SetValue(ColorProperty, v); }
    }
}

namespace Synetors.Tests
{
    public class ProxyTests
    {
        /// <summary>
        /// Looks a property up by name on the proxy's data type.
        /// </summary>
        private static DataProperty Prop(object proxy, string name)
        {
            return ((DataObject)proxy).GetDataType().GetProperty(name);
        }

        [Fact]
        public void PlainObjectsAreReadWrittenListedAndSavedThroughProxies()
        {
            // Create builds the proxy data type for Person, whose instances are
            // DataObjectProxy<Person>.
            var type = DataProxyType.Create(typeof(Person), 0);
            Assert.Equal(typeof(Person), type.TargetType);
            Assert.Equal(typeof(DataObjectProxy<Person>), type.InstanceType);

            var person = new Person { Name = "Ann" };
            // The proxy wraps this very Person, which GetTarget returns, so writes through the
            // proxy change it.
            var proxy = DataProxyMapper.GetProxy(person);
            var obj = (DataObject)proxy;
            Assert.Same(person, DataProxyMapper.GetTarget<Person>(proxy));
            var changes = new List<string>();
            // Entries record old and new values, so the Name change shows as Ann to Bob.
            obj.PropertyChanged += (s, e) => changes.Add(e.Property.Name + ":" + e.OldValue + "->" + e.NewValue);
            Assert.Equal("Ann", Prop(obj, "Name").GetValue(obj));
            Prop(obj, "Name").SetValue(obj, "Bob");
            Assert.Equal("Bob", person.Name);
            Assert.Equal(new[] { "Name:Ann->Bob" }, changes);

            Assert.IsType<DataProxyEnumType>(Prop(obj, "Mood").Type);
            // The enum property takes its number: 2 is Angry. The second, identical write raises
            // no further change.
            Prop(obj, "Mood").SetValue(obj, 2);
            Assert.Equal(Mood.Angry, person.Mood);
            Prop(obj, "Mood").SetValue(obj, 2);
            Assert.Equal(new[] { "Name:Ann->Bob", "Mood:Calm->Angry" }, changes);

            var friends = Assert.IsType<DataProxyCollection<List<Person>>>(Prop(obj, "Friends").GetValue(obj));
            var listChanges = new List<string>();
            friends.CollectionChanged += (s, e) => listChanges.Add(e.Action.ToString());
            // Add takes a proxy or a plain Person; either way the Person goes into the list and
            // the item reads back as a proxy.
            friends.Add(DataProxyMapper.GetProxy(new Person { Name = "Eve" }));
            friends.Add(new Person { Name = "Cy" });
            Assert.Equal(new[] { "Eve", "Cy" }, person.Friends.Select(f => f.Name));
            Assert.IsType<DataObjectProxy<Person>>(friends[0]);
            friends.Remove(friends[0]);
            Assert.Equal(new[] { "Cy" }, person.Friends.Select(f => f.Name));
            Assert.Equal(new[] { "Add", "Add", "Remove" }, listChanges);

            person.Home = new Address { City = "Oslo" };
            person.Tags = new List<string> { "a", "b" };
            // Saving the proxy and loading it as a DataObject yields a new proxy whose target
            // holds every value, including the nested Address and the string list.
            var back = ((DataObjectProxy<Person>)DataXmlReader.LoadFromString<DataObject>(DataXmlWriter.SaveToString(obj))).Target;
            Assert.Equal("Bob", back.Name);
            Assert.Equal(Mood.Angry, back.Mood);
            Assert.Equal("Oslo", back.Home.City);
            Assert.Equal("Cy", back.Friends.Single().Name);
            Assert.Equal(new[] { "a", "b" }, back.Tags);
        }

        [Fact]
        public void ValuesAndTypesThatCannotBeProxiedAreRefused()
        {
            // Null gives null rather than an exception; an enum value, a string and a type that is
            // already a data object are refused, each message naming the type.
            Assert.Null(DataProxyMapper.GetProxy<Person>(null));
            Assert.Contains(typeof(Mood).FullName, Assert.Throws<InvalidOperationException>(() => DataProxyMapper.GetProxy(Mood.Happy)).Message);
            Assert.Contains("System.String", Assert.Throws<ArgumentException>(() => DataProxyMapper.GetProxy("text")).Message);
            Assert.Contains(typeof(Model.Shape).FullName, Assert.Throws<ArgumentException>(() => DataProxyType.Create(typeof(Model.Shape), 0)).Message);
            Assert.Contains(typeof(Mood).FullName, Assert.Throws<ArgumentException>(() => DataProxyType.Create(typeof(Mood), typeof(object), null, null, 0)).Message);
        }

        [Fact]
        public void ReferenceTargetsKeepOneProxyAndStructsGetAFreshOne()
        {
            var person = new Person();
            // A class target keeps one proxy, so repeated lookups give the same object; this holds
            // for a DependencyObject too.
            Assert.Same(DataProxyMapper.GetProxy(person), DataProxyMapper.GetProxy(person));
            var tagged = new Tagged();
            Assert.Same(DataProxyMapper.GetProxy(tagged), DataProxyMapper.GetProxy(tagged));
            // A proxy created from the catalog's proxy type is registered for its new target, so
            // looking that target up returns it.
            var created = (DataObjectProxy<Person>)DataTypeCatalog.GetDataType(typeof(Person), true).CreateInstance();
            Assert.Same(created, DataProxyMapper.GetProxy(created.Target));

            // A struct target is passed by value, and each lookup gets a new proxy.
            var point = new Point2 { X = 1 };
            Assert.NotSame(DataProxyMapper.GetProxy(point), DataProxyMapper.GetProxy(point));
        }

        [Fact]
        public void WritesTheMemberCannotTakeAreRefused()
        {
            var person = new Person();
            var obj = (DataObject)DataProxyMapper.GetProxy(person);
            // A plain Address is refused for Home, and the target keeps null.
            var e = Assert.Throws<ArgumentException>(() => Prop(obj, "Home").SetValue(obj, new Address()));
            Assert.Contains("Home", e.Message);
            Assert.Null(person.Home);
            // A computed property and a get-only list cannot be set; the messages name them.
            Assert.Equal("Cannot set calculated property: Double.", Assert.Throws<InvalidOperationException>(() => Prop(obj, "Double").SetValue(obj, 1)).Message);
            Assert.Equal("Cannot set collection property: Notes.", Assert.Throws<InvalidOperationException>(() => Prop(obj, "Notes").SetValue(obj, DataProxyMapper.GetProxy(new List<string>()))).Message);
            // None of the refused writes marks the proxy as modified.
            Assert.False(((IDataProxy)obj).IsModified);
        }

        [Fact]
        public void ChangesInNestedProxiesReachTheirParents()
        {
            var person = new Person { Home = new Address() };
            var obj = (DataObject)DataProxyMapper.GetProxy(person);
            // Reading Home yields a proxy of the nested Address; a write through it changes the
            // target and marks the outer proxy as modified.
            var home = (DataObject)Prop(obj, "Home").GetValue(obj);
            Prop(home, "City").SetValue(home, "Rome");
            Assert.Equal("Rome", person.Home.City);
            Assert.True(((IDataProxy)obj).IsModified);

            var sketch = new Sketch { Origin = new Point2 { X = 1 } };
            var sp = (DataObject)DataProxyMapper.GetProxy(sketch);
            var changes = new List<string>();
            sp.PropertyChanged += (s, e) => changes.Add(e.Property.Name);
            // Origin is a struct: setting Y through its proxy assigns the changed Point2 back to
            // sketch.Origin, and the parent raises a change for Origin rather than for Y.
            var origin = (DataObject)Prop(sp, "Origin").GetValue(sp);
            Prop(origin, "Y").SetValue(origin, 9);
            Assert.Equal(new Point2 { X = 1, Y = 9 }, sketch.Origin);
            Assert.Equal(new[] { "Origin" }, changes);

            var a = new Node { Name = "A" };
            a.Next = new Node { Name = "B", Next = a };
            var pa = (DataObject)DataProxyMapper.GetProxy(a);
            // The cycle A to B to A maps back to the same proxy pa, and a change made on B marks
            // pa as modified.
            var pb = (DataObject)Prop(pa, "Next").GetValue(pa);
            Assert.Same(pa, Prop(pb, "Next").GetValue(pb));
            Prop(pb, "Name").SetValue(pb, "B2");
            Assert.Equal("B2", a.Next.Name);
            Assert.True(((IDataProxy)pa).IsModified);
        }

        [Fact]
        public void ProxyCollectionsKeepPlainItemsAndCreateMissingLists()
        {
            var person = new Person();
            var obj = (DataObject)DataProxyMapper.GetProxy(person);
            // Passing false reads without creating, so the null Tags list stays null; the plain
            // GetValue then creates the list and stores it in person.Tags.
            Assert.Null(Prop(obj, "Tags").GetValue(obj, false));
            var tags = (IDataCollection)Prop(obj, "Tags").GetValue(obj);
            tags.Add("x");
            Assert.Equal(new[] { "x" }, person.Tags);
            // String items stay plain strings, not proxies.
            Assert.Equal("x", tags[0]);

            var friends = (IDataCollection)Prop(obj, "Friends").GetValue(obj);
            var raised = 0;
            ((DataProxyCollection<List<Person>>)friends).CollectionChanged += (s, e) => raised++;
            // A wrong item type is refused before the list changes or any event is raised.
            Assert.Throws<ArgumentException>(() => friends.Add("not a person"));
            Assert.Empty(person.Friends);
            Assert.Equal(0, raised);
            friends.Add(new Person { Name = "Eve" });
            // Find returns the same proxy the indexer gives.
            Assert.Same(friends[0], ((DataProxyCollection<List<Person>>)friends).Find(o => true));
            friends.RemoveAt(0);
            Assert.Empty(person.Friends);
            // Two events: the add and the removal.
            Assert.Equal(2, raised);

            var stray = DataProxyMapper.GetProxy(new Address());
            // The list holds a proxy itself rather than a plain object; reading that item throws,
            // naming Address.
            var mixed = (IDataCollection)DataProxyMapper.GetProxy(new List<object> { stray });
            Assert.Contains(typeof(Address).FullName, Assert.Throws<ArgumentException>(() => mixed[0]).Message);
        }

        [Fact]
        public void EnumProxyTypesListTheDeclaredValues()
        {
            // Values follow declaration order with their numbers, and Flags is set only for the
            // enum marked [Flags].
            var mood = DataProxyEnumType.Create(typeof(Mood));
            Assert.Equal(new[] { "Calm=0", "Happy=1", "Angry=2" }, mood.Values.Select(v => v.Name + "=" + v.Value));
            Assert.False(mood.Flags);
            Assert.True(DataProxyEnumType.Create(typeof(Access)).Flags);
        }

        [Fact]
        public void AttachedPropertiesOfTheTargetAreExtensionProperties()
        {
            var tagged = new Tagged();
            var obj = (DataObject)DataProxyMapper.GetProxy(tagged);
            // The attached Color property is found as an extension property of the proxy type.
            var color = obj.GetDataType().GetExtensionProperty("Color", false, true);
            // Until set it reports its default; setting it through the proxy writes to the
            // DependencyObject, and a save and load keeps the value on the new target.
            Assert.True(color.HasDefaultValue(obj));
            color.SetValue(obj, "red");
            Assert.Equal("red", Tagged.GetColor(tagged));
            var back = (DataObjectProxy<Tagged>)DataXmlReader.LoadFromString<DataObject>(DataXmlWriter.SaveToString(obj));
            Assert.Equal("red", Tagged.GetColor(back.Target));
        }
    }
}
