using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using CSLib.Net.Annotations;

using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
	/// <summary>
	/// Describes maps data.
	/// </summary>
	[DataContract]
	[Serializer("MapDataSerializer")]
	public class MapData
	{
		/// <summary>
		/// Both lists are created with the object and have no setters, so loading fills them in
		/// place and they are never null.
		/// </summary>
		readonly Collection<Picture> _initiallyShownPictures = new Collection<Picture>();
		readonly Collection<LevelDescription> _levels = new Collection<LevelDescription>();

		/// <summary>
		/// Gets pictures to show initially.
		/// </summary>
		[DataMember]
		[NotNull]
		public Collection<Picture> InitiallyShownPictures
		{
			get
			{
				return _initiallyShownPictures;
			}
		}

		/// <summary>
		/// Gets the collection of levels.
		/// </summary>
		[NotNull]
		[DataMember]
		public Collection<LevelDescription> Levels
		{
			get
			{
				return _levels;
			}
		}
	}
}
