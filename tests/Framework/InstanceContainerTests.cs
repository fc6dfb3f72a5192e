using System;
using System.Linq;
using CYVEREX.Framework.DependencyInjection;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Framework
{
    public class InstanceContainerTests
    {
        private interface IThing
        {
            string Name { get; }
        }

        private sealed class Thing : IThing, IDisposable
        {
            public Thing(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public int DisposeCount { get; private set; }

            public void Dispose()
            {
                DisposeCount++;
            }
        }

        private sealed class Wrapper
        {
            public Wrapper(Thing inner)
            {
                Inner = inner;
            }

            public Thing Inner { get; }
        }

        [Fact]
        public void NamedDefaultSingletonAndPerCallRegistrationsResolve()
        {
            var container = new InstanceContainer();
            container.RegisterType<IThing>(r => new Thing("default"));
            // An unnamed and a named registration for the same type live side by side.
            container.RegisterType<IThing>(r => new Thing("named"), "other");
            // true makes a singleton, registered for Thing, the factory's type.
            container.RegisterType(r => new Thing("single"), true);
            // A factory resolves its own dependencies through the resolver it is given.
            container.RegisterType(r => new Wrapper(r.Resolve<Thing>()));

            Assert.Equal("default", container.Resolve<IThing>().Name);
            Assert.Equal("named", container.Resolve<IThing>("other").Name);
            Assert.Equal("named", container.For<IThing>().Named("other").Resolve().Name);
            Assert.NotSame(container.Resolve<IThing>(), container.Resolve<IThing>());
            Assert.Same(container.Resolve<Thing>(), container.Resolve<Thing>());
            // The singleton is also what other factories get when they resolve Thing.
            Assert.Same(container.Resolve<Thing>(), container.Resolve<Wrapper>().Inner);
            // ResolveAll returns named and unnamed registrations together; the order is not relied
            // on, hence the sort.
            Assert.Equal(new[] { "default", "named" }, container.ResolveAll<IThing>().Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public void ArgumentFactoryGetsTheArgument()
        {
            var container = new InstanceContainer();
            container.RegisterType<Wrapper, Thing>((r, thing) => new Wrapper(thing));
            var argument = new Thing("argument");

            Assert.Same(argument, container.Resolve<Wrapper, Thing>(argument).Inner);
            Assert.Same(argument, container.For<Wrapper>().With(argument).Resolve().Inner);
            // Only the argument form is registered for Wrapper.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<Wrapper>());
        }

        [Fact]
        public void ChildContainersAreSearchedAndAMissThrows()
        {
            var parent = new InstanceContainer();
            var child = new InstanceContainer();
            parent.RegisterType<IThing>(r => new Thing("parent"));
            child.RegisterType<IThing>(r => new Thing("child"), "other");
            child.RegisterType(r => new Thing("child"));
            parent.AddChildInstanceResolver(child);

            // The parent answers unnamed IThing itself; "other" and Thing are found only in the
            // child.
            Assert.Equal("parent", parent.Resolve<IThing>().Name);
            Assert.Equal("child", parent.Resolve<IThing>("other").Name);
            Assert.Equal("child", parent.Resolve<Thing>().Name);
            // A miss throws rather than giving null, and ResolveAll with nothing registered throws
            // rather than giving an empty sequence.
            Assert.Throws<InvalidOperationException>(() => parent.Resolve<IThing>("missing"));
            Assert.Throws<InvalidOperationException>(() => parent.Resolve<Wrapper>());
            Assert.Throws<InvalidOperationException>(() => parent.ResolveAll<Wrapper>());
        }

        [Fact]
        public void DisposeDisposesEachSingletonOnceAndNoPerCallInstance()
        {
            var container = new InstanceContainer();
            var single = new Thing("single");
            var perCall = new Thing("per call");
            container.RegisterType(r => single, true);
            // This singleton is the Thing singleton itself, so one object sits behind two
            // singleton registrations.
            container.RegisterType<IThing>(r => r.Resolve<Thing>(), true);
            container.RegisterType<IDisposable>(r => perCall);
            // Resolving creates the instances, so the disposal checks below are about instances
            // that were handed out.
            container.Resolve<IThing>();
            container.Resolve<IDisposable>();

            container.Dispose();

            // Reachable through two registrations, yet disposed once; the per-call instance is
            // never disposed by the container.
            Assert.Equal(1, single.DisposeCount);
            Assert.Equal(0, perCall.DisposeCount);
        }
    }
}
