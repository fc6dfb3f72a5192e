using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Tests.Render;
using Tests.UI;
using SoundEffect = CYVEREX.Framework.Audio.SoundEffect;
using XnaSoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;
using XnaSpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;

namespace Tests.Level
{
    /// <summary>
    /// A level joined as GameLevelScreen and GameHudTemplate2 join it: given its description and the
    /// player's data through SetValue, started, its meadow, buildings and sounds built as the HUD
    /// builds them, its taps routed from the touch panel to HandleInput, and driven by Update with
    /// 30 frames a second of game time. Missing art is a plain placeholder of the kind asked for.
    /// </summary>
    internal sealed class LevelHost : IDisposable
    {
        /// <summary>
        /// One frame is 1/30 of a second, about 33 ms of game time. Run adds it to Time before each
        /// Level.Update, so one second of Run makes 30 updates.
        /// </summary>
        private static readonly TimeSpan Frame = TimeSpan.FromSeconds(1.0 / 30);

        public readonly InstanceContainer Container = new InstanceContainer();
        public readonly UiScene Scene;
        public readonly SavedGame Data;
        public GameLevel Level;
        public TimeSpan Time;

        private readonly List<IDisposable> views = new List<IDisposable>();
        private readonly AudioComponent audio;

        public LevelHost(RenderHost host, SavedGame data = null)
        {
            // Without given data, the host starts from empty player data and no saved level.
            Data = data ?? new SavedGame();
            Scene = new UiScene(host);
            // This one blank 240x40 texture backs every state of every placeholder sheet: six
            // frames, each 40 pixels wide, in one row.
            host.MakeTexture("level-cells", 240, new Color[240 * 40]);
            // Services not registered here are looked up in the render host's container.
            Container.AddChildInstanceResolver(host.Container);
            // Content asked for through this container comes from the placeholders, which hand
            // textures and fonts on to the render host's content service.
            Container.RegisterType<IContentService>(r => new PlaceholderContent(host, Container), true);
            audio = new AudioComponent(host.Game, Container);
            // Effects without a category of their own go to this default category.
            var effects = new SoundEffectCategory("SoundEffects");
            audio.SoundEffectCategories.Add(effects);
            audio.SoundEffectCategories.SetDefaultCategory(effects.Name);
            // The popup tracker reads the same player data that Start gives the level.
            Container.RegisterType(r => new HelpPopupTracker { PlayerData = Data.GameData.PlayerData }, true);
            // Saves and loads go to Data, so a test can save a level and start it again from what
            // was saved.
            Container.RegisterType<IGameDataManager>(r => Data, true);
            // As Game.RegisterTemplates maps the meadow's creatures and the building sites to templates.
            Container.RegisterType<ITemplate, GameObjectModel>((r, model) => model switch
            {
                Cat cat => new CatTemplate { Animal = cat },
                Bear bear => new BearTemplate { Animal = bear },
                AnimalBase animal => new AnimalTemplate { Animal = animal },
                ProducingBuildingSite site => new ProducingBuildingSiteTemplate { Model = site },
                _ => throw new InvalidOperationException(model.GetType().Name)
            });
        }

        /// <summary>Starts a new level from the description, or the given level as loaded.</summary>
        public GameLevel Start(LevelDescription description, GameLevel loaded = null)
        {
            // A loaded level is given the description, the data and the resolver again before
            // GameStart, just as a new one is.
            Level = loaded ?? new GameLevel();
            Level.SetValue(description);
            Level.SetValue(Data.GameData.PlayerData);
            Level.SetValue(Data.GameData);
            Level.SetValue<IInstanceResolver>(Container);
            Level.GameStart();
            // Time starts from the level's playtime, so a loaded level goes on from where it was
            // saved. Run measures its end from here.
            Time = Level.Playtime;

            var root = Scene.Root;
            // All the level's sounds are children of this one emitter, which sits on the scene
            // root.
            var emitter = Container.Resolve<SoundEmitter>();
            root.Functionalities.Add(emitter);
            Level.CommonSound = emitter;
            Level.WaterSound = Effect(emitter, @"Sound\splash_water");
            Level.GrowPackSound = Effect(emitter, @"Sound\take_pack");

            var meadow = new MeadowTemplate();
            meadow.SetMeadow(Level.Meadow);
            // Add puts each view under the root and into views, so Close disposes it.
            Add(meadow.Build(Container));
            var storehouse = new StorehouseGameObject { GameLevel = Level };
            storehouse.SetBuilding(Level.Storehouse);
            Add(storehouse.Build(Container));
            var well = new WellBuildingTemplate();
            well.SetBuilding(Level.Well);
            well.SetGameLevel(Level);
            Add(well.Build(Container));
            var car = new CarSoundTemplate();
            car.SetBuilding(Level.Car);
            Add(car.Build(Container));
            var airplane = new AirplaneTemplate();
            airplane.SetBuilding(Level.Airplane);
            Add(airplane.Build(Container));
            // The selector is not a child of the root. It goes into views only, so Close still
            // disposes it.
            views.Add(new TemplateSelector<ProducingBuildingSite>(root, Container) { ItemsSource = Level.ProducingBuildings });

            // Input commands that reach the root, such as taps from Scene.Tap, go to
            // Level.HandleInput.
            root.SetCommandHandlers<InputGesture>(UICommands.InputCommand, Level.HandleInput);
            Level.ResumeLevel(false);
            // The scene is updated once before a test taps, so the views are already laid out.
            Scene.Update();
            return Level;
        }

        /// <summary>Runs the level for the duration, or until the condition holds; the playtime reached.</summary>
        public TimeSpan Run(TimeSpan duration, Func<bool> until = null)
        {
            // Run stops at the first whole frame that reaches end. For example, 50 ms runs two
            // frames and ends about 67 ms after the start.
            TimeSpan end = Time + duration;
            // The condition is checked before each frame, so a condition that already holds runs
            // no frame at all.
            while (Time < end && (until == null || !until()))
            {
                Time += Frame;
                Level.Update(new GameTime(Time, Frame));
            }

            return Level.Playtime;
        }

        public void Tap(Vector2 position) => Scene.Tap(position.X, position.Y);

        /// <summary>Saves the level through the game data manager, as the game does on leaving, and drops it.</summary>
        public void SaveAndClose()
        {
            // The save must come before Close, which disposes the level and sets Level to null.
            Level.SaveGameState();
            Close();
        }

        public void Dispose()
        {
            Close();
            audio.Dispose();
            Scene.Dispose();
        }

        private void Close()
        {
            // The views are disposed before the root is emptied and the level is disposed. Level
            // is null afterwards until the next Start.
            foreach (var view in views)
            {
                view.Dispose();
            }

            views.Clear();
            Scene.Root.Children.Clear();
            Scene.Root.Functionalities.Clear();
            ((IDisposable)Level)?.Dispose();
            Level = null;
        }

        private void Add(CYVEREX.Framework.Hierarchy.GameObject view)
        {
            Scene.Root.Children.Add(view);
            views.Add(view);
        }

        private SoundEffect Effect(SoundEmitter emitter, string name)
        {
            // Each effect plays once per play.
            var effect = new SoundEffect(Container.Resolve<IContentService>().Load<Sound>(name)) { IsLooped = false };
            emitter.Children.Add(effect);
            return effect;
        }

        /// <summary>
        /// Serves every asset the level asks for: sprite sheets with every state the code selects, silent sounds and
        /// box-glyph fonts.
        /// </summary>
        private sealed class PlaceholderContent : IContentService
        {
            /// <summary>
            /// Every placeholder sheet has all of these states, so any state the code selects by
            /// name exists. Distinct keeps a name that appears in more than one source from being
            /// added twice.
            /// </summary>
            private static readonly string[] StateNames = new[]
                {
                    "down", "right", "rightup", "up", "leftup", "leftleft", "leftdown", "rightrightdown", "icon", "Attack",
                    "Idle", "Working", "Normal", "Down", "Hover", "Disabled", "Empty", "Shadow", "UniversalBuilding", "Gauge",
                    "-144775391"
                }
                .Concat(Enum.GetNames(typeof(AnimalType)))
                .Concat(Enum.GetNames(typeof(Dalvetra.FarmFrenzy2.Gameplay.Products.ProductType)).Select(x => "Fill" + x))
                .Distinct()
                .ToArray();

            private readonly RenderHost host;
            private readonly IInstanceResolver resolver;

            public PlaceholderContent(RenderHost host, IInstanceResolver resolver)
            {
                this.host = host;
                this.resolver = resolver;
            }

            public T Load<T>(string assetName) where T : class
            {
                if (typeof(T) == typeof(SpriteSheet))
                {
                    // Sheets are made through the resolver, from data, as real sheets would be.
                    return resolver.Resolve<SpriteSheet, SpriteSheetData>(Sheet()) as T;
                }

                if (typeof(T) == typeof(Sound))
                {
                    // 2205 samples of 16-bit mono at 22050 Hz make 4410 bytes, a tenth of a second
                    // of silence.
                    return new Sound(new XnaSoundEffect(new byte[2205 * 2], 22050, AudioChannels.Mono), assetName, null) as T;
                }

                if (typeof(T) == typeof(SoundEffect))
                {
                    // Each effect wraps a new placeholder sound with the same name.
                    return new SoundEffect(Load<Sound>(assetName)) as T;
                }

                // Any other asset is treated as a font. A name the host lacks gets a box-glyph
                // font, while textures made by MakeTexture keep their own image.
                if (!host.Textures.ContainsKey(assetName))
                {
                    host.Textures[assetName] = Font();
                }

                return host.Container.Resolve<IContentService>().Load<T>(assetName);
            }

            private static SpriteSheetData Sheet()
            {
                var sheet = new SpriteSheetData { DefaultStateName = "down" };
                foreach (string state in StateNames)
                {
                    sheet.States.Add(new SpriteStateData
                    {
                        Name = state, ImageFileName = "level-cells", SourceRectangle = new Rectangle(0, 0, 240, 40),
                        NumberOfFramesPerRow = 6, NumberOfRows = 1, StartFrame = 0, EndFrame = 5, AnimationDuration = 0.5f
                    });
                }

                return sheet;
            }

            private XnaSpriteFont Font()
            {
                // The printable ASCII characters 32 to 126, 95 in all. Each glyph is a 6x12 box
                // with an advance of 6 and no kerning, line spacing is 12, and '?' stands in for
                // any other character.
                var chars = Enumerable.Range(32, 95).Select(c => (char)c).ToList();
                var boxes = chars.ConvertAll(c => new Rectangle(0, 0, 6, 12));
                // All the glyphs share one 6x12 texture. Each new font remakes it under the same
                // name.
                return new XnaSpriteFont(host.MakeTexture("level-glyphs", 6, new Color[6 * 12]), boxes, boxes, chars, 12, 0,
                    chars.ConvertAll(c => new Vector3(0, 6, 0)), '?');
            }
        }
    }

    /// <summary>
    /// The game data manager of the tests: the player's data in memory, and the level saved and loaded through
    /// 002's GameLevelSerializer as GameDataManager does.
    /// </summary>
    internal sealed class SavedGame : IGameDataManager
    {
        /// <summary>
        /// This stays null until a level is saved, and CurrentPlayerGameStateExists reads it.
        /// </summary>
        private byte[] savedLevel;

        public GameData GameData { get; } = new GameData { PlayerData = new PlayerData() };

        /// <summary>
        /// Each read returns a new empty map.
        /// </summary>
        public MapData MapData => new MapData();

        /// <summary>
        /// Counts the calls to SaveGameData, for tests to check.
        /// </summary>
        public int GameDataSaves { get; private set; }

        public bool CurrentPlayerGameStateExists() => savedLevel != null;

        public void DeleteCurrentPlayerGameState() => savedLevel = null;

        public GameLevel LoadCurrentPlayerGameState()
        {
            // Only call this after a save: with savedLevel null, the MemoryStream constructor
            // throws.
            using (var reader = new BinaryReader(new MemoryStream(savedLevel)))
            {
                return GameLevelSerializer.Deserialize(reader);
            }
        }

        public void SaveCurrentPlayerGameState(GameLevel gameLevel)
        {
            var stream = new MemoryStream();
            // Disposing the writer flushes it into the stream. MemoryStream.ToArray still works
            // after the stream is closed.
            using (var writer = new BinaryWriter(stream))
            {
                GameLevelSerializer.Serialize(gameLevel, writer);
            }

            savedLevel = stream.ToArray();
        }

        public void SaveGameData() => GameDataSaves++;

        public void UpdateApplicationIdleDetectionMode()
        {
        }

        public void SetApplicationIdleDetectionMode(bool runUnderALockedScreen)
        {
        }

        public void ClearPlayerData() => GameData.PlayerData.Clear();
    }
}
