namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    using CSLib.Net.Annotations;
    using CYVEREX.Framework.Serialization;

    /// <summary>
    /// Represent a goal to have the specified amount of money; LevelGoals keeps CurrentAmount at the
    /// current balance.
    /// </summary>
    [Serializer("MoneyGoalSerializer")]
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
    public sealed class MoneyGoal : LevelGoal
    {
        /// <summary>
        /// Gets goal dialog sprite state name; the same state AnimalGoal uses.
        /// </summary>
        public override string GoalDialogIconStateName
        {
            get { return StringTable.GetString(-144775505); }
        }

        /// <summary>
        /// Gets goal icon name: the money icon.
        /// </summary>
        public override string GoalIconName
        {
            get { return "icon_money"; }
        }

        /// <summary>
        /// Gets goal icon state name; the same state AnimalGoal uses.
        /// </summary>
        public override string GoalIconStateName
        {
            get { return StringTable.GetString(-144775550); }
        }
    }
}
