using System;
using System.IO;
using System.Linq;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;
using Microsoft.Xna.Framework;

namespace ContentBuilder
{
    /// <summary>
    /// Writes each asset of the list as a placeholder in the format of the reader that loads it: a plain-coloured
    /// texture, a font whose glyphs are plain boxes, a silent sound, a song playing the silent .ogg kept beside the list.
    /// </summary>
    public sealed partial class Builder
    {
        public const string ContentFolder = "Content";

        /// <summary>The silent Ogg Vorbis file beside the list that every song plays; it lasts half a second.</summary>
        public const string SongFile = "silence.ogg";

        private const int SongDurationMs = 500;
        private const int SampleRate = 22050;
        private const int SoundDurationMs = 100;
        private const int GlyphWidth = 8;
        private const int GlyphHeight = 16;
        private const char DefaultCharacter = '?';
        private const float FrameDurationSeconds = 0.1f;

        private readonly string _listDirectory;
        private readonly string _contentDirectory;
        private readonly TextWriter _log;

        private Builder(string listDirectory, string contentDirectory, TextWriter log)
        {
            _listDirectory = listDirectory;
            _contentDirectory = contentDirectory;
            _log = log;
        }

        /// <summary>Writes the assets of <paramref name="listFile"/> below &lt;outputDirectory&gt;/Content; returns how many were written.</summary>
        public static int Build(string listFile, string outputDirectory, TextWriter log)
        {
            var assets = Asset.ReadList(listFile);
            var builder = new Builder(Path.GetDirectoryName(Path.GetFullPath(listFile)), Path.Combine(outputDirectory, ContentFolder), log);
            return assets.Count(builder.Write);
        }

        private bool Write(Asset asset)
        {
            switch (asset.Kind)
            {
                case "texture":
                    var (width, height) = asset.Arguments.Count == 0 ? (16, 16) : asset.GetSize(0);
                    WriteTexture(asset.Name, width, height);
                    return true;
                case "font":
                    WriteFont(asset);
                    return true;
                case "sound":
                    WriteSound(asset);
                    return true;
                case "song":
                    WriteSong(asset);
                    return true;
                case "spritesheet":
                    return WriteSpriteSheet(asset);
                case "mapdata":
                    return WriteMapData(asset);
                default:
                    throw asset.Error("unknown kind");
            }
        }

        /// <summary>
        /// <c>spritesheet &lt;name&gt; &lt;width&gt;x&lt;height&gt;[@&lt;x&gt;,&lt;y&gt;] &lt;state&gt;[:&lt;frames&gt;][@&lt;x&gt;,&lt;y&gt;]...</c>: SpriteSheetData for
        /// the reader "CYVEREX.Framework.Render.Assets.SpriteSheetReader, CYVEREX.Framework.Render" (the first state is the
        /// default), plus one placeholder texture per state's ImageFileName "&lt;name&gt;.state&lt;index&gt;", holding the
        /// state's frames of that size in one row, a tenth of a second each.
        /// </summary>
        private bool WriteSpriteSheet(Asset asset)
        {
            var (width, height) = asset.GetSize(0);
            var (originX, originY) = asset.GetOrigin(0);
            if (asset.Arguments.Count < 2)
            {
                throw asset.Error("at least one state is expected");
            }

            var data = new SpriteSheetData();
            for (var index = 1; index < asset.Arguments.Count; index++)
            {
                var (name, frames) = ParseState(asset, asset.Arguments[index].Split('@')[0]);
                var (stateOriginX, stateOriginY) = asset.Arguments[index].Contains('@') ? asset.GetOrigin(index) : (originX, originY);
                if (data.States.Any(state => state.Name == name))
                {
                    throw asset.Error($"state '{name}' is listed twice");
                }

                var image = $"{asset.Name}.state{index - 1}";
                data.States.Add(new SpriteStateData
                {
                    Name = name,
                    ImageFileName = image,
                    AnimationDuration = frames * FrameDurationSeconds,
                    EndFrame = frames - 1,
                    NumberOfFramesPerRow = frames,
                    NumberOfRows = 1,
                    SourceRectangle = new Rectangle(0, 0, width * frames, height),
                    Origin = new Vector2(stateOriginX, stateOriginY)
                });
                WriteTexture(image, width * frames, height);
            }

            data.DefaultStateName = data.States[0].Name;
            XnbFile.Write(PathOf(asset.Name), new[] { XnbFile.SpriteSheetReader },
                writer => SpriteSheetDataSerializer.Serialize(data, writer));
            return true;
        }

        /// <summary>A state token: its name, then optionally ':' and its number of frames (1 when not given).</summary>
        private static (string Name, int Frames) ParseState(Asset asset, string token)
        {
            var colon = token.LastIndexOf(':');
            if (colon < 0)
            {
                return (token, 1);
            }

            if (!int.TryParse(token.Substring(colon + 1), out var frames) || frames <= 0)
            {
                throw asset.Error($"state '{token}': a number of frames above zero is expected after ':'");
            }

            return (token.Substring(0, colon), frames);
        }

        private string PathOf(string name)
        {
            return Path.Combine(_contentDirectory, name.Replace('\\', '/') + ".xnb");
        }

        /// <summary>
        /// A texture of one opaque colour taken from its name, so that the placeholders of a screen tell apart.
        /// </summary>
        private void WriteTexture(string name, int width, int height)
        {
            var hash = Hash(name);
            var colour = 0xFF000000u;
            for (var shift = 0; shift < 24; shift += 8)
            {
                colour |= (64 + (hash >> shift) % 160) << shift;
            }

            XnbFile.Write(PathOf(name), new[] { XnbFile.Texture2DReader },
                writer => WriteTexturePayload(writer, width, height, (x, y) => colour));
        }

        /// <summary>FNV-1a over the name's characters: the same on every run, unlike string.GetHashCode.</summary>
        private static uint Hash(string name)
        {
            var hash = 2166136261u;
            foreach (var character in name)
            {
                hash = (hash ^ character) * 16777619u;
            }

            return hash;
        }

        /// <summary>Texture2DReader: SurfaceFormat.Color, size, one mip level of RGBA pixels (<paramref name="pixel"/> gives 0xAABBGGRR).</summary>
        private static void WriteTexturePayload(BinaryWriter writer, int width, int height, Func<int, int, uint> pixel)
        {
            writer.Write(0);
            writer.Write(width);
            writer.Write(height);
            writer.Write(1);
            writer.Write(width * height * 4);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    writer.Write(pixel(x, y));
                }
            }
        }

        /// <summary>
        /// SpriteFontReader: printable ASCII, each glyph an outlined box (a space is blank), '?' for any other character.
        /// The texture holds the box cell and a blank cell side by side.
        /// </summary>
        private void WriteFont(Asset asset)
        {
            var readers = new[]
            {
                XnbFile.SpriteFontReader, XnbFile.Texture2DReader, XnbFile.RectangleListReader, XnbFile.RectangleReader,
                XnbFile.CharListReader, XnbFile.CharReader, XnbFile.Vector3ListReader, XnbFile.Vector3Reader
            };
            var characters = Enumerable.Range(' ', '~' - ' ' + 1).Select(c => (char)c).ToArray();
            XnbFile.Write(PathOf(asset.Name), readers, writer =>
            {
                XnbFile.WriteObjectStart(writer, 1);
                WriteTexturePayload(writer, GlyphWidth * 2, GlyphHeight, (x, y) =>
                    x >= 1 && x <= GlyphWidth - 2 && y >= 3 && y <= GlyphHeight - 2
                    && (x == 1 || x == GlyphWidth - 2 || y == 3 || y == GlyphHeight - 2) ? 0xFFFFFFFF : 0u);

                XnbFile.WriteObjectStart(writer, 2);
                writer.Write(characters.Length);
                foreach (var character in characters)
                {
                    WriteRectangle(writer, character == ' ' ? GlyphWidth : 0, 0, GlyphWidth, GlyphHeight);
                }

                XnbFile.WriteObjectStart(writer, 2);
                writer.Write(characters.Length);
                foreach (var character in characters)
                {
                    WriteRectangle(writer, 0, 0, GlyphWidth, GlyphHeight);
                }

                XnbFile.WriteObjectStart(writer, 4);
                writer.Write(characters.Length);
                foreach (var character in characters)
                {
                    writer.Write(character);
                }

                writer.Write(GlyphHeight);
                writer.Write(0f);

                XnbFile.WriteObjectStart(writer, 6);
                writer.Write(characters.Length);
                foreach (var character in characters)
                {
                    writer.Write(0f);
                    writer.Write((float)GlyphWidth);
                    writer.Write(0f);
                }

                writer.Write(true);
                writer.Write(DefaultCharacter);
            });
        }

        private static void WriteRectangle(BinaryWriter writer, int x, int y, int width, int height)
        {
            writer.Write(x);
            writer.Write(y);
            writer.Write(width);
            writer.Write(height);
        }

        /// <summary>SoundEffectReader: a WAVEFORMATEX of 16-bit mono PCM and a tenth of a second of silence.</summary>
        private void WriteSound(Asset asset)
        {
            var samples = SampleRate * SoundDurationMs / 1000;
            XnbFile.Write(PathOf(asset.Name), new[] { XnbFile.SoundEffectReader }, writer =>
            {
                writer.Write(18);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(SampleRate);
                writer.Write(SampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write((short)0);
                writer.Write(samples * 2);
                writer.Write(new byte[samples * 2]);
                writer.Write(0);
                writer.Write(samples);
                writer.Write(SoundDurationMs);
            });
        }

        /// <summary>SongReader: the path of the silent .ogg relative to the song's folder, then its duration as an Int32 object.</summary>
        private void WriteSong(Asset asset)
        {
            var depth = asset.Name.Replace('\\', '/').Count(c => c == '/');
            XnbFile.Write(PathOf(asset.Name), new[] { XnbFile.SongReader, XnbFile.Int32Reader }, writer =>
            {
                writer.Write(string.Concat(Enumerable.Repeat("../", depth)) + SongFile);
                XnbFile.WriteObjectStart(writer, 1);
                writer.Write(SongDurationMs);
            });
            File.Copy(Path.Combine(_listDirectory, SongFile), Path.Combine(_contentDirectory, SongFile), true);
        }
    }
}
