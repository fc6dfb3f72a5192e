using System;
using System.IO;
using System.Runtime.CompilerServices;
using ContentBuilder;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Content
{
    public class ContentBuilderTests
    {
        [Fact]
        public void BuiltPlaceholdersLoadThroughContentManager()
        {
            // Content beside the executable, as the game loads it: MonoGame reads '\' as a folder only below a relative root.
            var output = Path.Combine(AppContext.BaseDirectory, "BuiltContent");
            Builder.Build(GameAssetList(), output, TextWriter.Null);
            var list = Path.Combine(output, "textures.txt");
            File.WriteAllText(list, "texture Buttons\\white 4x2\n");
            Builder.Build(list, output, TextWriter.Null);

            Tests.Render.RenderHost.Run(host =>
            {
                using var content = new ContentManager(host.Game.Services, "BuiltContent/" + Builder.ContentFolder);
                var texture = content.Load<Texture2D>(@"Buttons\white");
                Assert.Equal(new Point(4, 2), new Point(texture.Width, texture.Height));

                var font = content.Load<SpriteFont>("Fonts/Arial Rounded MT Bold/Regular");
                Assert.Equal(new Vector2(9 * 8, 16), font.MeasureString("Gold: 10\u00e9"));

                Assert.True(content.Load<SoundEffect>(@"Sound\take_pack").Duration > TimeSpan.Zero);

                var song = content.Load<Song>("Sound/DL_Background_Music");
                MediaPlayer.Play(song);
                MediaPlayer.Stop();
                Assert.True(song.Duration > TimeSpan.Zero);
            });
        }

        [Fact]
        public void LaterKindsAreReportedAndBadLinesNamed()
        {
            var output = NewFolder();
            var list = Path.Combine(output, "assets.txt");
            var log = new StringWriter();
            File.WriteAllText(list, "# later kinds\n\nspritesheet Grass 64x64 Default\nmapdata MapData MapData.xml\n");
            Assert.Equal(0, Builder.Build(list, output, log));
            Assert.Contains("assets.txt(3): warning: spritesheet Grass: not yet supported", log.ToString());

            File.WriteAllText(list, "sound Sound\\take_pack\npicture Map\n");
            Assert.Contains("assets.txt(2): error: picture Map: unknown kind",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
            File.WriteAllText(list, "texture white 4y2\n");
            Assert.Contains("assets.txt(1): error: texture white: a size",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
        }

        private static string GameAssetList([CallerFilePath] string testFile = null)
        {
            return Path.Combine(Path.GetDirectoryName(testFile), "../../001_DalvetraFarmFrenzy2/Content/assets.txt");
        }

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
