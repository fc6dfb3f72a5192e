/*
 * Describes one producing-building site on a map: the building type, whether it is built, its
 * level and place, and an optional second building type.
 */
using System.Xml.Serialization;

using CSLib.Net.Annotations;

using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Buildings;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map {
	[Serializer("ProducingBuildingSiteDescriptionSerializer")]
	public sealed class ProducingBuildingSiteDescription {
		[XmlAttribute]
		public ProducingBuildingType BuildingType { get; set; }

		[XmlAttribute]
		public bool IsBuilt { get; set; }

		[XmlAttribute]
		public int Level { get; set; }

		[XmlAttribute]
		public ProducingBuildingPlace Place { get; set; }

		/// <summary>
		/// Nullable, and not an attribute like the others, since XmlSerializer cannot map a
		/// nullable value type to an XML attribute; it is written as a child element.
		/// </summary>
		[UsedImplicitly]
		public ProducingBuildingType? SecondaryBuildingType { get; set; }
	} // class
} // namespace Dalvetra.FarmFrenzy2.Gameplay
