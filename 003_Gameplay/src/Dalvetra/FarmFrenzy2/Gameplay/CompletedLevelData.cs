/*
 * Records one finished level, holding its id, result and playtime, and is written through the
 * named serializer.
 */
using System;
using System.Xml.Serialization;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
	[SerializerAttribute("CompletedLevelDataSerializer")]
	public class CompletedLevelData
	{
		public string LevelId { get; set; }

		public CompletedLevelResult Result { get; set; }

		/// <summary>
		/// Playtime is written by the framework's TimeSpan serializer, as Well.RefillTime is.
		/// </summary>
		[SerializerAttribute("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
		public TimeSpan Playtime { get; set; }
	}
}
