#region Using Directives

using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

#endregion

namespace CYVEREX.Framework.Typing
{
    /// <summary>
    ///   Represents a condition used when validating game entity's composition.
    /// </summary>
    public abstract class Condition
    {
        /// <summary>
        ///   Gets an evaluator which can be used to determine whether an given game entity meets this condition.
        /// </summary>
        [NotNull]
        internal abstract ConditionEvaluator CreateEvaluator2( GameEntity gameEntity );
    }
}
