/*
 * Defines an object type as a condition, optionally extending a base type, whose combined final
 * condition is computed once at construction.
 */
#region >> Using directives.

using System.Collections.Generic;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Typing
{
	public class GameObjectType
	{
		private readonly GameObjectType baseType;
		private readonly Condition condition;
		private readonly Condition finalCondition;


		public GameObjectType([NotNull] Condition condition)
			: this(condition, null)
		{
		}

		public GameObjectType([NotNull] Condition condition, [CanBeNull] GameObjectType baseType)
		{
			this.baseType = baseType;
			this.condition = condition;
			// The conditions nest: with types A, then B based on A, then C based on B, C's final
			// condition is And[And[condA, condB], condC], and A's is just condA.
			if (this.baseType != null)
			{
				var conditions = new List<Condition> { this.baseType.FinalCondition, this.condition };
				finalCondition = new AndCondition(conditions);
			}
			else
				finalCondition = this.condition;
		}

		public GameObjectType BaseType
		{
			get { return this.baseType; }
		}

		public Condition Condition
		{
			get { return this.condition; }
		}

		public Condition FinalCondition
		{
			get { return this.finalCondition; }
		}
	}
}
