using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ContentBuilder;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using Assert = Xunit.Assert;
using IContentService = CYVEREX.Framework.Content.IContentService;
using SpriteSheet = CYVEREX.Framework.Render.Assets.SpriteSheet;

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
        public void EverySpriteSheetOfTheListLoadsThroughTheFactoryWithTheStatesTheCodeSelects()
        {
            var output = Path.Combine(AppContext.BaseDirectory, "BuiltSheets");
            Builder.Build(GameAssetList(), output, TextWriter.Null);
            var sheets = Asset.ReadList(GameAssetList()).Where(asset => asset.Kind == "spritesheet").ToList();

            Tests.Render.RenderHost.Run(host =>
            {
                // The host's content manager serves what is put in its table; fill it from the built files.
                using var content = new CYVEREX.Framework.Content.ContentManager(host.Game.Services, "BuiltSheets/" + Builder.ContentFolder);
                foreach (var sheet in sheets)
                {
                    var data = content.Load<SpriteSheetData>(sheet.Name);
                    host.Textures[sheet.Name] = data;
                    foreach (var state in data.States)
                    {
                        host.Textures[state.ImageFileName] = content.Load<Texture2D>(state.ImageFileName);
                    }
                }

                var contentService = host.Container.Resolve<IContentService>();
                ImageSprite Sprite(string name) => host.Container.Resolve<ImageSprite, SpriteSheet>(contentService.Load<SpriteSheet>(name));
                foreach (var sheet in sheets)
                {
                    var sprite = Sprite(sheet.Name);
                    Assert.Equal(sheet.Arguments.Count - 1, sprite.States.Count);
                    foreach (var state in sprite.States)
                    {
                        sprite.CurrentStateName = state.Name;
                        sprite.PlayAnimation();
                    }
                }

                // A bear: each heading of AnimalBase, and its caged state shown at frame 5.
                var bear = Sprite("Bear_Grizzly");
                Assert.Single(bear.States, state => state.Name == "down");
                bear.CurrentStateName = "-144775391";
                bear.CurrentAnimationFrame = 5;
                // A cage of level 0 takes five taps, one frame each, for every bear type.
                var cage = Sprite("-1447734180");
                cage.CurrentStateName = "WhiteBear";
                cage.CurrentAnimationFrame = 4;
                // The goal icon of an animal goal is the state named as its sheet.
                Assert.Contains(Sprite("icon_cow").States, state => state.Name == "icon_cow");
                Assert.Equal(new Point(800, 480), new Point(Sprite("-144774040").CurrentState.FrameWidth, Sprite("-144774040").CurrentState.FrameHeight));
                Assert.Contains(Sprite("-144773725").States, state => state.Name == "Button");
                Assert.Contains(Sprite("-144775487").States, state => state.Name == "Gauge");
            });
        }

        [Fact]
        public void LaterKindsAreReportedAndBadLinesNamed()
        {
            var output = NewFolder();
            var list = Path.Combine(output, "assets.txt");
            var log = new StringWriter();
            File.WriteAllText(list, "# later kinds\n\nmapdata MapData MapData.xml\n");
            Assert.Equal(0, Builder.Build(list, output, log));
            Assert.Contains("assets.txt(3): warning: mapdata MapData: not yet supported", log.ToString());

            File.WriteAllText(list, "sound Sound\\take_pack\npicture Map\n");
            Assert.Contains("assets.txt(2): error: picture Map: unknown kind",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
            File.WriteAllText(list, "texture white 4y2\n");
            Assert.Contains("assets.txt(1): error: texture white: a size",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
            File.WriteAllText(list, "spritesheet Grass 64x48 Default Default:2\n");
            Assert.Contains("assets.txt(1): error: spritesheet Grass: state 'Default' is listed twice",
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
