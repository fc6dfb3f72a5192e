#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Events;
using CYVEREX.Framework.Typing;

#endregion

namespace CYVEREX.Framework.Hierarchy
{
   /// <summary>
   ///    Represents any game entities, which has the capability of running
   ///    <see cref="RoutedCommand"/>s and fire <see cref="RoutedEvent"/>s.
   /// </summary>
   public abstract class GameEntity
      : InstanceFactoryObject
   {
      [NotNull]
      internal readonly Dictionary<CacheableCondition, WeakReference> conditionCache = new Dictionary<CacheableCondition, WeakReference>();

      /// <summary>
      /// True only while this entity is attached under an in-game parent or set in game directly;
      /// children always follow their parent's state.
      /// </summary>
      private bool gameEntityIsInGame;
      private bool gameEntityIsModifyingTree;
      private bool gameEntityIsDisposed;

      [CanBeNull]
      private GameEntity gameEntityParent;

      /// <summary>
      /// Set whenever a child change is queued; tells the completion handler that the queue has
      /// work to replay.
      /// </summary>
      private bool mustDispose = false;

      [NotNull]
      private readonly List<ChildAction> gameEntityDeferedChildrenActions = new List<ChildAction>();

      [NotNull]
      private readonly Dictionary<RoutedCommandBase, CommandBinding> gameEntityCommandBindings = new Dictionary<RoutedCommandBase, CommandBinding>();

      [NotNull]
      private readonly ObservableCollection<GameEntity> gameEntityChildren = new ObservableCollection<GameEntity>();

      [NotNull]
      private readonly Dictionary<RoutedEvent, EventHandler<RoutedEventArgs>> gameEntityEventHandlers = new Dictionary<RoutedEvent, EventHandler<RoutedEventArgs>>();

      /// <summary>
      /// Every registered command gets its binding up front, so lookups by command only miss for
      /// commands registered after this entity was built.
      /// </summary>
      internal GameEntity()
      {
         // Initializing command bindings.
         foreach (var command in CommandManager.RegisteredCommands)
            this.gameEntityCommandBindings.Add(command, command.CreateCommandBinding(this));

         // Setting up Children collection.
         this.gameEntityChildren.CollectionChanged += this.GameEntityChildrenCollectionChanged;
      }

      public bool IsInGame
      {
         get { return this.gameEntityIsInGame; }
      }

      /// <summary>
      /// No-op when the state is unchanged, which keeps the add and remove hooks from firing twice
      /// and stops the recursion at subtrees already in that state.
      /// </summary>
      internal void SetInGame(bool isInGame)
      {
         if (this.gameEntityIsInGame == isInGame)
            return;

         this.gameEntityIsInGame = isInGame;

         // Propagating.
         foreach (var child in this.gameEntityChildren)
            child.SetInGame(this.gameEntityIsInGame);

         // Children are updated before this entity's own hook runs, so on removal
         // OnRemovedFromGame runs after the children have already left the game.
         if (this.gameEntityIsInGame)
            this.OnAddedToGame(); else
               this.OnRemovedFromGame();
      }

      internal ObservableCollection<GameEntity> GetChildren()
      {
         return this.gameEntityChildren;
      }

      internal GameEntity GetParent()
      {
         return this.gameEntityParent;
      }

      /// <summary>
      /// Passing null always detaches; passing a parent throws if one is already set, so an entity
      /// can never sit under two parents at once.
      /// </summary>
      private void GameEntitySetParent([CanBeNull] GameEntity parent)
      {
         if (this.gameEntityParent != null && parent != null)
            throw new InvalidOperationException(ResourceStrings.GetString(-468149182));
         this.gameEntityParent = parent;
      }

      /// <summary>
      ///    Gets command binding for the specified command.
      /// </summary>
      /// <param name="command">The command.</param>
      /// <returns>Command bindings for the specified command.</returns>
      [NotNull]
      public CommandBinding GetCommandBinding([NotNull] RoutedCommandBase command)
      {
         // Returns null for a command that had no binding when this entity was created.
         CommandBinding binding;
         this.gameEntityCommandBindings.TryGetValue(command, out binding);
         return binding;
      }

      /// <summary>
      ///    Gets command binding for the specified command.
      /// </summary>
      /// <typeparam name="TParameter">
      ///    The type of the command parameter.
      /// </typeparam>
      /// <param name="command">The command.</param>
      /// <returns>Command bindings for the specified command.</returns>
      [CanBeNull]
      public CommandBinding<TParameter> GetCommandBinding<TParameter>([NotNull] RoutedCommand<TParameter> command)
      {
         CommandBinding untyped;
         this.gameEntityCommandBindings.TryGetValue(command, out untyped);
         // The cast throws if the stored binding is not the generic binding for the same parameter
         // type.
         return (CommandBinding<TParameter>)untyped;
      }

      /// <summary>
      ///    Removes all command interceptors and executors and returns
      ///    the entity to the original command binding state.
      /// </summary>
      public void RemoveCommandHandlers()
      {
         foreach (var binding in this.gameEntityCommandBindings.Values)
            binding.RemoveHandlers();
      }

      /// <summary>
      ///    Sets the specified command handlers.
      /// </summary>
      /// <typeparam name="TParameter">
      ///    The type of the command parameter.
      /// </typeparam>
      /// <param name="command">The command.</param>
      /// <param name="executedHandler">The command executor.</param>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
      public void SetCommandHandlers<TParameter>([NotNull] RoutedCommand<TParameter> command, [CanBeNull] EventHandler<ExecutedEventArgs<TParameter>> executedHandler)
      {
         this.SetCommandHandlers(command, null, executedHandler);
      }

      /// <summary>
      ///    Sets the specified command handlers.
      /// </summary>
      /// <typeparam name="TParameter">
      ///    The type of the command parameter.
      /// </typeparam>
      /// <param name="command">The command.</param>
      /// <param name="previewExecutedHandler">The command interceptor.</param>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
      public void SetCommandHandlers<TParameter>([NotNull] RoutedCommand<TParameter> command, [CanBeNull] EventHandler<PreviewExecutedEventArgs<TParameter>> previewExecutedHandler)
      {
         this.SetCommandHandlers(command, previewExecutedHandler, null);
      }

      /// <summary>
      ///    Sets the specified command handlers.
      /// </summary>
      /// <typeparam name="TParameter">
      ///    The type of the command parameter.
      /// </typeparam>
      /// <param name="command">The command.</param>
      /// <param name="previewExecutedHandler">The command interceptor.</param>
      /// <param name="executedHandler">The command executor.</param>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
      public void SetCommandHandlers<TParameter>([NotNull] RoutedCommand<TParameter> command, [CanBeNull] EventHandler<PreviewExecutedEventArgs<TParameter>> previewExecutedHandler, [CanBeNull] EventHandler<ExecutedEventArgs<TParameter>> executedHandler)
      {
         var binding = this.GetCommandBinding(command);
         // A command registered after this entity was created has no binding, so its handlers are
         // ignored rather than treated as an error.
         if (binding == null)
            return; // for better compatibility

         if (executedHandler != null)
            binding.Executed += executedHandler;
         if (previewExecutedHandler != null)
            binding.PreviewExecuted += previewExecutedHandler;
      }

      [NotNull]
      internal void AddChild([NotNull] GameEntity child)
      {
         // While a command is executing on an in-game entity, the child list is not touched; the
         // change is queued and replayed in order once the command completes.
         if (this.CheckDeferring())
            this.gameEntityChildren.Add(child); else
            {
               this.gameEntityDeferedChildrenActions.Add(new ChildAction(child, CollectionAction.AddToEnd));
               this.mustDispose = true;
            }
      }

      [NotNull]
      internal void InsertChildFirst([NotNull] GameEntity child)
      {
         if (this.CheckDeferring())
            this.gameEntityChildren.Insert(0, child); else
            {
               this.gameEntityDeferedChildrenActions.Add(new ChildAction(child, CollectionAction.AddToBeginning));
               this.mustDispose = true;
            }
      }

      [CanBeNull]
      [NotNull]
      internal EventHandler<RoutedEventArgs> GetRoutedEventHandler([NotNull] RoutedEvent routedEvent)
      {
         if (!this.gameEntityEventHandlers.ContainsKey(routedEvent))
            return null;

         return this.gameEntityEventHandlers[routedEvent];
      }

      /// <summary>
      /// Parent and in-game state are cleared at once even when the list removal is deferred, so
      /// the child leaves the game before it leaves the collection.
      /// </summary>
      [NotNull]
      internal void RemoveChild([NotNull] GameEntity child)
      {
         child.GameEntitySetParent(null);
         child.SetInGame(false);

         if (this.CheckDeferring())
            this.gameEntityChildren.Remove(child); else
            {
               this.gameEntityDeferedChildrenActions.Add(new ChildAction(child, CollectionAction.Remove));
               this.mustDispose = true;
            }
      }

      /// <summary>
      ///    Adds the event handler for the specified routed event.
      /// </summary>
      /// <param name="routedEvent">The routed event.</param>
      /// <param name="eventHandler">The event handler.</param>
      protected void AddHandler([NotNull] RoutedEvent routedEvent, [NotNull] EventHandler<RoutedEventArgs> eventHandler)
      {
         if (this.gameEntityEventHandlers.ContainsKey(routedEvent))
            this.gameEntityEventHandlers[routedEvent] += eventHandler;
         else
         {
            // Adding to a null delegate yields a delegate holding just this handler.
            EventHandler<RoutedEventArgs> handler = null;
            handler += eventHandler;
            this.gameEntityEventHandlers.Add(routedEvent, handler);
         }
      }

      /// <summary>
      ///    Called when this instance has just been added to the scene.
      /// </summary>
      protected virtual void OnAddedToGame()
      {
      }

      /// <summary>
      ///    Called just before this instance is removed from the scene.
      /// </summary>
      protected virtual void OnRemovedFromGame()
      {
      }

      /// <summary>
      ///    Raises routed event.
      /// </summary>
      /// <param name="eventArguments">The event arguments.</param>
      [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Revisit later.")]
      protected void RaiseEvent([NotNull] RoutedEventArgs eventArguments)
      {
         EventRouter.RaiseEvent(this, eventArguments);
      }

      /// <summary>
      ///    Removes the event handler for the specified routed event.
      /// </summary>
      protected void RemoveHandler([NotNull] RoutedEvent routedEvent, [NotNull] EventHandler<RoutedEventArgs> eventHandler)
      {
         // Removing the last handler leaves a null entry in the map, which GetRoutedEventHandler
         // then returns as null.
         if (this.gameEntityEventHandlers.ContainsKey(routedEvent))
            this.gameEntityEventHandlers[routedEvent] -= eventHandler;
      }

      /// <summary>
      ///    Called when this instance is being disposed.
      /// </summary>
      /// <param name="disposing">
      ///    <code>
      ///       <see langword="true" />
      ///    </code>
      ///    to release both managed and unmanaged resources;
      ///    <code>
      ///       <see langword="false" />
      ///    </code>
      ///    to release only unmanaged resources.
      /// </param>
      protected override void OnDisposed(bool disposing)
      {
         // Guards against running cleanup twice; a call with disposing false changes nothing and
         // leaves a later managed dispose free to run.
         if (this.gameEntityIsDisposed)
            return;

         if (!disposing)
            return;

         // Clearing bindings
         foreach (var binding in this.gameEntityCommandBindings.Values)
            binding.Dispose();
         this.gameEntityCommandBindings.Clear();

         // Clearing defered collection changing.
         this.gameEntityDeferedChildrenActions.Clear();

         // Disposing children collection.
         this.gameEntityChildren.Dispose();

         // Clearing triggered event handlers.
         this.gameEntityEventHandlers.Clear();

         // Removing parent reference.
         this.gameEntityParent = null;

         this.gameEntityIsDisposed = true;
      }

      [NotNull]
      private static void ChildrenThreatAsRemoved([NotNull] IEnumerable<GameEntity> entities)
      {
         foreach (var child in entities)
         {
            if (child.gameEntityParent != null && child.gameEntityParent.gameEntityChildren.Contains(child))
               continue;
            child.GameEntitySetParent(null);
            child.SetInGame(false);
         }
      }

      /// <summary>
      /// Returns true when the child list may be changed now. Otherwise it subscribes once per
      /// command execution to the completion event and returns false.
      /// </summary>
      private bool CheckDeferring()
      {
         if (CommandManager.ExecutedCommand != null && this.IsInGame)
         {
            if (!this.gameEntityIsModifyingTree)
            {
               this.gameEntityIsModifyingTree = true;
               CommandManager.CommandExecutionComplete += this.CommandManagerCommandExecutionCompleted;
            }
            return false;
         }
         return true;
      }

      [NotNull]
      private void CommandManagerCommandExecutionCompleted([NotNull] object sender, [NotNull] EventArgs e)
      {
         this.gameEntityIsModifyingTree = false;
         // Unsubscribed first so the next deferred change during a later command subscribes again.
         CommandManager.CommandExecutionComplete -= this.CommandManagerCommandExecutionCompleted;

         if (!this.mustDispose)
            return;

         // Replayed in the order queued, so add then remove of the same child ends with it
         // removed.
         foreach (var child in this.gameEntityDeferedChildrenActions)
         {
            switch (child.Action)
            {
               case CollectionAction.AddToEnd:
                  this.gameEntityChildren.Add(child.GameEntity);
                  break;
               case CollectionAction.AddToBeginning:
                  this.gameEntityChildren.Insert(0, child.GameEntity);
                  break;
               case CollectionAction.Remove:
                  this.gameEntityChildren.Remove(child.GameEntity);
                  break;
            }
         }

         this.mustDispose = false;
         this.gameEntityDeferedChildrenActions.Clear();
      }

      [NotNull]
      private void GameEntityChildrenCollectionChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<GameEntity> e)
      {
         // Parent and in-game state are driven from collection notifications, so any direct change
         // to the child list keeps both consistent; reset is not handled.
         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               this.OnGameEntityChildrenAdded(e.NewItems);
               break;
            case NotifyCollectionChangedAction.Remove:
               ChildrenThreatAsRemoved(e.OldItems);
               break;
            case NotifyCollectionChangedAction.Replace:
               ChildrenThreatAsRemoved(e.OldItems);
               this.OnGameEntityChildrenAdded(e.NewItems);
               break;
         }
      }

      [NotNull]
      private void OnGameEntityChildrenAdded([NotNull] IEnumerable<GameEntity> entities)
      {
         foreach (var child in entities)
         {
            child.GameEntitySetParent(this);
            // A child added to an entity that is not in game is marked out of game as well.
            child.SetInGame(this.IsInGame);
         }
      }
   }
}
