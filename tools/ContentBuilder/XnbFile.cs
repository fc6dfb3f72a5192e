using System;
using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// The XNB container (version 5, uncompressed) as MonoGame's ContentManager reads it: header, total file size,
    /// the list of type readers, no shared resources, then the primary object read by the first reader.
    /// </summary>
    public static class XnbFile
    {
        /// <summary>
        /// The common suffix of every XNA framework type name below; the game's own readers carry
        /// none.
        /// </summary>
        private const string Xna = "Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";

        public const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics, " + Xna;
        public const string SpriteFontReader = "Microsoft.Xna.Framework.Content.SpriteFontReader, Microsoft.Xna.Framework.Graphics, " + Xna;
        public const string SoundEffectReader = "Microsoft.Xna.Framework.Content.SoundEffectReader, Microsoft.Xna.Framework, " + Xna;
        public const string SongReader = "Microsoft.Xna.Framework.Content.SongReader, Microsoft.Xna.Framework, " + Xna;
        public const string Int32Reader = "Microsoft.Xna.Framework.Content.Int32Reader, Microsoft.Xna.Framework, " + Xna;
        public const string CharReader = "Microsoft.Xna.Framework.Content.CharReader, Microsoft.Xna.Framework, " + Xna;
        public const string RectangleReader = "Microsoft.Xna.Framework.Content.RectangleReader, Microsoft.Xna.Framework, " + Xna;
        public const string Vector3Reader = "Microsoft.Xna.Framework.Content.Vector3Reader, Microsoft.Xna.Framework, " + Xna;
        public const string SpriteSheetReader = "CYVEREX.Framework.Render.Assets.SpriteSheetReader, CYVEREX.Framework.Render";
        public const string MapDataReader = "Dalvetra.FarmFrenzy2.GameDataSerializers.MapDataReader, Dalvetra.FarmFrenzy2.GameDataSerializers";
        public const string RectangleListReader = "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework, " + Xna + "]], Microsoft.Xna.Framework, " + Xna;
        public const string CharListReader = "Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]], Microsoft.Xna.Framework, " + Xna;
        public const string Vector3ListReader = "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework, " + Xna + "]], Microsoft.Xna.Framework, " + Xna;

        /// <summary>
        /// Writes <paramref name="path"/> with the given readers; <paramref name="writePrimaryObject"/> writes the
        /// payload of <paramref name="readers"/>[0].
        /// </summary>
        public static void Write(string path, IReadOnlyList<string> readers, Action<BinaryWriter> writePrimaryObject)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            using (var writer = new BinaryWriter(stream))
            {
                // "XNB", a platform letter, format version 5, then a flag byte of 0 for
                // uncompressed.
                writer.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
                // The file size is not yet known; it is written over this 0 at the end.
                writer.Write(0);
                writer.Write7BitEncodedInt(readers.Count);
                foreach (var reader in readers)
                {
                    // A length-prefixed string as ContentReader.ReadString reads it, then the
                    // reader's version 0.
                    writer.Write(reader);
                    writer.Write(0);
                }

                // No shared resources.
                writer.Write7BitEncodedInt(0);
                // The primary object always uses reader 0, the first in the list.
                WriteObjectStart(writer, 0);
                writePrimaryObject(writer);

                // Flushed so that stream.Length counts every byte written.
                writer.Flush();
                var size = (int)stream.Length;
                // The size field follows the 6 header bytes.
                stream.Position = 6;
                writer.Write(size);
            }
        }

        /// <summary>Starts an object that ContentReader.ReadObject reads: the index of its reader in the list, plus one.</summary>
        public static void WriteObjectStart(BinaryWriter writer, int readerIndex)
        {
            // 0 is read as a null object, so reader 0 is written as 1.
            writer.Write7BitEncodedInt(readerIndex + 1);
        }
    }
}
