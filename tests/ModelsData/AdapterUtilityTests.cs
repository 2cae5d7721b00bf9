/*
 * Tests the data-model utilities through their public behaviour: the adapter registry and the
 * dependencies factory it draws constructor arguments from, the dynamic adapter, the weak
 * hashtable, the instance pool and app storage. The nested types are small fixtures: sources (Doc,
 * Letter), target interfaces, adapters whose constructors take the source and sometimes an ILog,
 * and a Greeter that has IGreeter's members without implementing it. Registry tests follow its
 * lifecycle, Defreeze to register and Freeze to read; the hashtable tests cover replacement,
 * shared buckets, many entries and collected keys or values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Synetors.Models.Data;
using Synetors.Models.Data.Adapters;
using Synetors.Models.Data.Serialization;
using Synetors.Tests.Model;
using Xunit;

namespace Synetors.Tests
{
    public class AdapterUtilityTests
    {
        public interface INamed { string Name { get; } }
        public interface ITitled : INamed { }
        public interface ILog { List<string> Lines { get; } }

        public class Log : ILog { public List<string> Lines { get; } = new List<string>(); }
        public class Doc { public string Title = "doc"; }
        public class Letter : Doc { }

        public class DocName : INamed
        {
            public DocName(Doc doc) { Name = doc.Title; }
            public string Name { get; }
        }

        public class DocTitle : ITitled
        {
            public DocTitle(Doc doc) { Name = "title:" + doc.Title; }
            public string Name { get; }
        }

        public class LoggedDocName : INamed
        {
            public LoggedDocName(Doc doc, ILog log) { Name = doc.Title; log.Lines.Add(doc.Title); }
            public string Name { get; }
        }

        public class ShapeName : INamed
        {
            public ShapeName(Shape shape) { Name = shape.Name; }
            public string Name { get; }
        }

        public class Consumer
        {
            public Consumer(ILog log) { Log = log; }
            public ILog Log { get; }
        }

        public class Labelled
        {
            public Labelled(string label, ILog log) { Label = label; Log = log; }
            public string Label { get; }
            public ILog Log { get; }
        }

        public class Pooled { }

        public interface IGreeter : INamed { string Greet(string who); }

        public class Greeter
        {
            public string Name { get { return "greeter"; } }
            public string Greet(string who) { return "hello " + who; }
        }

        [Fact]
        public void RegistryAdaptsRegisteredSourcesAndCachesTheAdapters()
        {
            var log = new Log();
            // LoggedDocName needs an ILog beside the Doc, so the registry gets a factory bound to
            // this log to supply it.
            var factory = new DependenciesFactory();
            factory.Bind<ILog>().To(log);
            var registry = new AdapterRegistry { DependenciesFactory = factory };
            // Registration needs an unfrozen registry and lookups a frozen one.
            registry.Defreeze();
            registry.Adapt<Doc>().To<INamed>().With<LoggedDocName>();
            // An adapter can also be a function of the source instead of a type.
            registry.Adapt<Shape>().To<INamed>().With(s => new ShapeName(s));
            registry.Freeze();

            var doc = new Doc { Title = "letter" };
            INamed named = registry.Get<INamed>(doc);
            Assert.IsType<LoggedDocName>(named);
            Assert.Equal("letter", named.Name);
            // The adapter is cached per source: the second Get returns the same object and the log
            // shows a single construction.
            Assert.Same(named, registry.Get<INamed>(doc));
            Assert.Equal(new[] { "letter" }, log.Lines);

            var shape = new Shape { Name = "box" };
            INamed shapeName = registry.Get<INamed>(shape);
            Assert.Equal("box", shapeName.Name);
            Assert.Same(shapeName, registry.Get<INamed>(shape));

            Assert.True(registry.Provides(doc, typeof(INamed)));
            // A string has no registration, so Provides is false and TryAs below gives null rather
            // than throwing.
            Assert.False(registry.Provides("text", typeof(INamed)));
            Assert.Equal("letter", registry.As<INamed, string>(doc, n => n.Name));
            Assert.Null(registry.TryAs<INamed, string>("text", n => n.Name));
            // With no registration, Require builds the target type itself from the source.
            Assert.Equal("letter", registry.Require<DocName>(doc).Name);
        }

        [Fact]
        public void RegistryFindsAdaptersForDerivedSourcesAndTargetSubtypesAndDropsThemOnDefreeze()
        {
            var registry = new AdapterRegistry();
            registry.Defreeze();
            registry.Adapt<Doc>().To<ITitled>().With<DocTitle>();
            registry.Freeze();

            var letter = new Letter { Title = "l" };
            // A Letter finds the Doc registration, and asking for INamed finds the ITitled
            // adapter, since ITitled extends it.
            INamed named = registry.Get<INamed>(letter);
            Assert.Equal("title:l", named.Name);
            // The cached adapter serves both target types for the same source.
            Assert.Same(named, registry.Get<ITitled>(letter));
            Assert.True(registry.Provides(new Letter(), typeof(INamed)));

            // Defreezing drops the cache, so the next Get builds a new adapter.
            registry.Defreeze();
            registry.Freeze();
            Assert.NotSame(named, registry.Get<ITitled>(letter));
        }

        [Fact]
        public void RegistryRefusesWrongUseWithItsMessages()
        {
            var registry = new AdapterRegistry();
            // A new registry starts frozen, so registering fails before any Defreeze.
            var frozen = Assert.Throws<IllegalStateException>(() => registry.Adapt<Doc>().To<INamed>().With<DocName>());
            Assert.Equal("Adapter registry must be unfrozen before adding new adapter.", frozen.Message);

            registry.Defreeze();
            var open = Assert.Throws<IllegalStateException>(() => registry.Get<INamed>(new Doc()));
            Assert.Equal("Adapter registry must be frozen before accessing adapters.", open.Message);

            // With no factory, a two-argument adapter constructor is refused at registration, not
            // at lookup.
            var noFactory = Assert.Throws<InvalidAdapterTypeException>(() => registry.Adapt<Doc>().To<INamed>().With<LoggedDocName>());
            Assert.Equal("Adapter registry adapter type must have a single argument constructor or provide a dependencies factory.", noFactory.Message);

            registry.Freeze();
            // Unlike Require<DocName> earlier, an interface target with no registration throws.
            var none = Assert.Throws<NoAvailableAdapterException>(() => registry.Require<INamed>(new Doc()));
            Assert.Equal("Adapter registry no available adapter: " + typeof(INamed).FullName + ".", none.Message);
        }

        [Fact]
        public void DynamicAdapterForwardsInheritedMembersAndArguments()
        {
            // Greeter implements no interface; the created adapter forwards Greet with its
            // argument, and Name, declared on the base INamed, to the matching members.
            IGreeter greeter = DynamicAdapterCreator.Adapt<IGreeter>(new Greeter());
            Assert.Equal("hello you", greeter.Greet("you"));
            Assert.Equal("greeter", greeter.Name);
        }

        [Fact]
        public void DependenciesFactoryBindsAndCreatesWithDependencies()
        {
            var factory = new DependenciesFactory();
            // Consumer itself is never bound: Create builds it by resolving its ILog parameter
            // from this binding, one shared Log because it is a singleton.
            factory.Bind<ILog>().To<Log>().AsSingleton();
            factory.Bind("greeting").To("hello");

            var first = factory.Create<Consumer>();
            var second = factory.Create<Consumer>();
            Assert.IsType<Log>(first.Log);
            Assert.Same(first.Log, second.Log);
            // Only the dependency is shared; each Create gives a new Consumer.
            Assert.NotSame(first, second);

            // A named binding returns its value by name.
            Assert.Equal("hello", factory.Create("greeting"));

            // The given argument fills the first constructor parameter, the label, and the factory
            // supplies the rest.
            var labelled = factory.CreateWith<Labelled>("x");
            Assert.Equal("x", labelled.Label);
            Assert.Same(first.Log, labelled.Log);

            factory.Bind(typeof(Pooled));
            // Binding a type to itself, as here, gives the same instance on each Create.
            Assert.Same(factory.Create<Pooled>(), factory.Create<Pooled>());

            // InitWith runs on the created instance before Create returns it, here logging its
            // name.
            factory.Bind<INamed>().To(() => new DocName(new Doc())).InitWith(n => first.Log.Lines.Add(n.Name));
            Assert.Equal("doc", factory.Create<INamed>().Name);
            Assert.Equal(new[] { "doc" }, first.Log.Lines);
        }

        [Fact]
        public void DependenciesFactoryReportsWhatItCannotCreate()
        {
            var factory = new DependenciesFactory();
            var unbound = Assert.Throws<FactoryException>(() => factory.Create<ILog>());
            Assert.Equal("Dependencies factory no registered factory for the type: " + typeof(ILog).FullName + ".", unbound.Message);
            // Passing false turns the failure into a null result.
            Assert.Null(factory.Create<ILog>(false));

            var unnamed = Assert.Throws<FactoryException>(() => factory.Create("nothing"));
            Assert.Equal("Dependencies factory no registered factory for the name: nothing.", unnamed.Message);
            Assert.Null(factory.Create("nothing", false));

            // Log has only a parameterless constructor, so no constructor takes the int.
            var noConstructor = Assert.Throws<FactoryException>(() => factory.CreateWith<Log>(42));
            Assert.Equal("Dependencies factory no valid constructor found: " + typeof(Log).FullName + ".", noConstructor.Message);

            // The binding stores one first argument, but Log's constructor takes none, so creation
            // fails on the count.
            factory.Bind<ILog>().To<Log>().CreateWith(1);
            var tooMany = Assert.Throws<FactoryException>(() => factory.Create<ILog>());
            Assert.Equal("Dependencies factory more first arguments than actual arguments.", tooMany.Message);
        }

        [Fact]
        public void WeakHashtableAddsFindsReplacesAndRemovesAcrossGrowth()
        {
            var table = new WeakHashtable<int, string>(false);
            var values = Enumerable.Range(0, 100).Select(i => "v" + i).ToArray();
            for (int i = 0; i < values.Length; i++)
                table.Add(i, values[i]);

            Assert.Equal(100, table.Count);
            string value;
            // Every entry must still be found and give back the very string it was added with.
            for (int i = 0; i < values.Length; i++)
            {
                Assert.True(table.TryGetValue(i, out value));
                Assert.Same(values[i], value);
            }
            Assert.False(table.TryGetValue(100, out value));

            Assert.True(table.Remove(50));
            Assert.False(table.Remove(50));
            Assert.False(table.TryGetValue(50, out value));
            Assert.Equal(99, table.Count);
            // The Count property and enumeration must agree once an entry is removed.
            Assert.Equal(99, table.Count());

            table.Clear();
            Assert.Equal(0, table.Count);
            Assert.False(table.TryGetValue(1, out value));
        }

        [Fact]
        public void WeakHashtableKeepsEntriesApartInOneBucket()
        {
            // With 7 buckets the keys 1, 8 and 15 share bucket 1.
            var table = new WeakHashtable<int, string>(false, null, 7);
            table.Add(1, "one");
            table.Add(8, "eight");
            table.Add(15, "fifteen");

            // Adding an existing key replaces its value and leaves the count at 3.
            table.Add(1, "uno");
            table.Add(8, "acht");
            string value;
            Assert.True(table.TryGetValue(1, out value));
            Assert.Equal("uno", value);
            Assert.True(table.TryGetValue(8, out value));
            Assert.Equal("acht", value);
            Assert.True(table.TryGetValue(15, out value));
            Assert.Equal("fifteen", value);
            Assert.Equal(3, table.Count);

            // Removing the middle entry of the shared bucket must not cut off the entries added
            // before or after it.
            Assert.True(table.Remove(8));
            Assert.True(table.TryGetValue(1, out value));
            Assert.True(table.TryGetValue(15, out value));
            Assert.False(table.TryGetValue(8, out value));
        }

        [Fact]
        public void WeakHashtableUsesTheGivenKeyComparer()
        {
            var table = new WeakHashtable<string, string>(false, StringComparer.OrdinalIgnoreCase);
            table.Add("Key", "value");
            string value;
            Assert.True(table.TryGetValue("KEY", out value));
            Assert.Equal("value", value);
        }

        /// <summary>
        /// NoInlining keeps the new objects' only references inside this frame, so once it returns
        /// nothing on the test's stack holds them and a collection can reclaim them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddCollectable(WeakHashtable<object, string> weakKeys, WeakHashtable<string, object> strongKeys)
        {
            weakKeys.Add(new object(), "kept");
            strongKeys.Add("gone", new object());
        }

        [Fact]
        public void WeakHashtableDropsEntriesWhoseKeyOrValueWasCollected()
        {
            var weakKeys = new WeakHashtable<object, string>(true);
            var strongKeys = new WeakHashtable<string, object>(false);
            var liveKey = new object();
            var liveValue = new object();
            weakKeys.Add(liveKey, "live");
            strongKeys.Add("live", liveValue);
            AddCollectable(weakKeys, strongKeys);
            Assert.Equal(2, weakKeys.Count);

            // Collect, run finalizers, collect again: the usual sequence to clear everything
            // unreachable.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // Clean purges the entry whose key was collected, leaving the one keyed by liveKey.
            weakKeys.Clean();
            Assert.Equal(1, weakKeys.Count);
            Assert.Equal("live", weakKeys.Single().Value);
            object value;
            // The entry whose value was collected is no longer found, without any Clean call.
            Assert.False(strongKeys.TryGetValue("gone", out value));
            Assert.True(strongKeys.TryGetValue("live", out value));
            Assert.Same(liveValue, value);
            // Keeps liveKey reachable until here, so its entry cannot vanish before the asserts.
            GC.KeepAlive(liveKey);
        }

        [Fact]
        public void DataPoolHandsOutReleasedInstancesAndSharedEmptyArrays()
        {
            Pooled fresh = DataPool.Get<Pooled>();
            Assert.NotNull(fresh);
            var a = new Pooled();
            var b = new Pooled();
            var c = new Pooled();
            DataPool.Release(a);
            DataPool.Release(b);
            DataPool.Release(c);   // the pool keeps two instances per type

            // Released instances come back from Get: a and b, while c, released beyond the pool's
            // limit, is not among them.
            var got = new[] { DataPool.Get<Pooled>(), DataPool.Get<Pooled>(), DataPool.Get<Pooled>() };
            Assert.Contains(a, got);
            Assert.Contains(b, got);
            Assert.DoesNotContain(c, got);

            Assert.Empty(DataPool.Empty<Pooled>());
            // Empty returns one cached zero-length array per type.
            Assert.Same(DataPool.Empty<Pooled>(), DataPool.Empty<Pooled>());
        }

        [Fact]
        public void AppStorageSavesAndReadsFiles()
        {
            string content;
            Assert.False(AppStorage.ReadFile("synetors-missing-" + Guid.NewGuid().ToString("N") + ".txt", out content));
            // A missing file gives false and a null content.
            Assert.Null(content);

            const string path = "synetors-apptest.txt";
            AppStorage.SaveFile(path, "a longer first content");
            Assert.True(AppStorage.ReadFile(path, out content));
            Assert.Equal("a longer first content", content);

            // Saving shorter content over longer must replace the whole file, not leave the old
            // tail.
            AppStorage.SaveFile(path, "short");
            Assert.True(AppStorage.ReadFile(path, out content));
            Assert.Equal("short", content);
        }
    }
}
