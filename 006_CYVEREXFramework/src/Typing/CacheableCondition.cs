using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Typing
{
	/// <summary>
	/// A <see cref="CacheableCondition"/> is similar to a <see cref="Condition"/> with an addition
	/// of evaluator caching is implemented and made unmodifiable, i.e.:
	/// - <see cref="Condition.CreateEvaluator2"/> is sealed;
	/// - caching is always on.
	/// 
	/// Accessing the sealed <see cref="Condition.CreateEvaluator2"/> method will
	/// return the cached evaluator while it is still alive.
	/// 
	/// It is advised to derive from <see cref="CacheableCondition"/> when needing a condition, which:
	/// - doesn't need to maintain a state;
	/// - should be shared between game entities.
	/// </summary>
	public abstract class CacheableCondition : Condition
	{
		/// <summary>
		/// Creates an instance of a <see cref="ConditionEvaluator"/> for a specific game entity.
		/// </summary>
		/// <param name="gameEntity">Entity to create the evaluator for.</param>
		/// <returns>Evaluator of this condition for the specified game entity.</returns>
		protected abstract ConditionEvaluator CreateEvaluator([NotNull] GameEntity gameEntity);

		/// <summary>
		/// Evaluators are cached per entity through weak references, so an evaluator nobody holds
		/// may be collected and is then rebuilt.
		/// </summary>
		internal sealed override ConditionEvaluator CreateEvaluator2([NotNull] GameEntity gameEntity)
		{
			WeakReference evaluatorReference = null;
			if (gameEntity.conditionCache.ContainsKey(this))
			{
				evaluatorReference = gameEntity.conditionCache[this];
				// A dead entry is kept and retargeted below rather than added again, which would
				// throw on the duplicate key.
				ConditionEvaluator cachedEvaluator = (ConditionEvaluator)evaluatorReference.Target;
				if (cachedEvaluator != null)
				{
					return cachedEvaluator;
				}
			}

			ConditionEvaluator evaluator = this.CreateEvaluator(gameEntity);
			// Evaluated before caching so a cached evaluator always holds a result.
			evaluator.Evaluate();

			if (evaluatorReference == null)
			{
				evaluatorReference = new WeakReference(evaluator);
				gameEntity.conditionCache.Add(this, evaluatorReference);
			}
			else
			{
				evaluatorReference.Target = evaluator;
			}

			return evaluator;
		}
	}
}
