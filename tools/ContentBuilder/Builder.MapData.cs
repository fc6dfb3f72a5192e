using System;
using System.IO;
using System.Xml.Serialization;
using Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

namespace ContentBuilder
{
    public sealed partial class Builder
    {
        /// <summary>
        /// <c>mapdata &lt;name&gt; &lt;xml file beside the list&gt;</c>: the level data, read from the XML into MapData by its
        /// Xml attributes and written through the game-data part's MapDataSerializer for the reader
        /// "Dalvetra.FarmFrenzy2.GameDataSerializers.MapDataReader, Dalvetra.FarmFrenzy2.GameDataSerializers".
        /// </summary>
        private bool WriteMapData(Asset asset)
        {
            if (asset.Arguments.Count != 1)
            {
                throw asset.Error("the name of an xml file beside the list is expected");
            }

            MapData mapData;
            using (var stream = File.OpenRead(Path.Combine(_listDirectory, asset.Arguments[0])))
            {
                try
                {
                    mapData = (MapData)new XmlSerializer(typeof(MapData)).Deserialize(stream);
                }
                catch (InvalidOperationException exception)
                {
                    throw asset.Error($"{asset.Arguments[0]}: {exception.Message} {exception.InnerException?.Message}");
                }
            }

            XnbFile.Write(PathOf(asset.Name), new[] { XnbFile.MapDataReader },
                writer => MapDataSerializer.Serialize(mapData, writer));
            return true;
        }
    }
}
