using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Typing
{
	/// <summary>
	/// Represents a condition, which is only met, when an entity has a desired <see cref="Functionality"/>
	/// attached to it.
	/// </summary>
	public class FunctionalityExistsCondition : CacheableCondition
	{
		private readonly Type functionalityType;

		/// <summary>
		/// Constructs a new <see cref="FunctionalityExistsCondition"/> instance with <paramref name="functionalityType"/>
		/// as the target functionality type.
		/// </summary>
		/// <param name="functionalityType">Desired <see cref="Functionality"/>, whose presence is to be checked.</param>
		public FunctionalityExistsCondition([NotNull] Type functionalityType)
		{
			this.functionalityType = functionalityType;
		}

		/// <summary>
		/// <see cref="Type"/> of the <see cref="Functionality"/>, whose presence is to be checked.
		/// </summary>
		public Type FunctionalityType
		{
			get
			{
				return this.functionalityType;
			}
		}

		/// <summary>
		/// Check whether <i>current</i> is equal to <paramref name="functionalityExistsCondition"/>.
		/// </summary>
		/// <param name="functionalityExistsCondition">Other object.</param>
		public bool Equals([CanBeNull] FunctionalityExistsCondition functionalityExistsCondition)
		{
			if (ReferenceEquals(null, functionalityExistsCondition))
			{
				return false;
			}

			if (ReferenceEquals(this, functionalityExistsCondition))
			{
				return true;
			}

			// Two conditions are equal when they check the same functionality type, which lets
			// separate instances share one cache entry per entity.
			return Equals(functionalityExistsCondition.functionalityType, this.functionalityType);
		}

		/// <summary>
		/// Check whether <i>current</i> is equal to <paramref name="obj"/>.
		/// </summary>
		/// <param name="obj">Other object.</param>
		public override bool Equals([CanBeNull] object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// An exact type match is required, so derived conditions never equal this one.
			if (obj.GetType() != typeof(FunctionalityExistsCondition))
			{
				return false;
			}

			return this.Equals((FunctionalityExistsCondition) obj);
		}

		/// <summary>
		/// Hash code for the functionality stored.
		/// </summary>
		/// <returns>Hash code of the <see cref="Type"/> instance of a desired functionality.</returns>
		public override int GetHashCode()
		{
			// Hashes the functionality type, matching Equals so equal conditions find the same
			// cache entry.
			return this.functionalityType.GetHashCode();
		}

		protected override ConditionEvaluator CreateEvaluator([NotNull] GameEntity gameEntity)
		{
			return new FunctionalityExistsConditionEvaluator(this, gameEntity);
		}
	}
}
