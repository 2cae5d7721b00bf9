/*
 * Covers the core data-object layer through the Shape test model: typed property values with
 * defaults, parent links and change events, collections and their notifications, extension
 * properties such as the UUID, and the slot store that holds values beside the typed fields. It
 * also checks XML and XAML round trips, the text converters for arrays, dates and flag enums, and
 * type lookup in DataTypeCatalog. The last test checks the exceptions raised for invalid writes
 * and lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Tests.Model;
using Xunit;

namespace Synetors.Tests
{
    public class ModelsDataTests
    {
        [Fact]
        public void ObjectsKeepTypedValuesParentsAndRaiseChanges()
        {
            var shape = new Shape();
            // A new Shape reports its declared defaults, "unnamed" and 1, before anything is set.
            Assert.Equal("unnamed", shape.Name);
            Assert.Equal(1, shape.Size);
            var changes = new List<string>();
            // One entry per set, in set order; setting Child also makes shape the child's parent.
            shape.PropertyChanged += (s, e) => changes.Add(e.Property.Name);
            shape.Size = 5;
            shape.Name = "box";
            var child = new Shape();
            shape.Child = child;
            Assert.Same(shape, child.Parent);
            Assert.Equal(new[] { "Size", "Name", "Child" }, changes);

            var added = new List<object>();
            // Each Add raises one notification and makes the collection's owner the item's parent.
            shape.Items.CollectionChanged += (s, e) => added.Add(e);
            var item = new Shape();
            shape.Items.Add(item);
            Assert.Single(added);
            Assert.Same(shape, item.Parent);

            // A removed range reports the items it removed, not an absent one that lay between them.
            var removed = new List<object>();
            shape.Items.CollectionChanged += (s, e) => { if (e.OldItems != null) removed.AddRange(e.OldItems); };
            Shape b = new Shape(), c = new Shape();
            shape.Items.Add(b); shape.Items.Add(c);
            // The middle Shape was never added, so only b and c are reported, first through the
            // typed RemoveRange and again through the untyped IDataCollection one: b, c, b, c.
            shape.Items.RemoveRange(new[] { b, new Shape(), c });
            shape.Items.Add(b); shape.Items.Add(c);
            ((IDataCollection)shape.Items).RemoveRange(new object[] { b, new Shape(), c });
            Assert.Equal(new object[] { b, c, b, c }, removed);

            // Reset puts Size back to its default 1 and raises one more change for Size.
            Shape.SizeProperty.Reset(shape);
            Assert.Equal(1, shape.Size);
            Assert.Equal(new[] { "Size", "Name", "Child", "Size" }, changes);
        }

        [Fact]
        public void XmlRoundTripKeepsValuesAndReferences()
        {
            // Link points to a, which is also an item, so the XML must carry a reference that the
            // reader resolves to the same loaded object.
            var root = new Shape { Name = "root", Size = 3, Fill = Color.Green };
            var a = new Shape { Name = "a" };
            root.Items.Add(a);
            root.Child = new Shape { Name = "child", Link = a };
            string xml = DataXmlWriter.SaveToString(root);
            var back = DataXmlReader.LoadFromString<Shape>(xml);
            Assert.Equal("root", back.Name);
            Assert.Equal(3, back.Size);
            Assert.Equal(Color.Green, back.Fill);
            Assert.Equal("a", back.Items.Single().Name);
            Assert.Same(back.Items[0], back.Child.Link);

            // Properties of a base type are written before those of the derived type.
            string image = DataXmlWriter.SaveToString(new Synetors.Reports.Image { Name = "Logo", ImageName = "logo" });
            Assert.True(image.IndexOf(" Name=") < image.IndexOf(" ImageName="), image);

            // The reader maps a namespace declared on the root back to its prefix.
            var reader = (IDataSerializationContext)Activator.CreateInstance(typeof(DataXmlReader).GetNestedType("Reader", System.Reflection.BindingFlags.NonPublic),
                new System.IO.StringReader(xml.Replace("xmlns=", "xmlns:t=")), new DataXmlReaderSettings(), false);
            Assert.Equal("t", reader.GetPrefix(Shape.DataTypeInstance));

            // A dotted property element whose first child is a member or an object element.
            var dotted = DataXmlReader.LoadFromString<Shape>("<Shape xmlns=\"urn:synetors-tests\"><Shape.Child><Items><Shape Name=\"i\" /></Items></Shape.Child>"
                + "<Shape.Link><Shape Name=\"l\" /></Shape.Link></Shape>");
            Assert.Equal("i", dotted.Child.Items.Single().Name);
            Assert.Equal("l", dotted.Link.Name);
        }

        [Fact]
        public void ArrayTextKeepsATrailingEmptyItem()
        {
            var type = DataTypeCatalog.GetDataType(typeof(string[]));
            // The first item contains the separator and the last is empty; both must survive
            // ObjectToString and ObjectFromString.
            string text = type.Serializer.ObjectToString(type, new[] { "a,b", "" });
            Assert.Equal(new[] { "a,b", "" }, type.Serializer.ObjectFromString(type, text));
        }

        [Fact]
        public void DateTextKeepsItsMilliseconds()
        {
            var type = DataTypeCatalog.GetDataType(typeof(DateTime));
            // The 250 ms must survive the text round trip; a time with whole seconds is written
            // without a fraction, and a date-only string reads as midnight.
            var date = new DateTime(2010, 1, 31, 13, 45, 30, 250);
            Assert.Equal(date, type.Serializer.ObjectFromString(type, type.Serializer.ObjectToString(type, date)));
            Assert.Equal("01/31/2010 13:45:30", type.Serializer.ObjectToString(type, new DateTime(2010, 1, 31, 13, 45, 30)));
            Assert.Equal(date.Date, type.Serializer.ObjectFromString(type, "01/31/2010"));
        }

        [Flags]
        public enum Sides { Vertical = 5, Top = 1, Left = 2, Bottom = 4 }

        [Fact]
        public void FlagsTextNamesOnlyTheSetFlags()
        {
            var type = new DataPrimitiveEnumType<Sides>(typeof(Sides));
            // Top | Left is 3; Vertical's bits 1 and 4 are not both set, so only Top and Left are
            // named, and the text parses back to 3.
            string text = DataEnumFlagsSerializer.ValueToString(type, (int)(Sides.Top | Sides.Left));
            Assert.Equal("Top|Left", text);
            Assert.Equal((int)(Sides.Top | Sides.Left), DataEnumFlagsSerializer.ValueFromString(type, text));
            var overlapping = new DataPrimitiveEnumType<Overlapping>(typeof(Overlapping));
            // Low (3) and High (6) share bit 2; 7 is written as both names because 3 | 6 equals 7.
            Assert.Equal("Low|High", DataEnumFlagsSerializer.ValueToString(overlapping, 7));
        }

        [Flags]
        public enum Overlapping { Low = 3, High = 6 }
    
        [Fact]
        public void ExtensionPropertiesAndUuidsLiveBesideTheTypedValues()
        {
            var shape = new Shape();
            // A shape has no UUID until one is generated, and the extension property reports its
            // default meanwhile.
            Assert.Equal(Guid.Empty, DataId.GetUuid(shape));
            Assert.True(DataId.UuidExtensionProperty.HasDefaultValue(shape));
            Guid id = DataId.GenerateUuid(shape);
            Assert.NotEqual(Guid.Empty, id);
            // A second GenerateUuid returns the stored UUID instead of making a new one.
            Assert.Equal(id, DataId.GenerateUuid(shape));
            Assert.False(DataId.UuidExtensionProperty.HasDefaultValue(shape));
            // Resetting the extension property removes the UUID again.
            DataId.UuidExtensionProperty.Reset(shape);
            Assert.Equal(Guid.Empty, DataId.GetUuid(shape));
        }

        [Fact]
        public void AValueStoredPastARemovedSlotIsUpdatedInPlace()
        {
            // Name and Items share a home slot in the first 4-slot store, so Items lies one past it.
            Assert.Equal(Shape.NameProperty.GlobalIndex % 4, Shape.ItemsProperty.GlobalIndex % 4);
            // entries starts null and SetValue fills it through the ref parameter.
            var owner = new Shape();
            DataPropertyValue<object>[] entries = null;
            object old;
            DataPropertyDictionary.SetValue(owner, Shape.NameProperty, "a", ref entries, out old);
            DataPropertyDictionary.SetValue(owner, Shape.ItemsProperty, "b", ref entries, out old);
            // Removing Name frees the home slot of Items, so finding Items must look past the free
            // slot instead of stopping there.
            DataPropertyDictionary.Remove(owner, Shape.NameProperty, ref entries, out old);
            // The update finds the existing entry: SetValue returns true and hands back "b" as the
            // old value.
            Assert.True(DataPropertyDictionary.SetValue(owner, Shape.ItemsProperty, "c", ref entries, out old));
            Assert.Equal("b", old);
            DataPropertyDictionary.Remove(owner, Shape.ItemsProperty, ref entries, out old);
            // Once removed, Items is no longer found.
            Assert.False(DataPropertyDictionary.Contains(owner, Shape.ItemsProperty, entries));
        }

        [Fact]
        public void CatalogFindsTypesByClrTypeNameAndXmlName()
        {
            // The same DataType comes back for the CLR type, its assembly-qualified name, its XML
            // namespace and name, and its assembly, namespace and name.
            Assert.Same(Shape.DataTypeInstance, DataTypeCatalog.GetDataType(typeof(Shape)));
            Assert.Same(Shape.DataTypeInstance, DataTypeCatalog.GetDataType("Synetors.Tests.Model.Shape, " + typeof(Shape).Assembly.GetName().Name));
            Assert.Same(Shape.DataTypeInstance, DataTypeCatalog.GetDataType("urn:synetors-tests", "Shape", DataType.EmptyTypes));
            Assert.Same(Shape.DataTypeInstance, DataTypeCatalog.GetDataType(typeof(Shape).Assembly.GetName().Name, "Synetors.Tests.Model", "Shape", null));
            // The assembly and CLR namespace map to urn:synetors-tests.
            Assert.Equal("urn:synetors-tests", DataTypeCatalog.GetXmlNamespace(typeof(Shape).Assembly.GetName().Name, "Synetors.Tests.Model"));
            // Enums, arrays with their item type and nullable value types get catalog types too;
            // int? keeps int? as its instance type.
            Assert.True(DataTypeCatalog.GetDataType(typeof(Color)).IsEnumType);
            Assert.IsType<DataArrayType>(DataTypeCatalog.GetDataType(typeof(int[])));
            Assert.Same(DataTypeCatalog.GetDataType(typeof(int)), DataTypeCatalog.GetDataType(typeof(int[])).ItemType);
            Assert.Equal(typeof(int?), DataTypeCatalog.GetDataType(typeof(int?)).InstanceType);
        }

        [Fact]
        public void XamlFormatUpdateAndSeveralTopLevelObjects()
        {
            // In XAML a value starting with a brace would read as a markup extension unless
            // escaped, and Size 0 and the empty name differ from the defaults 1 and "unnamed", so
            // they must be written out to survive.
            var root = new Shape { Name = "{braced}", Size = 0 };
            root.Child = new Shape { Name = "" };
            var xaml = new DataXmlWriterSettings { Format = DataXmlFormat.Xaml };
            string xml = DataXmlWriter.SaveToString(root, xaml);
            var back = DataXmlReader.LoadFromString<Shape>(xml, new DataXmlReaderSettings(DataXmlFormat.Xaml));
            Assert.Equal("{braced}", back.Name);
            Assert.Equal(0, back.Size);
            Assert.Equal("", back.Child.Name);

            var target = new Shape { Name = "old", Size = 9 };
            // UpdateFromString loads into the existing object, so the saved Name "new" replaces
            // "old".
            DataXmlReader.UpdateFromString(target, DataXmlWriter.SaveToString(new Shape { Name = "new" }));
            Assert.Equal("new", target.Name);

            // Two saved documents joined back to back are read as a sequence of two objects.
            string two = DataXmlWriter.SaveToString(new Shape { Name = "one" }) + DataXmlWriter.SaveToString(new Shape { Name = "two" });
            Assert.Equal(new[] { "one", "two" }, DataXmlReader.LoadObjectsFromString<Shape>(two).Select(s => s.Name));
        }

        [Fact]
        public void HarmlessMistakesGiveTheMeantExceptions()
        {
            var shape = new Shape();
            // Name rejects null with an InvalidOperationException naming the property.
            Assert.Contains("Name", Assert.Throws<InvalidOperationException>(() => shape.Name = null).Message);
            // A string for the int Size fails with InvalidCastException; the Items collection
            // cannot be replaced, and that message names it.
            Assert.Throws<InvalidCastException>(() => Shape.SizeProperty.SetValue(shape, "five"));
            var e = Assert.Throws<InvalidOperationException>(() => Shape.ItemsProperty.SetValue(shape, new DataCollection<Shape>()));
            Assert.Contains("Items", e.Message);
            // Reading a Shape property from an object of another type is refused with this exact
            // message.
            Assert.Equal("Property not defined in type: Size, Synetors.Models.Data.DataEnumValue.",
                Assert.Throws<ArgumentException>(() => Shape.SizeProperty.GetValue(new DataEnumValue("x", 1))).Message);
            // A type name whose generic argument list is never closed is rejected.
            Assert.Throws<ArgumentException>(() => DataTypeCatalog.GetDataType("N.T<N.A, Asm"));
        }
    }
}
