using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Xunit;

namespace miviVel.Tests.Modules
{
    public class NamedListTests
    {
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
            Assert.Throws<ArgumentException>(() => list.Add(new Item("HC")));

            Assert.True(list.Remove(list["BPD"]));
            Assert.False(list.ContainsKey("BPD"));
            Assert.Equal(4, changes.Count);
            Assert.Equal("BPD", changes[3].RemovedItems.Single().Name);

            using (list.LockOnCollectionChanged())
            {
                list.Clear();
            }
            Assert.Equal(4, changes.Count);
            Assert.True(list.IsEmpty);
        }
    }
}
