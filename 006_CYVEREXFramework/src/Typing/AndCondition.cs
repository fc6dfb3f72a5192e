/*
 * A condition that is met when all of its inner conditions are met. CreateEvaluator2 builds an
 * AndConditionEvaluator for an entity and evaluates it once before returning it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Typing
{
	/// <summary>
	/// Verifies whether <i>all</i> the inner conditions are met.
	/// </summary>
	public class AndCondition : ComplexCondition
	{
		private readonly ReadOnlyCollection<Condition> innerConditions;
		
		public AndCondition([NotNull] IList<Condition> innerConditions)
		{
			// ReadOnlyCollection wraps the caller's list, so later changes to that list remain
			// visible.
			this.innerConditions = new ReadOnlyCollection<Condition>(innerConditions);
		}

		public override ReadOnlyCollection<Condition> InnerConditions
		{
			get
			{
				return this.innerConditions;
			}
		}

		internal override ConditionEvaluator CreateEvaluator2([NotNull] GameEntity gameEntity)
		{
			var evaluator = new AndConditionEvaluator(this, gameEntity);
			evaluator.Evaluate();

			return evaluator;
		}
	}
}
