/*
 * Starts and stops IPlayback sequences as a bound state value changes. Sequences are registered in
 * three ways: for a state being entered, for a state being left, or for an exact old-to-new
 * transition. Registration is allowed only before the manager is bound to a state source, and
 * binding fails if nothing was registered. On each state change while in game, RemovePlaybacks
 * stops the active set, then AddPlaybacks gathers the matching lists. It hooks UpdatePlaybacks to
 * the update command when any of them need updates, and plays them all. While firstRun is true,
 * only entry playbacks not flagged PlayedOnStateChangesOnly are gathered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;


namespace CYVEREX.Framework.Templates
{
	/// <summary>
	/// A functionality capable of managing playbacks and playing them back
	/// depending on a target state.
	/// </summary>
	/// <typeparam name="TState">An enumeration type, set as target.</typeparam>
	public class StateManager<TState> : Functionality
	{
		#region Contracts

		/// <summary>
		/// The default comparer calls Equals on the old value; OnBoundToSource later swaps in the
		/// comparer of the bound source property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "As designed.")]
		public static readonly DependencyProperty<TState> StateProperty =
			DependencyProperty.Register(
				nameof(StateManager<object>.StateProperty), 
				typeof(StateManager<TState>), 
				new PropertyMetadata<TState>((a, b) => a.Equals(b))
			);
		
		#endregion
		
		/// <summary>
		/// Per-instance value of StateProperty; its value-changed callback drives ChangeState.
		/// </summary>
		private readonly DependencyPropertyValue<TState> stateProperty;
		/// <summary>
		/// Playbacks started by the last AddPlaybacks, stopped and emptied by RemovePlaybacks.
		/// </summary>
		private readonly List<IPlayback> playbacks = new List<IPlayback>();
		/// <summary>
		/// Subset of the active playbacks whose NeedsUpdate was true when gathered; UpdatePlaybacks
		/// drives only these.
		/// </summary>
		private readonly List<IPlayback> playbackUpdates = new List<IPlayback>();
		/// <summary>
		/// Keyed by the state being entered.
		/// </summary>
		private readonly Dictionary<TState, List<IPlayback>> playbacksOnNewStates = new Dictionary<TState, List<IPlayback>>();
		/// <summary>
		/// Keyed by the state being left.
		/// </summary>
		private readonly Dictionary<TState, List<IPlayback>> playbacksOnOldStates = new Dictionary<TState, List<IPlayback>>();
		/// <summary>
		/// Outer key is the old state, inner key the new state.
		/// </summary>
		private readonly Dictionary<TState, Dictionary<TState, List<IPlayback>>> playbackTransitions = new Dictionary<TState, Dictionary<TState, List<IPlayback>>>();
		/// <summary>
		/// Fetched once in the constructor but subscribed to only while some active playback needs
		/// updates.
		/// </summary>
		private CommandBinding<GameTime> updateCommandCallback;

		/// <summary>
		/// Set once a state binding is accepted; from then on ValidateSequence rejects
		/// registrations, and OnAddedToGame starts playback.
		/// </summary>
		private bool ownerAttached;
		/// <summary>
		/// Keeps UpdatePlaybacks subscribed at most once and lets AddPlaybacks unsubscribe when
		/// nothing needs updates.
		/// </summary>
		private bool updateCallbackAdded;
		/// <summary>
		/// True after construction and after removal from the game; AddPlaybacks clears it at its
		/// end.
		/// </summary>
		private bool firstRun = true;
		
		/// <summary>
		/// Old state of the latest change, stored even while out of game; keeps its default until
		/// the first change.
		/// </summary>
		private TState previousState;
		private bool isDisposed;

		public StateManager()
		{
			this.stateProperty = this.GetDependencyPropertyValue(StateProperty);
			// Playback reacts to every accepted state change through this callback.
			this.stateProperty.AddValueChangedCallback(this.ChangeState);

			this.updateCommandCallback = this.GetCommandBinding<GameTime>(GameCommands.UpdateCommand);
		}

		/// <summary>
		/// Registers new <i>state</i> playback <paramref name="sequence"/>.
		/// </summary>
		/// <param name="newState">A state for the sequence to launch with.</param>
		/// <param name="sequence">A sequence of playbacks.</param>
		public void RegisterNewStateSequence(
			[NotNull]
			TState newState,
			[NotNull]
			IEnumerable<IPlayback> sequence)
		{
			Validate.ArgumentNotNull(sequence, nameof(sequence));
			Validate.ArgumentNotNull(newState, nameof(newState));
			
			// Throws once bound, on an empty sequence or on a null element.
			this.ValidateSequence(sequence);

			// Lists are created on first use, so repeated registrations for one state append
			// instead of replacing.
			if (!this.playbacksOnNewStates.ContainsKey(newState))
			{
				this.playbacksOnNewStates[newState] = new List<IPlayback>();
			}

			this.playbacksOnNewStates[newState].AddRange(sequence);
		}

		/// <summary>
		/// Registers new <i>state</i> playback <paramref name="playbacks"/>.
		/// </summary>
		/// <param name="newState">A state for the sequence to launch with.</param>
		/// <param name="playbacks">A sequence of playbacks.</param>
		/// <exception cref="InvalidOperationException"><paramref name="playbacks"/> argument is <c>empty</c>.</exception>
		public void RegisterNewStateSequence(
			[NotNull]
			TState newState,
			[NotNull]
			params IPlayback[] playbacks)
		{
			// Rejects null or empty arrays before delegating, so the enumerable overload's checks
			// see a non-empty sequence.
			if (playbacks == null || playbacks.Length == 0)
			{
				throw new InvalidOperationException("Cannot add an empty sequence playback.");
			}
			
			this.RegisterNewStateSequence(newState, playbacks.AsEnumerable());
		}

		/// <summary>
		/// Registers old <i>state</i> playback <paramref name="sequence"/>.
		/// </summary>
		/// <param name="oldState">A state, on leaving which the sequence launches.</param>
		/// <param name="sequence">A sequence of playbacks.</param>
		public void RegisterOldStateSequence(
			[NotNull]
			TState oldState,
			[NotNull]
			IEnumerable<IPlayback> sequence)
		{
			Validate.ArgumentNotNull(sequence, nameof(sequence));
			Validate.ArgumentNotNull(oldState, nameof(oldState));

			this.ValidateSequence(sequence);

			if (!this.playbacksOnOldStates.ContainsKey(oldState))
			{
				this.playbacksOnOldStates[oldState] = new List<IPlayback>();
			}

			this.playbacksOnOldStates[oldState].AddRange(sequence);
		}

		/// <summary>
		/// Registers old <i>state</i> playback <paramref name="playbacks"/>.
		/// </summary>
		/// <param name="newState">A state, on leaving which the sequence launches.</param>
		/// <param name="playbacks">A sequence of playbacks.</param>
		/// <exception cref="InvalidOperationException"><paramref name="playbacks"/> argument is <c>empty</c>.</exception>
		public void RegisterOldStateSequence(
			[NotNull]
			TState newState,
			[NotNull]
			params IPlayback[] playbacks)
		{
			if (playbacks == null || playbacks.Length == 0)
			{
				throw new InvalidOperationException("Cannot add an empty sequence playback.");
			}
			
			this.RegisterOldStateSequence(newState, playbacks.AsEnumerable());
		}

		/// <summary>
		/// Registers state change playback <paramref name="sequence"/>
		/// for a transition between <paramref name="oldState"/> and <paramref name="newState"/>.
		/// </summary>
		/// <param name="oldState">A state for a transition.</param>
		/// <param name="newState">A state for a transition.</param>
		/// <param name="sequence">A sequence of playbacks.</param>
		/// <exception cref="InvalidOperationException">
		/// If the <paramref name="oldState"/> and <paramref name="newState"/>
		/// parameters are equal.
		/// </exception>
		public void RegisterStateChangeSequence(
			[NotNull]
			TState oldState,
			[NotNull]
			TState newState,
			[NotNull]
			IEnumerable<IPlayback> sequence)
		{
			Validate.ArgumentNotNull(sequence, nameof(sequence));
			Validate.ArgumentNotNull(oldState, nameof(oldState));
			Validate.ArgumentNotNull(newState, nameof(newState));
			
			// Same-state pairs are refused; they would only duplicate what a new-state sequence
			// expresses.
			if (oldState.Equals(newState))
			{
				throw new InvalidOperationException("Cannot add a state change playback with the same state, use OnNewState instead.");
			}

			this.ValidateSequence(sequence);

			// Both dictionary levels are created lazily; later calls for the same pair append to
			// one list.
			if (!this.playbackTransitions.ContainsKey(oldState))
			{
				this.playbackTransitions.Add(oldState, new Dictionary<TState, List<IPlayback>>());
			}
			if (!this.playbackTransitions[oldState].ContainsKey(newState))
			{
				this.playbackTransitions[oldState][newState] = new List<IPlayback>();
			}

			this.playbackTransitions[oldState][newState].AddRange(sequence);
		}

		/// <summary>
		/// Registers state change playback <paramref name="playbacks"/>
		/// for a transition between <paramref name="oldState"/> and <paramref name="newState"/>.
		/// </summary>
		/// <param name="oldState">A state for a transition.</param>
		/// <param name="newState">A state for a transition.</param>
		/// <param name="playbacks">A sequence of playbacks.</param>
		/// <exception cref="InvalidOperationException"><paramref name="playbacks"/> argument is <c>empty</c>.</exception>
		public void RegisterStateChangeSequence(
			[NotNull]
			TState oldState,
			[NotNull]
			TState newState,
			[NotNull]
			params IPlayback[] playbacks)
		{
			if (playbacks == null || playbacks.Length == 0)
			{
				throw new InvalidOperationException("Cannot add an empty sequence playback.");
			}
			
			this.RegisterStateChangeSequence(oldState, newState, playbacks.AsEnumerable());
		}

		#region Functionality override(s)

		protected override void OnBoundToSource(DependencyProperty dependencyProperty, IBindingExpression bindingExpression)
		{
			// Only the state binding matters; bindings of other properties are ignored.
			if (!ReferenceEquals(dependencyProperty, StateProperty))
			{
				return;
			}

			var stateBinding = (BindingExpression<TState>) bindingExpression;
			DependencyProperty<TState> stateProperty = stateBinding.SourceProperty;
			// State changes are then judged by the source property's own equality rules.
			this.stateProperty.EqualityComparer = stateProperty.GetMetadata(stateBinding.Source).EqualityComparer;

			// The comparer is already set when this throws, but ownerAttached stays false, so
			// OnAddedToGame starts nothing.
			if (this.playbacksOnNewStates.Count == 0 && this.playbacksOnOldStates.Count == 0 && this.playbackTransitions.Count == 0)
			{
				throw new InvalidOperationException("No playback sequences have been declared.");
			}

			ownerAttached = true;
		}

		protected override void OnAddedToGame()
		{
			base.OnAddedToGame();

			if (!ownerAttached)
			{
				return;
			}

			// Whenever firstRun is still true here, old-state and transition lists are skipped and
			// only entry playbacks play.
			this.AddPlaybacks(previousState, (TState) this.stateProperty);
		}

		protected override void OnRemovedFromGame()
		{
			// Stops active playbacks; the update subscription is left for the next AddPlaybacks to
			// settle.
			this.RemovePlaybacks();

			this.firstRun = true;
		}

		protected override void OnDisposed(bool disposing)
		{
			base.OnDisposed(disposing);

			// Repeat calls and finalizer calls return early; only the first managed disposal
			// clears the lists.
			if (this.isDisposed)
			{
				return;
			}
			
			if (!disposing)
			{
				return;
			}

			// Inner lists are cleared before their dictionaries so no registered playback stays
			// reachable from this instance.
			this.updateCommandCallback = null;
			this.playbacks.Clear();
			foreach (List<IPlayback> onPlayback in this.playbacksOnNewStates.Values)
			{
				onPlayback.Clear();
			}
			this.playbacksOnNewStates.Clear();
			foreach (List<IPlayback> onPlayback in this.playbacksOnOldStates.Values)
			{
				onPlayback.Clear();
			}
			this.playbacksOnOldStates.Clear();
			foreach (Dictionary<TState, List<IPlayback>> changePlayback in this.playbackTransitions.Values)
			{
				foreach (List<IPlayback> onPlayback in changePlayback.Values)
				{
					onPlayback.Clear();
				}
				changePlayback.Clear();
			}
			this.playbackTransitions.Clear();
			this.playbackUpdates.Clear();

			this.isDisposed = true;
		}

		#endregion Functionality override(s)

		[NotNull]
		private void UpdatePlaybacks(object sender, ExecutedEventArgs<GameTime> executedEventArgs)
		{
			// Each update command execution passes its GameTime to every updating playback.
			foreach (IPlayback playback in this.playbackUpdates)
			{
				playback.Update(executedEventArgs.Parameter);
			}
		}

		[CanBeNull]
		private void ChangeState(TState oldState, TState newState)
		{
			// Stored before the in-game check so a later OnAddedToGame plays with the right old
			// state.
			previousState = oldState;
			if (!this.IsInGame)
			{
				return;
			}
			
			// Stopping first ensures playbacks from the previous state never run alongside the new
			// set.
			this.RemovePlaybacks();
			this.AddPlaybacks(oldState, newState);
		}

		private void AddPlaybacks(TState oldState, TState newState)
		{
			// Null states are skipped, since a null dictionary key would throw.
			if(!Equals(newState, null) && this.playbacksOnNewStates.ContainsKey(newState))
			{
				// Example: on first run, entering A with [p1 changes-only, p2] plays only p2;
				// later entries into A play both.
				this.playbacks.AddRange(
					this.firstRun
						? this.playbacksOnNewStates[newState].Where(p => !p.PlayedOnStateChangesOnly)
						: this.playbacksOnNewStates[newState]
				);
			}

			// Leaving and transition sequences play only on real changes, never on the first run.
			if (!this.firstRun)
			{
				if (!Equals(oldState, null) && this.playbacksOnOldStates.ContainsKey(oldState))
				{
					this.playbacks.AddRange(this.playbacksOnOldStates[oldState]);
				}

				if (!Equals(newState, null) && !Equals(oldState, null) && this.playbackTransitions.ContainsKey(oldState) &&
				    this.playbackTransitions[oldState].ContainsKey(newState))
				{
					this.playbacks.AddRange(this.playbackTransitions[oldState][newState]);
				}
			}

			// Gathered order is entry, then leaving, then transition; updating playbacks keep that
			// order.
			foreach (IPlayback playback in this.playbacks)
			{
				if (playback.NeedsUpdate)
				{
					this.playbackUpdates.Add(playback);
				}
			}

			// Subscribes on the first need and unsubscribes once a state has no updating
			// playbacks, so the handler is never attached twice.
			if (this.playbackUpdates.Count > 0 && !this.updateCallbackAdded)
			{
				this.AddUpdateCallback();
			}
			else if (this.playbackUpdates.Count == 0 && this.updateCallbackAdded)
			{
				this.RemoveUpdateCallback();
			}

			// Play runs after the update hook is in place, so updating playbacks receive the next
			// update command.
			foreach (IPlayback playback in this.playbacks)
			{
				playback.Play();
			}
			this.firstRun = false;
		}

		private void RemovePlaybacks()
		{
			foreach (IPlayback playback in this.playbacks)
			{
				playback.Stop();
			}
			// Both lists are emptied together, keeping the update list a subset of the active one.
			this.playbacks.Clear();
			this.playbackUpdates.Clear();
		}

		private void RemoveUpdateCallback()
		{
			this.updateCommandCallback.Executed -= this.UpdatePlaybacks;
			this.updateCallbackAdded = false;
		}

		private void AddUpdateCallback()
		{
			this.updateCommandCallback.Executed += this.UpdatePlaybacks;
			this.updateCallbackAdded = true;
		}

		[NotNull]
		private void ValidateSequence([NotNull] IEnumerable<IPlayback> sequence)
		{
			// Registration must precede binding, since OnBoundToSource checks the registered
			// totals only once.
			Validate.IsFalse(this.ownerAttached, "Cannot register playback sequences since the manager is already attached to a source.");
			CollectionValidate.IsNotEmpty(sequence, "Cannot add an empty state playback sequence.");
			CollectionValidate.NotContains(sequence, p => p == null, "Cannot add a null playback!");
		}
	}
}
