using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ContentBuilder;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Tests.Render;
using Xunit;
using Assert = Xunit.Assert;
using SoundEffect = CYVEREX.Framework.Audio.SoundEffect;
using XnaContentManager = Microsoft.Xna.Framework.Content.ContentManager;
using XnaSoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;
using XnaSpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;

namespace Tests.Screens
{
    // Needs a display and OpenAL: run under xvfb-run with ALSOFT_DRIVERS=null.
    public class BuiltContentTests
    {
        /// <summary>
        /// The dialogs between and in the levels load every asset they ask for from the content the game's build
        /// writes from assets.txt and MapData.xml, with the game's own strings: a missing asset or state throws.
        /// </summary>
        [Fact]
        public void EveryDialogOpensOnTheBuiltContent()
        {
            string output = Path.Combine(AppContext.BaseDirectory, "BuiltScreens");
            if (Directory.Exists(output))
            {
                Directory.Delete(output, true);
            }

            Builder.Build(AssetList(), output, TextWriter.Null);
            RenderHost.Run(render =>
            {
                using var content = new XnaContentManager(render.Game.Services, "BuiltScreens/" + Builder.ContentFolder);
                using var host = new ScreenHost(render, content.Load<MapData>(nameof(MapData)), owner => new Built(owner, render, content));
                Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.ResourceManager = Dalvetra.FarmFrenzy2.GlobalResources.ResourceManager;
                var player = host.Data.GameData.PlayerData;
                foreach (var level in host.Data.MapData.Levels.Take(3))
                {
                    player.CompletedLevels.Add(new CompletedLevelData { LevelId = level.Id, Result = CompletedLevelResult.Silver });
                }

                // The fourth level needs the car from the shop; the shop upgrades every building to its top.
                player.StarsCount = 1000000;
                host.Start();
                host.Show(new MapGameScreen(host.Container));
                host.Update();
                ScreenTests.Dismiss(host);
                ScreenTests.LevelButtons(host)[3].DoClick();
                host.Update();
                Assert.True(host.Find<Button>("DialogFade").ActualVisibility);
                host.Back();
                host.Tap(host.Find<Button>("-144771341"));
                for (int i = 0; i < 5; i++)
                {
                    host.Update();
                    host.Controls.OfType<Button>().Where(button => button.Name == "Upgrade" && button.ActualVisibility).ToList().ForEach(button => host.Tap(button));
                }

                Assert.Equal(3, player.BuildingUpgradeLevels.Single(level => level.BuildingType == UpgradeableBuildingType.Car).Level);
                ScreenTests.Dismiss(host);

                // The car's and the airplane's depots with every product and animal; the level's goals reached.
                var gameLevel = host.Show(new GameLevelScreen(host.Container, host.Data.MapData.Levels[3])).GameLevel;
                host.Update();
                ScreenTests.Dismiss(host);
                Enum.GetValues<AnimalType>().Where(type => !type.IsBearType()).ToList().ForEach(type => gameLevel.BuyAnimal(type, 0));
                Enum.GetValues<ProductType>().Skip(1).Concat(Enumerable.Repeat(ProductType.Plume, 5)).ToList().ForEach(gameLevel.Storehouse.Products.Add);
                Raise(gameLevel, nameof(GameLevel.ShowDepot));
                gameLevel.DepotPrice.Products.ToList().ForEach(item => item.DispatchAll());
                gameLevel.DepotPrice.Animals.ToList().ForEach(item => item.DispatchOne());
                host.Update();
                Assert.NotEqual(0, gameLevel.DepotPrice.TotalPrice);
                ScreenTests.Dismiss(host);
                Raise(gameLevel, nameof(GameLevel.ShowAirplaneDepot));
                gameLevel.AirplaneWarehouse.AvailableProducts.ToList().ForEach(item => item.Dispatch(1));
                host.Update();
                Assert.NotEqual(0, gameLevel.AirplaneWarehouse.TotalPrice);
                ScreenTests.Dismiss(host);

                // The result closes once its coins have gone to the bank, in five seconds.
                gameLevel.Money.Amount = 1000000;
                for (int i = 0; i < 200; i++)
                {
                    host.Update();
                }

                Assert.True(gameLevel.IsSuccess());
                ScreenTests.Dismiss(host);
                host.RunTo<MapGameScreen>();
            });
        }

        private static string AssetList([CallerFilePath] string testFile = null) =>
            Path.Combine(Path.GetDirectoryName(testFile), "../../001_DalvetraFarmFrenzy2/Content/assets.txt");

        // The level raises these when the car, storehouse or airplane is tapped.
        private static void Raise(GameLevel level, string name) =>
            ((EventHandler)typeof(GameLevel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level))(level, EventArgs.Empty);

        /// <summary>Serves the built assets: sheets with their textures, sounds, songs and fonts.</summary>
        private sealed class Built : IContentService
        {
            private readonly ScreenHost owner;
            private readonly RenderHost render;
            private readonly XnaContentManager content;

            public Built(ScreenHost owner, RenderHost render, XnaContentManager content) => (this.owner, this.render, this.content) = (owner, render, content);

            public T Load<T>(string assetName) where T : class
            {
                if (typeof(T) == typeof(SpriteSheet))
                {
                    var data = content.Load<SpriteSheetData>(assetName);
                    data.States.ToList().ForEach(state => render.Textures[state.ImageFileName] = content.Load<Texture2D>(state.ImageFileName));
                    return owner.Container.Resolve<SpriteSheet, SpriteSheetData>(data) as T;
                }

                if (typeof(T) == typeof(Sound) || typeof(T) == typeof(SoundEffect))
                {
                    var sound = new Sound(content.Load<XnaSoundEffect>(assetName), assetName, null);
                    return (typeof(T) == typeof(Sound) ? sound : (object)new SoundEffect(sound)) as T;
                }

                if (typeof(T) == typeof(Song))
                {
                    return content.Load<Song>(assetName) as T;
                }

                render.Textures[assetName] = content.Load<XnaSpriteFont>(assetName);
                return render.Container.Resolve<IContentService>().Load<T>(assetName);
            }
        }
    }
}
