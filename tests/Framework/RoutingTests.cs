using System;
using System.Collections.Generic;
using CYVEREX.Framework;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Events;
using CYVEREX.Framework.Hierarchy;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Framework
{
    public class RoutingTests
    {
        /// <summary>
        /// An empty class, used only as the parameter type of the two commands that go down the
        /// tree.
        /// </summary>
        private sealed class Probe
        {
        }

        // Commands get bindings only on entities made after they are registered, as the game does.
        private static readonly RoutedCommand<int> DirectCommand = Registered(new RoutedCommand<int>(
            "Direct", typeof(RoutingTests), CommandRoutingStrategy.Direct, HierarchyRange.SelfAndDescendants));

        private static readonly RoutedCommand<int> BubbleCommand = Registered(new RoutedCommand<int>(
            "Bubble", typeof(RoutingTests), CommandRoutingStrategy.Bubble, HierarchyRange.SelfAndDescendants));

        private static readonly RoutedCommand<Probe> BroadcastCommand = Registered(new RoutedCommand<Probe>(
            "Broadcast", typeof(RoutingTests), CommandRoutingStrategy.BroadcastDown, HierarchyRange.Down));

        /// <summary>
        /// Built with the same routing arguments as the input command in InputDispatchTests.
        /// </summary>
        private static readonly RoutedCommand<Probe> TunnelCommand = Registered(new RoutedCommand<Probe>(
            "Tunnel", typeof(RoutingTests), CommandRoutingStrategy.TunnelWithoutBubble, HierarchyRange.Parents, true));

        private static readonly RoutedEvent BubbleEvent = RoutedEvent.Register(
            "Bubble", EventRoutingStrategy.Bubble, HierarchyRange.SelfAndDescendants, typeof(EventHandler<RoutedEventArgs>), typeof(RoutingTests));

        private static readonly RoutedEvent TunnelEvent = RoutedEvent.Register(
            "Tunnel", EventRoutingStrategy.Tunnel, HierarchyRange.SelfAndDescendants, typeof(EventHandler<RoutedEventArgs>), typeof(RoutingTests));

        private static readonly RoutedEvent DirectEvent = RoutedEvent.Register(
            "Direct", EventRoutingStrategy.Direct, HierarchyRange.SelfAndDescendants, typeof(EventHandler<RoutedEventArgs>), typeof(RoutingTests));

        // An explicit static constructor registers the commands before the first test runs.
        static RoutingTests()
        {
        }

        /// <summary>
        /// Returns the command it registers so that a static field initializer can create and
        /// register it in one expression.
        /// </summary>
        private static RoutedCommand<T> Registered<T>(RoutedCommand<T> command)
        {
            CommandManager.RegisteredCommands.Add(command);
            return command;
        }

        private sealed class Node : GameObject
        {
            public void Handle(RoutedEvent routedEvent, string name, List<string> log, bool handle)
            {
                // The handler logs first and then sets Handled. Passing false lets the route go on
                // past this entity.
                AddHandler(routedEvent, (s, e) => { log.Add(name); e.Handled = handle; });
            }

            public void Raise(RoutedEvent routedEvent)
            {
                RaiseEvent(new RoutedEventArgs(routedEvent));
            }
        }

        private sealed class Part : Functionality
        {
            public void Handle(RoutedEvent routedEvent, string name, List<string> log)
            {
                AddHandler(routedEvent, (s, e) => log.Add(name));
            }

            public void Raise(RoutedEvent routedEvent)
            {
                RaiseEvent(new RoutedEventArgs(routedEvent));
            }
        }

        /// <summary>
        /// Only the execute handler can stop the route; the preview handler just logs. The log
        /// therefore shows every preview that ran, and every execute.
        /// </summary>
        private static void Handle<T>(GameEntity entity, RoutedCommand<T> command, string name, List<string> log, bool handle)
        {
            entity.SetCommandHandlers(command,
                (s, e) => log.Add("preview " + name),
                (s, e) => { log.Add(name); e.Handled = handle; });
        }

        [Fact]
        public void EventsBubbleTunnelOrStayDirectAndStopWhenHandled()
        {
            var root = new Node();
            var child = new Node();
            var part = new Part();
            root.Children.Add(child);
            child.Functionalities.Add(part);
            var log = new List<string>();
            foreach (var routedEvent in new[] { BubbleEvent, TunnelEvent, DirectEvent })
            {
                root.Handle(routedEvent, "root", log, false);
                child.Handle(routedEvent, "child", log, false);
                part.Handle(routedEvent, "part", log);
            }

            // Bubble runs from the source up (part, child, root), Tunnel runs from the top down
            // (root, child, part), and Direct runs only on the source.
            part.Raise(BubbleEvent);
            Assert.Equal(new[] { "part", "child", "root" }, log);
            log.Clear();
            part.Raise(TunnelEvent);
            Assert.Equal(new[] { "root", "child", "part" }, log);
            log.Clear();
            part.Raise(DirectEvent);
            Assert.Equal(new[] { "part" }, log);

            log.Clear();
            // This adds a second handler on child after its logging one. Both run in the order
            // they were added, and the route stops after child. Bubble never reaches root, and
            // Tunnel never reaches part.
            child.Handle(BubbleEvent, "child handles", log, true);
            child.Handle(TunnelEvent, "child handles", log, true);
            part.Raise(BubbleEvent);
            part.Raise(TunnelEvent);
            Assert.Equal(new[] { "part", "child", "child handles", "root", "child", "child handles" }, log);
        }

        [Fact]
        public void DirectAndBubbleCommandsStopWhereHandled()
        {
            var root = new Node();
            var child = new Node();
            var part = new Part();
            root.Children.Add(child);
            child.Functionalities.Add(part);
            var log = new List<string>();
            foreach (var command in new[] { DirectCommand, BubbleCommand })
            {
                Handle(root, command, "root", log, false);
                Handle(child, command, "child", log, true);
                Handle(part, command, "part", log, false);
            }

            // Direct runs only part's handlers. Part leaves the command unhandled, so Execute
            // returns false and child's handler never runs.
            Assert.False(DirectCommand.Execute(part, 1));
            Assert.Equal(new[] { "preview part", "part" }, log);
            log.Clear();
            // Bubble goes on to child, which handles the command. Execute returns true, and root's
            // handlers never run.
            Assert.True(BubbleCommand.Execute(part, 1));
            Assert.Equal(new[] { "preview part", "part", "preview child", "child" }, log);
        }

        [Fact]
        public void WaterfallCommandsGoDownTheTree()
        {
            var root = new Node();
            var first = new Node();
            var second = new Node();
            root.Children.Add(first);
            root.Children.Add(second);
            var log = new List<string>();
            foreach (var command in new[] { BroadcastCommand, TunnelCommand })
            {
                Handle(root, command, "root", log, false);
                Handle(first, command, "first", log, true);
                Handle(second, command, "second", log, false);
            }

            // Previews run root first; the deepest handlers execute, and a handled child keeps
            // its parent's handler from running but not its siblings'.
            Assert.True(BroadcastCommand.Execute(root, new Probe()));
            Assert.Equal(new[] { "preview root", "preview first", "first", "preview second", "second" }, log);

            // Tunnelling stops at the first child that handles the command.
            log.Clear();
            Assert.True(TunnelCommand.Execute(root, new Probe()));
            Assert.Equal(new[] { "preview root", "preview first", "first" }, log);
        }
    }
}
