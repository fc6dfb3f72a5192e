using System.Xml.Serialization;

using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
	/// <summary>
	/// Describes a goal to keep Amount animals of one type.
	/// </summary>
	[Serializer("AnimalGoalDescriptionSerializer")]
	public class AnimalGoalDescription : LevelGoalDescription
	{
		/// <summary>
		/// Read from the XML attribute "Type", as the product goal's type is.
		/// </summary>
		[XmlAttribute("Type")]
		public AnimalType AnimalType { get; set; }
	}
}
