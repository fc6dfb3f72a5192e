using System.Xml.Serialization;

using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
	/// <summary>
	/// Describes level goals.
	/// </summary>
	[Serializer("MoneyGoalDescriptionSerializer", SerializedType = typeof(MoneyGoalDescription))]
	[Serializer("ProductGoalDescriptionSerializer", SerializedType = typeof(ProductGoalDescription))]
	[Serializer("AnimalGoalDescriptionSerializer", SerializedType = typeof(AnimalGoalDescription))]
	public class LevelGoalDescription
	{
		/// <summary>
		/// Gets or sets the amount of items to complete the goal.
		/// </summary>
		[XmlAttribute]
		public int Amount { get; set; }
	}
}
