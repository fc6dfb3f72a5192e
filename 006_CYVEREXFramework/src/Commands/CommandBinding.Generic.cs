/*
 * Attaches a typed routed command's handlers to one game entity. Each binding keeps a flattened
 * list of the nearest descendant bindings that have handlers, so downward routing skips entities
 * with none. A binding is active while it has a PreviewExecuted or Executed handler. Each change
 * in activity, and each change in the owner's children, rebuilds the lists of ancestors up to the
 * first active one. CommandManager enters through ExecuteWithParameter for waterfall,
 * broadcast-down and tunnel-without-bubble commands, which walk the lists with RouteBubble or
 * RouteTunnel. For direct and bubble commands it uses IsActive, RaisePreviewExecuted and
 * RaiseExecuted instead.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Represents a binding between an instance of the <see cref="GameEntity"/> class and a routed command. 
    /// </summary>
    /// <typeparam name="TParameter">The command parameter type.</typeparam>
    [PublicAPI]
    public sealed class CommandBinding<TParameter> : CommandBinding
    {
        /// <summary>
        /// One args instance per closed generic type is shared by every binding of that parameter
        /// type and pointed at the executing command's own args, so routing reuses and mutates them;
        /// nested executions of the same parameter type overwrite each other's state.
        /// </summary>
        private static ExecutedEventArgs<TParameter> executedArgs;
        private static PreviewExecutedEventArgs<TParameter> previewArgs;

        /// <summary>
        /// Holds the nearest active descendant bindings, with inactive bindings in between
        /// flattened away; only RebuildChildren fills it, so it starts empty.
        /// </summary>
        private readonly List<CommandBinding<TParameter>> childBindings = new List<CommandBinding<TParameter>>();
        /// <summary>
        /// Children are routed through their own copy of this field, and every binding in the tree
        /// is for the same command, so the whole tree runs one strategy.
        /// </summary>
        private readonly Func<bool> routeFunc;
        private GameEntity owner;
        private EventHandler<ExecutedEventArgs<TParameter>> executedHandler;
        private bool disposed;
        /// <summary>
        /// True while at least one PreviewExecuted or Executed handler is attached;
        /// UpdateHasHandlers keeps it in sync.
        /// </summary>
        private bool isActive;
        private EventHandler<PreviewExecutedEventArgs<TParameter>> previewHandler;
        private RoutedCommand<TParameter> command;
        /// <summary>
        /// Binding of the same command on the owner's parent entity, set by that parent's
        /// AttachEntities; read by RefreshAncestors and by DetachEntities.
        /// </summary>
        private CommandBinding<TParameter> parent;

        internal CommandBinding([NotNull] RoutedCommand<TParameter> command, [NotNull] GameEntity gameEntity)
            : base(command)
        {
            SetCommand(command);
            owner = gameEntity;
            // This subscription keeps parent links and child lists current as entities are added
            // to or removed from the owner; Dispose removes it.
            owner.GetChildren().CollectionChanged += OnChildrenChanged;

            // Only the first binding created for this parameter type creates the shared args; each
            // execution points them at its command's own args.
            if (executedArgs == null)
            {
                executedArgs = new ExecutedEventArgs<TParameter>(command);
            }

            if (previewArgs == null)
            {
                previewArgs = new PreviewExecutedEventArgs<TParameter>(command);
            }

            // Only commands routed down the tree (waterfall, broadcast, tunnel) get a route
            // function; for direct and bubble commands routeFunc stays null and must not be invoked.
            if (command.RoutingStrategy != CommandRoutingStrategy.Waterfall && command.RoutingStrategy != CommandRoutingStrategy.BroadcastDown && command.RoutingStrategy != CommandRoutingStrategy.TunnelWithoutBubble)
            {
                return;
            }

            // The tunnel route stops at the first child that handles, while the bubble route
            // visits every child and runs the owner's Executed only when none of them handled.
            if (command.BreakIfHandled || command.RoutingStrategy == CommandRoutingStrategy.TunnelWithoutBubble)
            {
                routeFunc = RouteTunnel;
            }
            else
            {
                routeFunc = RouteBubble;
            }
        }

        /// <summary>
        /// Called when a command is executed.
        /// </summary>
        [PublicAPI]
        public event EventHandler<ExecutedEventArgs<TParameter>> Executed
        {
            add
            {
                executedHandler += value;
                // Each add or remove re-evaluates activity, so adding the first handler or
                // removing the last one changes isActive and updates the ancestors' child lists.
                UpdateHasHandlers();
            }
            remove
            {
                executedHandler -= value;
                UpdateHasHandlers();
            }
        }

        /// <summary>
        /// Called before a command is executed.
        /// </summary>
        [PublicAPI]
        public event EventHandler<PreviewExecutedEventArgs<TParameter>> PreviewExecuted
        {
            add
            {
                previewHandler += value;
                UpdateHasHandlers();
            }
            remove
            {
                previewHandler -= value;
                UpdateHasHandlers();
            }
        }

        /// <summary>
        /// Gets the command associated with this command binding.
        /// </summary>
        [PublicAPI, NotNull]
        public RoutedCommand<TParameter> Command
        {
            get { return command; }
        }

        private void SetCommand([NotNull] RoutedCommand<TParameter> value)
        {
            command = value;
        }

        internal bool IsActive()
        {
            return isActive;
        }

        internal void SetActive(bool isRegistered)
        {
            // Returning early when nothing changed avoids rebuilding ancestors on every extra
            // handler.
            if (isActive == isRegistered)
            {
                return;
            }

            isActive = isRegistered;
            RefreshAncestors();
        }

        private CommandBinding<TParameter> GetParent()
        {
            return parent;
        }

        private void SetParent(CommandBinding<TParameter> parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Removes all handlers from the command binding.
        /// </summary>
        public override void RemoveHandlers()
        {
            // Clearing both handlers deactivates the binding through UpdateHasHandlers, so
            // ancestors list its children in its place.
            previewHandler = null;
            executedHandler = null;
            UpdateHasHandlers();
        }

        internal bool ExecuteWithParameter(TParameter parameter)
        {
            // The static fields are repointed at this command's own args, so the route methods,
            // which read the statics, fill the same objects that CommandManager.ExecuteCommand
            // prepared and later resets.
            executedArgs = command.GetExecutedArgs();
            previewArgs = command.GetPreviewArgs();

            executedArgs.Handled = false;
            executedArgs.SetOriginalTarget(owner);
            executedArgs.Parameter = parameter;

            previewArgs.ContinueRouting = true;
            previewArgs.SetOriginalTarget(owner);
            previewArgs.Parameter = parameter;

            var handled = RouteChildren();

            // Clears targets and parameter after routing; Handled and ContinueRouting keep the
            // values routing left.
            executedArgs.Reset();
            previewArgs.Reset();

            return handled;
        }

        /// <summary>
        /// Called by CommandManager for direct and bubble routing after it has checked IsActive;
        /// with no Executed handler nothing happens.
        /// </summary>
        [NotNull]
        internal void RaiseExecuted([NotNull] ExecutedEventArgs<TParameter> e)
        {
            if (executedHandler != null)
            {
                executedHandler(this, e);
            }
        }

        [NotNull]
        internal void RaisePreviewExecuted([NotNull] PreviewExecutedEventArgs<TParameter> e)
        {
            if (previewHandler != null)
            {
                previewHandler(this, e);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Base disposal runs on every call, but this binding's state is released only once and
            // only when disposing; the flag is set only on that path.
            if (disposed)
            {
                return;
            }

            if (!disposing)
            {
                return;
            }

            // Unsubscribing first stops later child changes from rebuilding a binding whose owner
            // is being cleared.
            owner.GetChildren().CollectionChanged -= OnChildrenChanged;
            childBindings.Clear();
            executedHandler = null;
            owner = null;
            previewHandler = null;
            SetParent(null);

            disposed = true;
        }

        private bool RouteChildren()
        {
            // An active binding routes itself, running its own handlers and recursing into its
            // children; an inactive one has no handlers, so it forwards straight to its flattened
            // children.
            if (IsActive())
            {
                return routeFunc();
            }

            // With BreakIfHandled the children are tried in order and the first that returns true
            // ends the loop; e.g. with children A, B, C where B handles, C is never routed.
            if (Command.BreakIfHandled)
            {
                for (var i = 0; i < childBindings.Count; i++)
                {
                    if (childBindings[i].routeFunc())
                    {
                        return true;
                    }
                }

                return false;
            }

            // Otherwise every child is routed and the result is true if any of them handled.
            var handled = false;
            for (var i = 0; i < childBindings.Count; i++)
            {
                if (childBindings[i].routeFunc())
                {
                    handled = true;
                }
            }

            return handled;
        }

        [NotNull]
        private void OnChildrenChanged([CanBeNull] object s, [NotNull] NotifyCollectionChangedEventArgs<GameEntity> e)
        {
            // Add and Remove relink the affected children's bindings, and Replace attaches the new
            // items before detaching the old; any other action only rebuilds.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AttachEntities(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    DetachEntities(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    AttachEntities(e.NewItems);
                    DetachEntities(e.OldItems);
                    break;
            }

            // Rebuilding always follows, since any change in the children can change the flattened
            // list.
            RebuildChildren();

            // An inactive binding's list is merged into its ancestors' lists, so they must
            // rebuild; an active one appears in them as itself, so they need no change.
            if (!IsActive())
            {
                RefreshAncestors();
            }
        }

        [NotNull]
        private void AttachEntities([NotNull] IEnumerable<GameEntity> entities)
        {
            foreach (var item in entities)
            {
                var commandBinding = item.GetCommandBinding(Command);
                // A child entity with no binding for this command is skipped here and in
                // RebuildChildren, so routing does not reach through it to its descendants.
                if (commandBinding != null)
                {
                    commandBinding.SetParent(this);
                }
            }
        }

        [NotNull]
        private void DetachEntities([NotNull] IEnumerable<GameEntity> entities)
        {
            foreach (var item in entities)
            {
                var commandBinding = item.GetCommandBinding(Command);
                // The parent check leaves a binding alone if it is already linked to a different
                // binding.
                if (commandBinding != null && commandBinding.parent == this)
                {
                    commandBinding.SetParent(null);
                }
            }
        }

        private void RebuildChildren()
        {
            childBindings.Clear();

            // Example: owner children X (active) and Y (inactive, whose list holds Z and W) give
            // the list X, Z, W.
            foreach (var item in owner.GetChildren())
            {
                var commandBinding = item.GetCommandBinding(Command);

                if (commandBinding != null)
                {
                    if (commandBinding.IsActive())
                    {
                        childBindings.Add(commandBinding);
                    }
                    else
                    {
                        childBindings.AddRange(commandBinding.childBindings);
                    }
                }
            }
        }

        private bool RouteBubble()
        {
            if (previewHandler != null)
            {
                // Target is set before each handler call so handlers see the entity currently
                // routed, while OriginalTarget stays the entity the command was executed on.
                previewArgs.SetTarget(owner);
                previewHandler(this, previewArgs);
            }

            var handled = false;
            if (previewArgs.ContinueRouting)
            {
                for (var i = 0; i < childBindings.Count; i++)
                {
                    // Handled is reset after each handling child so the next sibling starts from
                    // false; the result is kept in the local flag instead.
                    if (childBindings[i].routeFunc())
                    {
                        handled = true;
                        executedArgs.Handled = false;
                    }
                }

                // The owner's Executed runs only when no descendant handled, so handling happens
                // at the deepest active level first; its own Handled then becomes the result.
                if (!handled && executedHandler != null)
                {
                    executedArgs.SetTarget(owner);
                    executedHandler(this, executedArgs);

                    return executedArgs.Handled;
                }
            }
            else
            {
                // A preview that stops routing skips this subtree only; restoring the flag lets
                // siblings and other branches still route, and this subtree reports false.
                previewArgs.ContinueRouting = true;
            }

            return handled;
        }

        private bool RouteTunnel()
        {
            if (previewHandler != null)
            {
                previewArgs.SetTarget(owner);
                previewHandler(this, previewArgs);
            }

            if (previewArgs.ContinueRouting)
            {
                for (var i = 0; i < childBindings.Count; i++)
                {
                    // The first child subtree that handles ends the whole tunnel at once, skipping
                    // later siblings and the Executed of every ancestor.
                    if (childBindings[i].routeFunc())
                    {
                        return true;
                    }

                    // Both flags are reset after an unhandled child so a cancelled preview or
                    // handler state inside that subtree does not carry over to the next sibling.
                    previewArgs.ContinueRouting = true;
                    executedArgs.Handled = false;
                }

                if (executedHandler != null)
                {
                    executedArgs.SetTarget(owner);
                    executedHandler(this, executedArgs);
                }
            }
            else
            {
                // A cancelled preview skips this owner and its subtree; the flag is restored so
                // the caller's next sibling is still routed.
                previewArgs.ContinueRouting = true;
            }

            // Handled is false on entry and after each unhandled child, so this is true only when
            // the owner's Executed handler set it.
            return executedArgs.Handled;
        }

        private void RefreshAncestors()
        {
            // Each ancestor rebuilds in turn; the walk stops after the first active one, because
            // every binding above it lists that binding itself rather than its list.
            for (var p = GetParent(); p != null; p = p.GetParent())
            {
                p.RebuildChildren();

                if (p.IsActive())
                {
                    break;
                }
            }
        }

        private void UpdateHasHandlers()
        {
            SetActive(previewHandler != null || executedHandler != null);
        }
    }
}
