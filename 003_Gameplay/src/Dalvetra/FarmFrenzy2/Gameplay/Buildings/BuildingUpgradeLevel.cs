/*
 * A plain XML-serializable record that pairs an upgradeable building type, written as the Type
 * attribute, with a level number, written as the Level attribute.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	using System.Xml.Serialization;

	using CSLib.Net.Annotations;

	using CYVEREX.Framework.Serialization;

	/// <summary>
	/// Keeps the members from being reported as unused, since a serializer sets them.
	/// </summary>
	[UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
	[Serializer("BuildingUpgradeLevelSerializer")]
	public sealed class BuildingUpgradeLevel
	{
		private UpgradeableBuildingType buildingType;
		private int level;

		[XmlAttribute("Type")]
		public UpgradeableBuildingType BuildingType
		{
			get { return this.buildingType; }
			set { this.buildingType = value; }
		}

		[XmlAttribute]
		public int Level
		{
			get
			{
				return this.level;
			}

			set
			{
				this.level = value;
			}
		}
	}
}
