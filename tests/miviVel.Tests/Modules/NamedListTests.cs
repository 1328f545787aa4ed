/*
 * Exercises NamedList with a minimal named item. It covers insertion order, lookup by index and by
 * name, duplicate names, and the change events raised through the handler passed to the
 * constructor, including their batching under LockOnCollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Xunit;

namespace miviVel.Tests.Modules
{
    public class NamedListTests
    {
        /// <summary>
        /// Item carries only a name, so each assertion is about the list and not the item.
        /// </summary>
        private class Item : INamedObject<string>
        {
            public Item(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        [Fact]
        public void KeepsOrderFindsByNameAndReportsChanges()
        {
            var changes = new List<CollectionChangedArgs<Item>>();
            var list = new NamedList<Item>((s, e) => changes.Add(e));
            list.Add(new Item("BPD"));
            list.Add(new Item("HC"));
            list.Insert(0, new Item("AC"));

            Assert.Equal(new[] { "AC", "BPD", "HC" }, list.Select(x => x.Name));
            Assert.Equal(1, list.IndexOfKey("BPD"));
            Assert.Same(list[2], list["HC"]);
            Assert.Null(list.TryGetItem("FL"));
            // An item measured again shares its name: the name finds the first until it goes.
            var secondHc = new Item("HC");
            list.Add(secondHc);
            Assert.Same(list[2], list["HC"]);

            Assert.True(list.Remove(list["BPD"]));
            Assert.False(list.ContainsKey("BPD"));
            // Five events, one per call: the three adds, the second HC add and the removal of BPD.
            Assert.Equal(5, changes.Count);
            Assert.Equal("BPD", changes[4].RemovedItems.Single().Name);
            Assert.True(list.Remove(list["HC"]));
            // With the first HC removed, the name now finds the duplicate added later.
            Assert.Same(secondHc, list["HC"]);

            // Changes under the lock come as one when it is released; an item added and removed
            // under it is not reported.
            using (list.LockOnCollectionChanged())
            {
                list.Add(new Item("FL"));
                list.Clear();
                // Under the lock neither the add nor the clear has raised an event yet, so the
                // count stays at the six from before.
                Assert.Equal(6, changes.Count);
            }
            Assert.Equal(7, changes.Count);
            // The single event released with the lock lists only AC and HC, the items present
            // before it; FL, added and cleared under the lock, appears in no event.
            Assert.Equal(new[] { "AC", "HC" }, changes[6].RemovedItems.Select(x => x.Name));
            Assert.Empty(changes[6].AddedItems);
            Assert.True(list.IsEmpty);
        }
    }
}
