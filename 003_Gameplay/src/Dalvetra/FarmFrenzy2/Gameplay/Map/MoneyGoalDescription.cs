using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
	/// <summary>
	/// Describes a goal to have Amount money.
	/// </summary>
	[Serializer("MoneyGoalDescriptionSerializer")]
	public class MoneyGoalDescription : LevelGoalDescription
	{
	}
}
