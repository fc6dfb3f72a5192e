using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Typing
{
	/// <summary>
	/// A condition evaluator implementation for <see cref="ComplexCondition"/>.
	/// </summary>
	public abstract class ComplexConditionEvaluator : ConditionEvaluator
	{
		private readonly ReadOnlyCollection<ConditionEvaluator> innerEvaluators;

		/// <summary>
		/// Instantiates a new <see cref="ConditionEvaluator"/> with all the inner evaluators instantiated.
		/// </summary>
		/// <param name="condition">Rule to be evaluated</param>
		/// <param name="gameEntity">Entity to evaluate the rule for</param>
		protected ComplexConditionEvaluator([NotNull] ComplexCondition condition, [NotNull] GameEntity gameEntity)
			: base (gameEntity)
		{
			// Inner evaluators are built once here; cacheable inner conditions may hand back an
			// evaluator shared with other users on the same entity.
			var evaluators = new List<ConditionEvaluator>();
			foreach (Condition innerCondition in condition.InnerConditions)
			{
				evaluators.Add(innerCondition.CreateEvaluator2(this.GameEntity));
			}

			this.innerEvaluators = new ReadOnlyCollection<ConditionEvaluator>(evaluators);
		}

		/// <summary>
		/// Evaluators for each of the inner conditions in the rule for the entity.
		/// </summary>
		public ReadOnlyCollection<ConditionEvaluator> InnerEvaluators
		{
			get
			{
				return this.innerEvaluators;
			}
		}
	}
}
