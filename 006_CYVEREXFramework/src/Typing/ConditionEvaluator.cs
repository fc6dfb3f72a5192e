using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Typing
{
	/// <summary>
	/// Evaluates whether an entity meets arbitrary logical condition.
	/// </summary>
	public abstract class ConditionEvaluator
	{
		private readonly GameEntity gameEntity;

		private bool conditionIsMet;
		private EventHandler conditionStateChanged;
		
		internal abstract void Evaluate();

		/// <summary>
		/// Constructs a new <see cref="ConditionEvaluator"/> for a supplied <see cref="GameEntity"/>.
		/// </summary>
		/// <param name="gameEntity">The entity, whose conditions are to be tested.</param>
		protected ConditionEvaluator([NotNull] GameEntity gameEntity)
		{
			this.gameEntity = gameEntity;
		}

		/// <summary>
		/// Raised whenever a value is assigned to the <see cref="ConditionIsMet"/> property.
		/// </summary>
		public event EventHandler ConditionStateChanged
		{
			// Handlers are combined with compare-and-swap, retrying until no other thread changed
			// the delegate in between.
			add
			{
				EventHandler expectedEventHandler;
				EventHandler oldEventHandler = this.conditionStateChanged;
				do
				{
					expectedEventHandler = oldEventHandler;
					EventHandler newEventHandler = (EventHandler) Delegate.Combine(expectedEventHandler, value);
					oldEventHandler = System.Threading.Interlocked.CompareExchange(
						ref conditionStateChanged,
						newEventHandler,
						expectedEventHandler
					);
				} while(oldEventHandler != expectedEventHandler);
			}

			remove
			{
				EventHandler expectedEventHandler;
				EventHandler oldEventHandler = this.conditionStateChanged;
				do
				{
					expectedEventHandler = oldEventHandler;
					EventHandler newEventHandler = (EventHandler) Delegate.Remove(expectedEventHandler, value);
					oldEventHandler = System.Threading.Interlocked.CompareExchange(
						ref conditionStateChanged,
						newEventHandler,
						expectedEventHandler
					);
				} while(oldEventHandler != expectedEventHandler);
			}
		}

		/// <summary>
		/// Evaluation result, determines whether the underlying entity meets the underlying condition.
		/// </summary>
		public bool ConditionIsMet
		{
			get
			{
				return this.conditionIsMet;
			}
			set
			{
				this.conditionIsMet = value;
				// Raised on every assignment, even when the value stays the same.
				if (this.conditionStateChanged != null)
				{
					this.conditionStateChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Entity, which is being tested for conditions.
		/// </summary>
		public GameEntity GameEntity
		{
			get
			{
				return this.gameEntity;
			}
		}
	}
}
