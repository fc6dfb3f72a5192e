using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ContentBuilder;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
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
            // The game's whole list is built first; the second list adds a 4x2 texture to the same
            // output folder.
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
                // Nine characters, the é included, at 8 pixels each make 72 wide; the placeholder
                // font's line is 16 high.
                Assert.Equal(new Vector2(9 * 8, 16), font.MeasureString("Gold: 10\u00e9"));

                Assert.True(content.Load<SoundEffect>(@"Sound\take_pack").Duration > TimeSpan.Zero);

                var song = content.Load<Song>("Sound/DL_Background_Music");
                // Playing and stopping it checks that the player can open the built song, not only
                // that it loads.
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
                    // An asset's arguments are the frame size followed by one entry per state, so
                    // the state count is one less than the argument count.
                    Assert.Equal(sheet.Arguments.Count - 1, sprite.States.Count);
                    foreach (var state in sprite.States)
                    {
                        // Selecting and playing each state checks that the frames of every state
                        // resolve.
                        sprite.CurrentState = state;
                        sprite.PlayAnimation();
                    }
                }

                // The sheets the game names from its tables, with the states and frames the code selects there.
                foreach (var type in Enum.GetValues<AnimalType>().Where(type => type.IsBearType()))
                {
                    var bear = Sprite(AnimalCatalog.GetBearProperties(type).SpriteFileName);
                    Assert.Single(bear.States, state => state.Name == "down");
                    // Bear.InitializeVariables hit-tests the frame around its bottom centre, where the bear and its cage are drawn from.
                    Assert.All(bear.States, state => Assert.Equal(new Vector2(state.FrameWidth / 2, state.FrameHeight), state.Origin));
                    // Bear.SetCagedSpriteState
                    bear.CurrentStateName = "-144775391";
                    bear.CurrentAnimationFrame = 5;
                    foreach (var cage in BuildingProperties.CageProperties)
                    {
                        // A cage sheet is named by its sprite file name followed by the level
                        // number; producing buildings at 365 use the same rule.
                        var sprite = Sprite(cage.SpriteFileName + cage.Level);
                        sprite.CurrentStateName = type.ToString();
                        // Frames count from zero, so N clicks to build select frame N - 1.
                        sprite.CurrentAnimationFrame = cage.NumberOfClicksToBuild - 1;
                        // The cage must share the bear's origin, or the caged bear would be drawn
                        // away from its cage.
                        Assert.Equal(bear.CurrentState.Origin, sprite.CurrentState.Origin);
                    }
                }

                foreach (var building in BuildingProperties.ProducingBuildingProperties.Values.SelectMany(levels => levels))
                {
                    Sprite(building.SpriteFileName + building.Level).CurrentStateName = "Working";
                }

                foreach (var type in Enum.GetValues<UpgradeableBuildingType>())
                {
                    // Levels run from 0 up to and including the maximum, and each one needs its
                    // own icon sheet.
                    for (var level = 0; level <= type.GetMaximumLevel(); level++)
                    {
                        Sprite(BuildingUpgradeDialog.GetBuildingIcon(type, level)).CurrentStateName = "BuildingIconPlaceholder";
                    }
                }

                // Each kind of goal shows its icon sheet in the state named as the sheet; the money panel shows the unnamed one.
                var money = new MoneyGoal();
                foreach (LevelGoal goal in new LevelGoal[] { new AnimalGoal { AnimalType = AnimalType.Ostrich }, new ProductGoal { ProductType = ProductType.Cheese }, money })
                {
                    var icon = Sprite(goal.GoalIconName);
                    Assert.Contains(icon.States, state => state.Name == goal.GoalIconName);
                    icon.CurrentStateName = goal.GoalIconStateName;
                }

                Assert.Contains(Sprite(money.GoalIconName).States, state => state.Name == string.Empty);
            });
        }

        [Fact]
        public void BuiltMapDataLoadsThroughTheGameContentManagerIntoTheLevelsOfTheXml()
        {
            MapData map = BuiltMapData();

            // The map starts at "1_1" and each level links to the next, up to the one the trial locks.
            Assert.Equal(new[] { "1_1", "1_2", "1_3", "1_4", "1_5", "-144771456" }, map.Levels.Select(level => level.Id));
            // Flattening the links gives the level list without its first entry. So each level
            // links only to the one after it, and no level links to "1_1".
            Assert.Equal(map.Levels.Skip(1).Select(level => level.Id), map.Levels.SelectMany(level => level.NextLevelIdentifiers));
            var first = map.Levels[0];
            Assert.Equal(("Level_1_1", 120, 380, 250, 90, 180), (first.NameId, first.LevelPositionX, first.LevelPositionY, first.StartMoney, first.GoldTime, first.SilverTime));
            var animalGoal = Assert.IsType<AnimalGoalDescription>(first.Goals[0]);
            Assert.Equal((AnimalType.Chicken, 4), (animalGoal.AnimalType, animalGoal.Amount));
            var productGoal = Assert.IsType<ProductGoalDescription>(first.Goals[1]);
            Assert.Equal((ProductType.Egg, 6), (productGoal.ProductType, productGoal.Amount));
            Assert.Equal(8000, Assert.IsType<MoneyGoalDescription>(map.Levels[1].Goals[0]).Amount);

            var site = map.Levels[1].Buildings[1];
            Assert.Equal((ProducingBuildingType.SourCreamHouse, false, ProducingBuildingPlace.MiddleLeft, (ProducingBuildingType?)ProducingBuildingType.ButterHouse),
                (site.BuildingType, site.IsBuilt, site.Place, site.SecondaryBuildingType));
            var bear = map.Levels[1].BearAppearTimes.Single();
            // TimeInSeconds is compared as a TimeSpan: 45 is 45 seconds.
            Assert.Equal((AnimalType.Panda, TimeSpan.FromSeconds(45)), (bear.BearType, TimeSpan.FromSeconds(bear.TimeInSeconds)));
            var required = map.Levels[3].RequiredBuildings.Single();
            Assert.Equal((UpgradeableBuildingType.Car, 1), (required.BuildingType, required.Level));
            Assert.Equal(new[] { ProductType.Textile, ProductType.Hat }, map.Levels[3].AccessibleAirplaneProducts);

            // Every feature of a level is met somewhere: each producing animal, cats and dogs, each bear.
            Assert.Equal(new[] { AnimalType.Chicken, AnimalType.Cow, AnimalType.Pig, AnimalType.Cat, AnimalType.Dog, AnimalType.Ostrich },
                map.Levels.SelectMany(level => level.Animals).Distinct().OrderBy(type => type));
            Assert.Equal(new[] { AnimalType.Panda, AnimalType.BrownBear, AnimalType.Grizzly, AnimalType.WhiteBear },
                map.Levels.SelectMany(level => level.BearAppearTimes).Select(time => time.BearType).Distinct().OrderBy(type => type));

            // Pictures are shown from the start or by a level, and hidden by later levels; each is a built sprite sheet.
            Assert.Equal(new[] { "Fog", "OldBarn" }, map.InitiallyShownPictures.Select(picture => picture.Id));
            Assert.Equal(("NewBarn", "Map/NewBarn", 180, 250), map.Levels[1].PicturesToShow.Select(picture => (picture.Id, picture.AssetName, picture.PositionX, picture.PositionY)).Single());
            Assert.Equal(new[] { "OldBarn", "Fog" }, map.Levels.SelectMany(level => level.PictureIdentifiersToHide));
            var sheets = Asset.ReadList(GameAssetList()).Where(asset => asset.Kind == "spritesheet").Select(asset => asset.Name).ToList();
            Assert.All(map.InitiallyShownPictures.Concat(map.Levels.SelectMany(level => level.PicturesToShow)),
                picture => Assert.Contains(picture.AssetName, sheets));
        }

        [Fact]
        public void EveryLevelOfTheBuiltMapDataLoadsForAPlayerWithTheShopUpgradesTheMapAsksFor()
        {
            MapData map = BuiltMapData();
            Tests.Render.RenderHost.Run(render =>
            {
                using var host = new Tests.Screens.ScreenHost(render, map);
                foreach (LevelDescription level in map.Levels)
                {
                    foreach (var required in level.RequiredBuildings)
                    {
                        // The required levels pile up over the loop, so each level also sees the
                        // upgrades that earlier levels asked for.
                        host.Data.GameData.PlayerData.BuildingUpgradeLevels.Add(required);
                    }

                    var previous = host.Current;
                    // The next screen is shown before the previous one is disposed.
                    host.Show(new GameLevelScreen(host.Container, level));
                    previous?.Dispose();
                    // One update checks that the level can run a frame, not only be built.
                    host.Update();
                }
            });
        }

        private static MapData BuiltMapData()
        {
            // Each test builds into its own folder, so no test reads another's output.
            var output = Path.Combine(AppContext.BaseDirectory, "BuiltMap");
            Builder.Build(GameAssetList(), output, TextWriter.Null);
            using var content = new CYVEREX.Framework.Content.ContentManager(new GameServiceContainer(), "BuiltMap/" + Builder.ContentFolder);
            // Loaded by the name the list gives the asset on its mapdata line.
            return content.Load<MapData>(nameof(MapData));
        }

        [Fact]
        public void BadLinesAreNamed()
        {
            var output = NewFolder();
            var list = Path.Combine(output, "assets.txt");
            var log = new StringWriter();
            File.WriteAllText(Path.Combine(output, "Map.xml"), "<MapData><Levels><LevelDescription Id=\"1_1\"><Goals><Animal Type=\"Horse\" /></Goals></LevelDescription></Levels></MapData>");
            File.WriteAllText(list, "# the level data\n\nmapdata MapData Map.xml\n");
            // A bad line throws a FormatException that reads "file(line): error: kind name:
            // detail".
            var message = Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message;
            Assert.Contains("assets.txt(3): error: mapdata MapData: Map.xml: There is an error in XML document", message);
            Assert.Contains("'Horse' is not a valid value for AnimalType", message);

            File.WriteAllText(list, "sound Sound\\take_pack\npicture Map\n");
            // Only the second line, with its unknown kind, is named.
            Assert.Contains("assets.txt(2): error: picture Map: unknown kind",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
            // A size is written as width, 'x', then height; "4y2" is none.
            File.WriteAllText(list, "texture white 4y2\n");
            Assert.Contains("assets.txt(1): error: texture white: a size",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
            File.WriteAllText(list, "spritesheet Grass 64x48 Default Default:2\n");
            // The part before ':' is the state name, so "Default" and "Default:2" name the same
            // state.
            Assert.Contains("assets.txt(1): error: spritesheet Grass: state 'Default' is listed twice",
                Assert.Throws<FormatException>(() => Builder.Build(list, output, log)).Message);
        }

        /// <summary>
        /// CallerFilePath is the path of this source file when it was compiled, so the list is
        /// found from the source tree. Moving this file or the game folder breaks it.
        /// </summary>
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
