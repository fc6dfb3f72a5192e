/*
 * Decides whether exactly one Functionality of a required type can be found among an entity's
 * children or in the results of their child evaluators. The constructor builds one child evaluator
 * per child entity and subscribes to the children collection; later adds, removes and replacements
 * update that list. Any collection change, and any ConditionStateChanged from a child evaluator,
 * triggers Evaluate. Evaluate recomputes the single match, sets ConditionIsMet, and raises
 * FunctionalityChanged on every assignment it makes.
 */
#region >> Using directives.

using System;
using System.Collections.Generic;
using System.Threading;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Collections;

#endregion

namespace CYVEREX.Framework.Typing
{
	public class FunctionalityExistsConditionEvaluator : ConditionEvaluator
	{
		private readonly FunctionalityExistsCondition condition;
		/// <summary>
		/// Holds one evaluator per child entity, and is kept in step with the children collection.
		/// </summary>
		private readonly List<ConditionEvaluator> childEvaluators;

		private Functionality functionality;
		private EventHandler<FunctionalityExistsConditionEvaluatorEventArgs> functionalityChanged;


		public FunctionalityExistsConditionEvaluator([NotNull] FunctionalityExistsCondition condition, [NotNull] GameEntity gameEntity)
			: base( gameEntity )
		{
			this.condition = condition;
			childEvaluators = new List<ConditionEvaluator>();
			// The initial children get evaluators here, but Evaluate is not called, so
			// Functionality stays null until the first change or an explicit Evaluate.
			AddChildEvaluators(gameEntity.GetChildren());
			gameEntity.GetChildren().CollectionChanged += OnChildEntitiesChanged;
		}

		public event EventHandler<FunctionalityExistsConditionEvaluatorEventArgs> FunctionalityChanged
		{
			add
			{
				EventHandler<FunctionalityExistsConditionEvaluatorEventArgs> handler;
				EventHandler<FunctionalityExistsConditionEvaluatorEventArgs> original;
				// The loop is lock-free: it reads the current delegate, builds the combined one,
				// and swaps it in only if the field has not changed in between; otherwise it
				// retries.
				do
				{
					handler = this.functionalityChanged;
					var changedHandler = (EventHandler<FunctionalityExistsConditionEvaluatorEventArgs>)Delegate.Combine(handler, value);
					original = Interlocked.CompareExchange(ref this.functionalityChanged, changedHandler, handler);
				}
				while (original != handler);
			}
			remove
			{
				EventHandler<FunctionalityExistsConditionEvaluatorEventArgs> handler;
				EventHandler<FunctionalityExistsConditionEvaluatorEventArgs> original;
				do
				{
					handler = this.functionalityChanged;
					var changedHandler = (EventHandler<FunctionalityExistsConditionEvaluatorEventArgs>)Delegate.Remove(handler, value);
					original = Interlocked.CompareExchange(ref this.functionalityChanged, changedHandler, handler);
				}
				while (original != handler);
			}
		}

		public FunctionalityExistsCondition Condition
		{
			get { return this.condition; }
		}

		[CanBeNull]
		public Functionality Functionality
		{
			get { return this.functionality; }
		}

		private void SetFunctionality(Functionality newFunctionality)
		{
			var oldFunctionality = this.functionality;

			this.functionality = newFunctionality;

			// The event fires even when the new value equals the old one, so one Evaluate can fire
			// it several times.
			if (this.functionalityChanged != null)
			{
				var args = new FunctionalityExistsConditionEvaluatorEventArgs( oldFunctionality, this.functionality );
				this.functionalityChanged(this, args);
			}
		}

		internal override void Evaluate()
		{
			// Clearing first means a subscriber always sees a null step before the new result.
			this.SetFunctionality(null);

			// The foreach casts each element, so every child evaluator must be a
			// FunctionalityExistsConditionEvaluator or an InvalidCastException is thrown.
			foreach (FunctionalityExistsConditionEvaluator evaluator in this.childEvaluators)
			{
				// A match requires the exact runtime type; subclasses of FunctionalityType fall
				// through to the child evaluator's own result.
				if (evaluator.GameEntity.GetType() == Condition.FunctionalityType)
				{
					if (Functionality == null)
					{
						this.SetFunctionality((Functionality)evaluator.GameEntity);
					}
					else
					{
						// Finding a second match makes the result ambiguous. For example, child A
						// matches the type and child B's evaluator reports F: A is set, then B is
						// seen, Functionality becomes null and ConditionIsMet is false.
						this.SetFunctionality(null);
						break;
					}
				}
				else
				{
					if (evaluator.Functionality != null)
					{
						if (Functionality == null)
							this.SetFunctionality(evaluator.Functionality);
						else
						{
							this.SetFunctionality(null);
							break;
						}
					}
				}
			}
			ConditionIsMet = Functionality != null;
		}

		[NotNull]
		private void OnChildEntitiesChanged(object sender, NotifyCollectionChangedEventArgs<GameEntity> e)
		{
			// Move matches no case, so it changes no evaluators but still triggers re-evaluation
			// below.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddChildEvaluators(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					RemoveChildEvaluators(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					RemoveChildEvaluators(e.OldItems);
					AddChildEvaluators(e.NewItems);
					break;
			}
			Evaluate();
		}

		[NotNull]
		private void OnChildConditionStateChanged(object sender, EventArgs e)
		{
			Evaluate();
		}

		[NotNull]
		private void AddChildEvaluators(IEnumerable<GameEntity> gameEntities)
		{
			foreach (GameEntity gameEntity in gameEntities)
			{
				// Each new child gets an evaluator and is watched, so any change in a nested
				// result re-runs this Evaluate.
				var evaluator = condition.CreateEvaluator2(gameEntity);
				evaluator.ConditionStateChanged += OnChildConditionStateChanged;
				this.childEvaluators.Add(evaluator);
			}
		}

		[NotNull]
		private void RemoveChildEvaluators(IEnumerable<GameEntity> gameEntities)
		{
			foreach (GameEntity gameEntity in gameEntities)
			{
				// CreateEvaluator2 supplies an evaluator for the removed entity, and List.Remove
				// drops the first element that is equal to it.
				var evaluator = condition.CreateEvaluator2(gameEntity);
				evaluator.ConditionStateChanged -= OnChildConditionStateChanged;
				this.childEvaluators.Remove(evaluator);
			}
		}
	}
}
