/*
 * Holds where a map picture is drawn: its position, size, asset and layer depth. Each property is
 * marked both as an XML attribute and as a data-contract member, so either serializer can store
 * it.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
	[Serializer("PictureSerializer")]
	[DataContract]
	public class Picture
	{
		/// <summary>
		/// Id and AssetName have no default, so they stay null until set, and XmlSerializer omits
		/// an attribute whose value is null.
		/// </summary>
		[XmlAttribute]
		[DataMember]
		public string Id { get; set; }

		[XmlAttribute]
		[DataMember]
		public int PositionX { get; set; }

		[XmlAttribute]
		[DataMember]
		public int PositionY { get; set; }

		[XmlAttribute]
		[DataMember]
		public int Width { get; set; }

		[XmlAttribute]
		[DataMember]
		public int Height { get; set; }

		[XmlAttribute]
		[DataMember]
		public string AssetName { get; set; }

		[XmlAttribute]
		[DataMember]
		public float LayerDepth { get; set; }
	}
}
