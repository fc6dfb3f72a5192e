using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Xunit;
using Assert = Xunit.Assert;
using ContentManager = CYVEREX.Framework.Content.ContentManager;

namespace Tests.Framework
{
    public class ContentManagerTests
    {
        // An uncompressed XNB v5 file holding one string read by the built-in StringReader.
        private static void WriteStringAsset(string path, string text)
        {
            var body = new MemoryStream();
            using (var writer = new BinaryWriter(body, Encoding.UTF8, true))
            {
                // One type reader, named with its version 0, then no shared resources. The
                // object's reader index 1 names the first reader, because 0 means null.
                writer.Write7BitEncodedInt(1);
                writer.Write("Microsoft.Xna.Framework.Content.StringReader");
                writer.Write(0);
                writer.Write7BitEncodedInt(0);
                writer.Write7BitEncodedInt(1);
                writer.Write(text);
            }

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // "XNB" is followed by the platform letter 'w', version 5 and flags 0
                // (uncompressed). The size counts the whole file: 3 + 1 + 1 + 1 + 4 = 10 header
                // bytes plus the body.
                writer.Write(Encoding.ASCII.GetBytes("XNBw"));
                writer.Write((byte)5);
                writer.Write((byte)0);
                writer.Write((int)(10 + body.Length));
                writer.Write(body.ToArray());
            }
        }

        [Fact]
        public void ReleaseUnloadsAtZeroAndUnloadUnloadsAll()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            WriteStringAsset(Path.Combine(root, "a.xnb"), "first");
            WriteStringAsset(Path.Combine(root, "b.xnb"), "second");
            using (var content = new ContentManager(new GameServiceContainer(), root))
            {
                var a = content.Load<string>("a");
                Assert.Equal("first", a);
                // A loaded asset gives the same object on each load.
                Assert.Same(a, content.Load<string>("a"));

                // Each load counts once; the asset is unloaded when as many releases have come.
                content.Release("a");
                Assert.Same(a, content.Load<string>("a"));
                content.Release("a");
                content.Release("a");
                var reloaded = content.Load<string>("a");
                Assert.NotSame(a, reloaded);

                var b = content.Load<string>("b");
                // Unload drops every asset whatever its count.
                content.Unload();
                Assert.NotSame(reloaded, content.Load<string>("a"));
                Assert.NotSame(b, content.Load<string>("b"));
            }

            Directory.Delete(root, true);
        }
    }
}
