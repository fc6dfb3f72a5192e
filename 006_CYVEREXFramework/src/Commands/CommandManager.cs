/*
 * Executes routed commands over a game entity hierarchy. ExecuteCommand readies the command's own
 * preview and executed args and records the running command. It then picks a route by the
 * command's strategy, and afterwards resets the args, clears the running command and raises
 * CommandExecutionComplete. Direct and bubble routes raise events here on each entity's active
 * binding, walking up through parents for bubble; downward strategies hand over to the target's
 * binding. A preview handler that clears ContinueRouting stops the route, and an Executed handler
 * that sets Handled stops bubbling.
 */
using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Provides a set of static methods for working with <see cref="GameEntity"/> and <see cref="RoutedCommand{TParameter}"/> objects.
    /// </summary>
    [PublicAPI]
    public static class CommandManager
    {
        /// <summary>
        /// Callers fill this collection; ExecuteCommand never reads it, so a command that is not
        /// registered still executes.
        /// </summary>
        private static readonly ObservableCollection<RoutedCommandBase> _registeredCommands = new ObservableCollection<RoutedCommandBase>();
        /// <summary>
        /// Non-null only while ExecuteCommand runs: it is set before routing and cleared before
        /// CommandExecutionComplete is raised.
        /// </summary>
        private static RoutedCommandBase _executedCommand;

        /// <summary>
        /// Occurs when a command execution is completed.
        /// </summary>
        [PublicAPI]
        public static event EventHandler CommandExecutionComplete;

        /// <summary>
        /// Gets a collection of routed commands currently registered in the system.
        /// </summary>
        [PublicAPI, NotNull]
        public static ObservableCollection<RoutedCommandBase> RegisteredCommands
        {
            get { return _registeredCommands; }
        }

        /// <summary>
        /// Gets the command that is currently being executed.
        /// </summary>
        [PublicAPI, UsedImplicitly, CanBeNull]
        public static RoutedCommandBase ExecutedCommand
        {
            get { return _executedCommand; }
        }

        /// <summary>
        /// Sets the command that is currently being executed.
        /// </summary>
        /// <param name="command">The command.</param>
        private static void SetExecutedCommand([CanBeNull] RoutedCommandBase command)
        {
            _executedCommand = command;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <typeparam name="TParameter">The command parameter type.</typeparam>
        /// <param name="command">The command.</param>
        /// <param name="target">The target that is associated with the command.</param>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True, if the command is handled; false - otherwise.</returns>
        [PublicAPI]
        public static bool ExecuteCommand<TParameter>([NotNull] RoutedCommand<TParameter> command, [NotNull] GameEntity target, TParameter parameter)
        {
            // Each command owns one pair of args that is reused for every execution, so Handled
            // and ContinueRouting are reset here before routing.
            var executedEventArgs = command.GetExecutedArgs();
            executedEventArgs.Handled = false;
            executedEventArgs.SetOriginalTarget(target);
            executedEventArgs.Parameter = parameter;

            var previewExecutedEventArgs = command.GetPreviewArgs();
            previewExecutedEventArgs.ContinueRouting = true;
            previewExecutedEventArgs.SetOriginalTarget(target);
            previewExecutedEventArgs.Parameter = parameter;

            var handled = false;
            SetExecutedCommand(command);

            // A strategy value not listed here routes nowhere and returns false.
            switch (command.RoutingStrategy)
            {
                case CommandRoutingStrategy.Direct:
                    handled = ExecuteCommandOnDirect(target, previewExecutedEventArgs, executedEventArgs);
                    break;
                case CommandRoutingStrategy.Waterfall:
                case CommandRoutingStrategy.BroadcastDown:
                case CommandRoutingStrategy.TunnelWithoutBubble:
                    // Downward strategies receive the parameter rather than the prepared args,
                    // because the target's binding prepares and resets the same args itself.
                    handled = ExecuteCommandOnWaterfall(command, target, parameter);
                    break;
                case CommandRoutingStrategy.Bubble:
                    handled = ExecuteCommandOnBubble(target, previewExecutedEventArgs, executedEventArgs, true);
                    break;
            }

            // Clears targets and parameter so the reused args hold no entity between executions.
            executedEventArgs.Reset();
            previewExecutedEventArgs.Reset();

            SetExecutedCommand(null);

            if (CommandExecutionComplete != null)
            {
                // The command is passed as sender, and the event is raised whether or not any
                // handler handled.
                CommandExecutionComplete(command, EventArgs.Empty);
            }

            return handled;
        }

        /// <summary>
        /// Enters the downward route at the target's own binding; a target with no binding for the
        /// command runs no handler and reports false.
        /// </summary>
        [NotNull]
        private static bool ExecuteCommandOnWaterfall<TParameter>([NotNull] RoutedCommand<TParameter> command, [NotNull] GameEntity target, [NotNull] TParameter parameter)
        {
            var commandBinding = target.GetCommandBinding(command);
            if (commandBinding == null)
            {
                return false;
            }

            return commandBinding.ExecuteWithParameter(parameter);
        }

        [NotNull]
        private static bool ExecuteCommandOnDirect<T>([NotNull] GameEntity entity, [NotNull] PreviewExecutedEventArgs<T> args, [NotNull] ExecutedEventArgs<T> executedEventArgs)
        {
            executedEventArgs.SetTarget(entity);
            args.SetTarget(entity);

            // Only the target entity is visited; a missing or inactive binding means no handler
            // runs and the result stays false.
            var commandBinding = entity.GetCommandBinding(executedEventArgs.Command);
            if (commandBinding != null && commandBinding.IsActive())
            {
                commandBinding.RaisePreviewExecuted(args);
                // Copying the parameter lets a preview handler rewrite it before Executed sees it.
                executedEventArgs.Parameter = args.Parameter;

                if (args.ContinueRouting)
                {
                    commandBinding.RaiseExecuted(executedEventArgs);
                }
            }

            return executedEventArgs.Handled;
        }

        [NotNull]
        private static bool ExecuteCommandOnBubble<T>([NotNull] GameEntity entity, [NotNull] PreviewExecutedEventArgs<T> args, [NotNull] ExecutedEventArgs<T> executedEventArgs, bool continueBubbling)
        {
            executedEventArgs.SetTarget(entity);
            args.SetTarget(entity);

            var commandBinding = entity.GetCommandBinding(executedEventArgs.Command);
            if (commandBinding != null && commandBinding.IsActive())
            {
                commandBinding.RaisePreviewExecuted(args);
                executedEventArgs.Parameter = args.Parameter;

                // A preview that clears ContinueRouting ends the whole bubble at this entity;
                // Handled is still false here, since bubbling goes on only while it is false.
                if (!args.ContinueRouting)
                {
                    return executedEventArgs.Handled;
                }

                commandBinding.RaiseExecuted(executedEventArgs);
                // Copying back lets the next ancestor's preview see a parameter changed by this
                // Executed.
                args.Parameter = executedEventArgs.Parameter;
            }

            var parent = entity.GetParent();
            // Bubbling moves to the parent only while allowed, unhandled and below the root;
            // entities without an active binding are passed through.
            if (continueBubbling && !executedEventArgs.Handled && parent != null)
            {
                // Range limits apply only when the current entity is a GameObject. Example: object
                // T under P under R. Self stops at T; SelfAndChildren runs T, then P with bubbling
                // turned off; any other range climbs T, P, R until one of them handles.
                if (entity is GameObject)
                {
                    if (executedEventArgs.Command.Range == HierarchyRange.Self)
                    {
                        return executedEventArgs.Handled;
                    }
                    if (executedEventArgs.Command.Range == HierarchyRange.SelfAndChildren)
                    {
                        return ExecuteCommandOnBubble(parent, args, executedEventArgs, false);
                    }
                }

                return ExecuteCommandOnBubble(parent, args, executedEventArgs, true);
            }

            return executedEventArgs.Handled;
        }
    }
}
