#region Using Directives

using System.Collections.ObjectModel;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

#endregion

namespace CYVEREX.Framework.Typing
{
    /// <summary>
    ///   Represents a complex condition consisting of inner <see cref="Condition" />s and condition evaluator.
    /// </summary>
    public abstract class ComplexCondition : Condition
    {
        /// <summary>
        ///   Gets an collection of inner <see cref="Condition" />s.
        /// </summary>
        public abstract ReadOnlyCollection< Condition > InnerConditions { get; }
    }
}
