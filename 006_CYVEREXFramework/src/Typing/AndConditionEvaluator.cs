/*
 * Sets ConditionIsMet to the AND of the current results of the inner evaluators. Those evaluators
 * are created by the base constructor. Each assignment through ConditionIsMet raises
 * ConditionStateChanged.
 */
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Typing
{
	/// <summary>
	/// Evaluates whether <i>all</i> the inner conditions within an <see cref="AndCondition"/> object are met.
	/// </summary>
	public class AndConditionEvaluator : ComplexConditionEvaluator
	{
		private readonly AndCondition condition;
	
		public AndConditionEvaluator([NotNull] AndCondition andCondition, [NotNull] GameEntity gameEntity)
			: base(andCondition, gameEntity)
		{
			this.condition = andCondition;
		}

		public AndCondition Condition
		{
			get
			{
				return this.condition;
			}
		}

		internal override void Evaluate()
		{
			// Stops at the first unmet inner result; for example, [true, false, true] yields false
			// at the second. An empty list yields true.
			foreach (ConditionEvaluator innerEvaluator in this.InnerEvaluators)
			{
				if (!innerEvaluator.ConditionIsMet)
				{
					this.ConditionIsMet = false;
					return;
				}
			}

			this.ConditionIsMet = true;
		}
	}
}
