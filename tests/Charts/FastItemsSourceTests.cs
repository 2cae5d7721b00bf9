/*
 * Exercises FastItemsSource, which reads an item collection as columns chosen by member path.
 * RegisterColumn gives numbers by row index with a running Minimum and Maximum, and
 * RegisterColumnObject gives the raw values. The first test follows an ObservableCollection
 * through an insert and a remove. The second follows one item through a property change, a dotted
 * path and missing values, then checks that a deregistered column stops updating.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xunit;

namespace Synetors.Tests
{
    public class FastItemsSourceTests
    {
        [Fact]
        public void ColumnsReadMemberValuesFollowTheSourceCollectionAndIndexOfFindsItems()
        {
            var first = new Item { X = 3, Name = "a" };
            var second = new Item { X = -1, Name = "b" };
            var items = new ObservableCollection<Item> { first, second };
            var source = new FastItemsSource { ItemsSource = items };
            var x = source.RegisterColumn("X");
            var names = source.RegisterColumnObject("Name");
            var events = new List<FastItemsSourceEventAction>();
            // Only the actions are kept, so the assertion below checks the kind and order of
            // changes.
            source.Event += (sender, e) => events.Add(e.Action);

            Assert.Equal(new[] { 3.0, -1.0 }, new[] { x[0], x[1] });
            Assert.Equal("b", names[1]);

            var third = new Item { X = 7, Name = "c" };
            items.Insert(1, third);
            // Inserting third at 1 gives first, third, second; removing first leaves third,
            // second. So X reads 7 then -1 and spans -1 to 7.
            items.Remove(first);

            Assert.Equal(new[] { FastItemsSourceEventAction.Insert, FastItemsSourceEventAction.Remove }, events.ToArray());
            Assert.Equal(2, source.Count);
            Assert.Equal(new[] { 7.0, -1.0 }, new[] { x[0], x[1] });
            Assert.Equal(-1, x.Minimum);
            Assert.Equal(7, x.Maximum);
            Assert.Equal(1, source.IndexOf(second));
            // An item that has left the collection is not found and gives -1.
            Assert.Equal(-1, source.IndexOf(first));
        }

        [Fact]
        public void ItemChangesDottedPathsAndMissingValues()
        {
            var item = new Item { X = 1, Inner = new Item { X = 40 } };
            // empty has a NaN X and no Inner, so its Inner.X cannot be reached.
            var empty = new Item { X = double.NaN };
            var source = new FastItemsSource { ItemsSource = new[] { item, empty } };
            var x = source.RegisterColumn("X");
            var innerX = source.RegisterColumn("Inner.X");
            // A null path gives each item itself, as the Assert.Same below shows.
            var itself = source.RegisterColumnObject(null);
            string changed = null;
            source.Event += (sender, e) => changed = e.Action + " " + e.Position + " " + e.PropertyName;

            item.X = 5;

            // A change of an item is read again and reported with its position and property; a
            // NaN or an unreachable value is left out of the range.
            Assert.Equal("Change 0 X", changed);
            Assert.Equal(5, x[0]);
            // With item now at 5 and empty's NaN skipped, Minimum and Maximum are both 5.
            Assert.Equal(5, x.Minimum);
            Assert.Equal(5, x.Maximum);
            Assert.Equal(40, innerX[0]);
            // empty.Inner is null, so its Inner.X reads as NaN and Maximum stays at item's 40.
            Assert.True(double.IsNaN(innerX[1]));
            Assert.Equal(40, innerX.Maximum);
            Assert.Same(empty, itself[1]);

            source.DeregisterColumn(x);
            item.X = 9;
            // After DeregisterColumn the column keeps its last value, 5, although item.X is now 9.
            Assert.Equal(5, x[0]);
        }

        /// <summary>
        /// Only X raises PropertyChanged. Name and Inner change silently, so only changes of X can
        /// reach a source watching the item.
        /// </summary>
        internal class Item : INotifyPropertyChanged
        {
            private double _x;

            public event PropertyChangedEventHandler PropertyChanged;

            public double X
            {
                get { return _x; }
                set
                {
                    _x = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("X"));
                }
            }

            public string Name { get; set; }

            public Item Inner { get; set; }
        }
    }
}
