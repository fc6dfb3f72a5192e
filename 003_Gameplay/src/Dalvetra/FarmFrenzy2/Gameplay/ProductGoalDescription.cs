/*
 * Extends LevelGoalDescription with the product a level goal refers to.
 */
using System.Xml.Serialization;

using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Products;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map {

	[Serializer("ProductGoalDescriptionSerializer")]
	public class ProductGoalDescription : LevelGoalDescription {
		#region Properties

		/// <summary>
		/// Serialized under the attribute name Type, so XML files say Type, not ProductType.
		/// </summary>
		[XmlAttribute("Type")]
		public ProductType ProductType { get; set; }
		#endregion
	}
}
