using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using CYVEREX.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Leaderboard;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Level.Depot;
using Dalvetra.FarmFrenzy2.Gameplay.MainMenu;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using Microsoft.Xna.Framework;
using GamerServicesComponent = Microsoft.Xna.Framework.GamerServices.GamerServicesComponent;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Tests.Render;
using Assert = Xunit.Assert;
using GlobalResources = Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources;
using SoundEffect = CYVEREX.Framework.Audio.SoundEffect;
using XnaSoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;
using XnaSpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;

namespace Tests.Screens
{
    /// <summary>
    /// The screens joined as 001 Game.cs joins them: its container's services, templates and input mappings,
    /// the loading screen between every two screens, and one frame as Game.Update runs it (change of screen,
    /// the screen's update, the scene's update command, then the input). Outside code stands in where the game
    /// has it from the machine: the player's data in memory, the guide's answers chosen by the test, the logo's
    /// tap, the touch panel and gamepad fed with the states a test gives, placeholder art.
    /// </summary>
    internal sealed class ScreenHost : IDisposable
    {
        private static readonly TimeSpan Frame = TimeSpan.FromSeconds(1.0 / 30);

        public readonly InstanceContainer Container = new InstanceContainer();
        public readonly Data Data;
        public readonly Guide Guide = new Guide();
        /// <summary>
        /// A test sets Tapped to tap the logo.
        /// </summary>
        public readonly TapMonitor SkipLogo = new TapMonitor();
        /// <summary>
        /// Every asset name asked for, in order and with repeats.
        /// </summary>
        public readonly List<string> Loaded = new List<string>();
        public GameScreen Current;
        public LoadGameScreen Loader;
        public bool Exited;

        private readonly PlayerInputSlot slot = new PlayerInputSlot(PlayerIndex.One);
        private readonly TouchPanelDevice touchPanel = new TouchPanelDevice(PlayerIndex.One);
        private readonly GamepadDevice gamepad = new GamepadDevice(PlayerIndex.One);
        private readonly AudioComponent audio;
        private readonly RenderHost host;
        private TimeSpan time;
        private bool ended;

        public ScreenHost(RenderHost host, MapData mapData)
        {
            this.host = host;
            Data = new Data(mapData);
            // Every string reads as its key, so a test finds text by key regardless of culture.
            GlobalResources.ResourceManager = new KeyNames();
            GlobalResources.Culture = CultureInfo.InvariantCulture;
            // RegisteredCommands is static and shared by every host in the process. Adding the
            // command only when it is absent keeps a second host from adding it twice.
            if (!CommandManager.RegisteredCommands.Contains(UICommands.InputCommand))
            {
                CommandManager.RegisteredCommands.Add(UICommands.InputCommand);
            }

            // This one blank 240x40 texture backs every state of every screen sheet.
            host.MakeTexture("screen-cells", 240, new Color[240 * 40]);
            Container.AddChildInstanceResolver(host.Container);
            Container.RegisterType<IContentService>(r => new Placeholders(this), true);

            // Input as Game.InitializeInput maps it: Back, taps and drags are the UI's input command.
            var configuration = new InputCommandMappingCollection();
            var back = new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress);
            // The factory returns the same gesture every time, so the command sees the gesture the
            // slot updated.
            configuration.AddMapping(back, UICommands.InputCommand, () => back);
            var tap = new TouchLocationGesture();
            configuration.AddMapping(tap, UICommands.InputCommand, () => tap);
            slot.AddDevice(gamepad);
            slot.AddDevice(touchPanel);
            slot.AddInputConfiguration(PlayerIndex.One, configuration);
            // One slot holds both devices for player one, and Input passes its calls to that slot.
            Container.RegisterType<IInputManager>(r => new Input(slot), true);

            // No more than four sounds play at once, and no more than two instances of one sound.
            audio = new AudioComponent(host.Game, Container) { MaximumSoundInstancesCount = 4, MaximumInstancesPerSound = 2 };
            var effects = new SoundEffectCategory("SoundEffects");
            audio.SoundEffectCategories.Add(effects);
            audio.SoundEffectCategories.SetDefaultCategory(effects.Name);

            RegisterTemplates();

            // The services, in the order Game's constructor makes them.
            Container.RegisterType<IGuideHelper>(r => Guide, true);
            var leaderboardProvider = new LiveLeaderboardDataProvider();
            var achievementProvider = new LiveAchievementDataProvider();
            var gamerWatcher = new SignedInGamerWatcher();
            Container.RegisterType(r => gamerWatcher, true);
            Container.RegisterType<IGameDataManager>(r => Data, true);
            Container.RegisterType<IBusinessIntelligence>(r => Data, true);
            var musicPlayer = new BackgroundMusicPlayer(Container);
            Container.RegisterType(r => musicPlayer, true);
            var popupTracker = new HelpPopupTracker { PlayerData = Data.GameData.PlayerData };
            Container.RegisterType(r => popupTracker, true);
            var achievementService = new AchievementService(Data, achievementProvider, gamerWatcher, Guide, Data);
            Container.RegisterType(r => achievementService, true);
            var achievementTracker = new AchievementTracker(achievementService) { PlayerData = Data.GameData.PlayerData };
            Container.RegisterType(r => achievementTracker, true);
            var leaderboardService = new LeaderboardService(10, leaderboardProvider, gamerWatcher, Guide);
            Container.RegisterType(r => leaderboardService, true);
            // Initialize comes after every service is registered and made.
            achievementService.Initialize();

            // Gamer services start on the game's first update and sign the local gamer in.
            new GamerServicesComponent(host.Game).Update(new GameTime());
        }

        /// <summary>Starts the game at the loading screen, with the main menu next, as Game.LoadContent does.</summary>
        public void Start()
        {
            Loader = new LoadGameScreen(Container, SkipLogo);
            Loader.Initialize();
            Loader.LoadContent();
            // The main menu is set after LoadContent, as the screen the logo leads to.
            Loader.NextScreen = new MainMenuGameScreen(Container);
            SetGameState(Loader);
        }

        /// <summary>Shows a screen as the current one, loaded as the loading screen loads it.</summary>
        public T Show<T>(T screen) where T : GameScreen
        {
            // Show skips the loading screen and makes the screen current straight away.
            screen.Initialize();
            screen.LoadContent();
            SetGameState(screen);
            return screen;
        }

        /// <summary>Runs frames until the screen of the type is the current one (and has run a frame).</summary>
        public T RunTo<T>(int frames = 400) where T : GameScreen
        {
            // The loop stops once the current screen is a T that has not ended. The extra Update
            // gives it a frame, and if the frames run out, IsType fails.
            for (int i = 0; i < frames && !(Current is T && !ended); i++)
            {
                Update();
            }

            Update();
            return Assert.IsType<T>(Current);
        }

        public void Update(TimeSpan? elapsed = null)
        {
            // A screen that ended is changed at the start of the next frame. When the game exits,
            // that frame does nothing more.
            if (ended)
            {
                ended = false;
                ChangeGameScreen();
                if (Exited)
                {
                    return;
                }
            }

            // An elapsed value given by the test replaces one frame for this update only.
            time += elapsed ?? Frame;
            var gameTime = new GameTime(time, elapsed ?? Frame);
            Current.Update(gameTime);
            GameCommands.UpdateCommand.Execute(Current.Scene, gameTime);
            // Input comes last, so a touch set before Update acts after the screen's own update in
            // that frame.
            slot.Update(gameTime);
        }

        /// <summary>Taps the touch panel at the point, one frame pressed and one released.</summary>
        public void Tap(Vector2 point)
        {
            // Each state goes through a frame of its own, so the tap gesture sees a press and a
            // release.
            Touch(TouchLocationState.Pressed, point);
            Touch(TouchLocationState.Released, point);
        }

        /// <summary>Taps the middle of the control as it is laid out.</summary>
        public void Tap(Control control, Vector2 offset = default)
        {
            // The tap lands on the scaled middle. For example, a control at (100, 50), 80x40 at
            // scale 1, is tapped at (140, 70).
            Tap(control.ActualPosition + control.ActualSize * control.Scale / 2 + offset);
        }

        public void Back()
        {
            // Back is held for one frame and released the next, so the key-press gesture sees it
            // once.
            foreach (var buttons in new[] { Buttons.Back, (Buttons)0 })
            {
                // CurrentState is set through reflection, so the device reads the given buttons as
                // its state.
                typeof(GamepadDevice).GetProperty("CurrentState").SetValue(gamepad,
                    new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad()));
                Update();
            }
        }

        /// <summary>The controls of the current screen, depth first.</summary>
        public IEnumerable<Control> Controls => Descendants(Current.Scene);

        /// <summary>
        /// First throws when no control of this type has that name.
        /// </summary>
        public T Find<T>(string name) where T : Control => Controls.OfType<T>().First(c => c.Name == name);

        public void Dispose()
        {
            // Current must be set, by Start or Show, before Dispose.
            host.Scenes.Scenes.Remove(Current.Scene);
            Current?.Dispose();
            Loader?.Dispose();
            audio.Dispose();
        }

        private static IEnumerable<Control> Descendants(GameEntity entity)
        {
            // Every entity is taken as a GameObject for its children.
            foreach (var child in ((GameObject)entity).Children)
            {
                if (child is Control control)
                {
                    yield return control;
                }

                // The walk also goes into children that are not controls, so controls under plain
                // objects are found.
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        // MonoGame offers no public way to feed its touch panel, so the device gets the state its own update
        // would have read.
        private void Touch(TouchLocationState state, Vector2 point)
        {
            // Pressed and released share id 1, so they read as one touch.
            var touches = new TouchCollection(new[] { new TouchLocation(1, state, point) });
            typeof(TouchPanelDevice).GetMethod("SetTouchState", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(touchPanel, new object[] { touches });
            foreach (var axisState in touchPanel.AxisStates.Values)
            {
                // The axis states take in the new touch before the frame runs.
                axisState.UpdateState(new GameTime(time, Frame));
            }

            Update();
        }

        // As Game.ChangeGameScreen and Game.SetGameState.
        private void ChangeGameScreen()
        {
            GameScreen next = Current.GetNextGameState();
            if (next == null)
            {
                // A null next screen means the game exits, and Update stops from here on.
                Exited = true;
            }
            else if (ReferenceEquals(Current, Loader))
            {
                // When leaving the loading screen, the next screen comes straight in. Any other
                // change goes through the loader, which is told both ends.
                SetGameState(next);
            }
            else
            {
                Loader.PreviousScreen = Current;
                Loader.NextScreen = next;
                SetGameState(Loader);
            }
        }

        private void SetGameState(GameScreen screen)
        {
            // The new scene is added before the old one is removed, and Ended is watched only on
            // the current screen.
            screen.Ended += OnEnded;
            host.Scenes.Scenes.Add(screen.Scene);
            if (Current != null)
            {
                Current.Ended -= OnEnded;
                host.Scenes.Scenes.Remove(Current.Scene);
            }

            Current = screen;
            // Start runs after Current is set, so an Ended raised in Start is counted.
            screen.Start();
        }

        private void OnEnded(object sender, EventArgs e) => ended = true;

        // As Game.RegisterTemplates.
        private void RegisterTemplates()
        {
            // The first matching arm wins, so Cat and Bear must stay above AnimalBase. The
            // airplane depot's types share names with the others, so they are named in full.
            Container.RegisterType<ITemplate, GameObjectModel>((resolver, model) => model switch
            {
                Cat cat => new CatTemplate { Animal = cat },
                Bear bear => new BearTemplate { Animal = bear },
                AnimalBase animal => new AnimalTemplate { Animal = animal },
                AnimalItem animalItem => new AnimalItemTemplate { AnimalItem = animalItem },
                ProductItem productItem => new ProductItemTemplate { ProductItem = productItem },
                Box box => new BoxTemplate { Box = box },
                Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.Box box => new Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.BoxTemplate { Box = box },
                Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.ProductItem item => new Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.ProductItemTemplate { ProductItem = item },
                ProducingBuildingSite site => new ProducingBuildingSiteTemplate { Model = site },
                LeaderboardEntry entry => new LeaderboardEntryTemplate { Model = entry },
                _ => throw new InvalidOperationException("The template for the specified model was not registered.")
            });
        }

        /// <summary>The game's strings: every key reads as its own name.</summary>
        private sealed class KeyNames : ResourceManager
        {
            public override string GetString(string name) => name;

            public override string GetString(string name, CultureInfo culture) => name;
        }

        private sealed class Input : IInputManager
        {
            private readonly PlayerInputSlot slot;

            public Input(PlayerInputSlot slot) => this.slot = slot;

            /// <summary>
            /// The player index is dropped, since the one slot is player one.
            /// </summary>
            public void AddInputConfiguration(PlayerIndex playerIndex, object id, InputCommandMappingCollection mappings) => slot.AddInputConfiguration(id, mappings);

            public void AddInputListener(PlayerIndex playerIndex, object id, GameEntity entity) => slot.AddInputListener(id, entity);

            public void RemoveInputConfiguration(PlayerIndex playerIndex, object id) => slot.RemoveInputConfiguration(id);

            public void RemoveInputListener(PlayerIndex playerIndex, object id, GameEntity entity) => slot.RemoveInputListener(id, entity);
        }

        /// <summary>
        /// Serves every asset the screens ask for, and notes its name: sprite sheets with every state the code
        /// selects, silent sounds and songs, box-glyph fonts.
        /// </summary>
        private sealed class Placeholders : IContentService
        {
            /// <summary>
            /// string.Empty is the state a goal with no name selects.
            /// </summary>
            private static readonly string[] StateNames = new[]
                {
                    "Default", string.Empty, "Normal", "Over", "Pressed", "Hover", "Down", "Disabled", "On", "Off", "icon", "Empty", "Shadow",
                    "UniversalBuilding", "UIPackFrame", "down", "right", "rightup", "up", "leftup", "leftleft", "leftdown",
                    "rightrightdown", "Attack", "Idle", "Working", "BuildingIconPlaceholder", "Button", "Gauge", "Checked", "Unchecked",
                    "-144775391", "-144769697", "-144769367", "-144775550", "-144773636", "-144775273", "-144775225", "-144771174", "-144775505"
                }
                .Concat(Enum.GetNames(typeof(AnimalType)))
                .Concat(Enum.GetNames(typeof(Dalvetra.FarmFrenzy2.Gameplay.Products.ProductType)).Select(x => "Fill" + x))
                .Distinct()
                .ToArray();

            private readonly ScreenHost owner;

            public Placeholders(ScreenHost owner) => this.owner = owner;

            public T Load<T>(string assetName) where T : class
            {
                // The name is noted before the type check, so every load is listed, fonts and
                // textures too.
                owner.Loaded.Add(assetName);
                if (typeof(T) == typeof(SpriteSheet))
                {
                    return owner.Container.Resolve<SpriteSheet, SpriteSheetData>(Sheet(assetName)) as T;
                }

                if (typeof(T) == typeof(Sound))
                {
                    return new Sound(new XnaSoundEffect(new byte[2205 * 2], 22050, AudioChannels.Mono), assetName, null) as T;
                }

                if (typeof(T) == typeof(SoundEffect))
                {
                    return new SoundEffect(Load<Sound>(assetName)) as T;
                }

                if (typeof(T) == typeof(Song))
                {
                    // A song needs a real file. Every name plays the same silent file.
                    return Song.FromUri(assetName, new Uri(Silence(), UriKind.Absolute)) as T;
                }

                if (!owner.host.Textures.ContainsKey(assetName))
                {
                    owner.host.Textures[assetName] = Font();
                }

                return owner.host.Container.Resolve<IContentService>().Load<T>(assetName);
            }

            private static string Silence()
            {
                // The search walks up from the base directory until a folder holds the content's
                // silence.ogg, and throws if none does.
                for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
                {
                    var file = Path.Combine(folder.FullName, "001_DalvetraFarmFrenzy2", "Content", "silence.ogg");
                    if (File.Exists(file))
                    {
                        return file;
                    }
                }

                throw new FileNotFoundException("silence.ogg");
            }

            /// <summary>A goal's icon is the state of its own name in its sheet (or of no name), so every sheet has those too.</summary>
            private static SpriteSheetData Sheet(string name)
            {
                var sheet = new SpriteSheetData { DefaultStateName = "Default" };
                // The asset's own name is added, and Distinct keeps a name already in the list
                // from repeating.
                foreach (string state in StateNames.Append(name).Distinct())
                {
                    sheet.States.Add(new SpriteStateData
                    {
                        Name = state, ImageFileName = "screen-cells", SourceRectangle = new Rectangle(0, 0, 240, 40),
                        NumberOfFramesPerRow = 6, NumberOfRows = 1, StartFrame = 0, EndFrame = 5, AnimationDuration = 0.5f
                    });
                }

                return sheet;
            }

            private XnaSpriteFont Font()
            {
                var chars = Enumerable.Range(32, 95).Select(c => (char)c).ToList();
                var boxes = chars.ConvertAll(c => new Rectangle(0, 0, 6, 12));
                // All the glyphs share one 6x12 texture, remade under the same name for each font.
                return new XnaSpriteFont(owner.host.MakeTexture("screen-glyphs", 6, new Color[6 * 12]), boxes, boxes, chars, 12, 0,
                    chars.ConvertAll(c => new Vector3(0, 6, 0)), '?');
            }
        }
    }

    /// <summary>The logo's tap, as the test gives it.</summary>
    internal sealed class TapMonitor : InputGestureMonitor
    {
        public bool Tapped;

        public TapMonitor() : base(new TouchGesture(GestureType.Tap))
        {
        }

        /// <summary>
        /// IsExecuted follows Tapped on every update, so the tap holds until the test clears it.
        /// </summary>
        public override void Update(GameTime gameTime) => IsExecuted = Tapped;
    }

    /// <summary>The guide, whose message boxes get the button the test chooses (null: closed without one).</summary>
    internal sealed class Guide : IGuideHelper
    {
        public int? Answer;
        public readonly List<string> Shown = new List<string>();

        /// <summary>
        /// The guide never reports itself visible.
        /// </summary>
        public bool IsVisible => false;

        public void ShowMarketplace() => Shown.Add("Marketplace");

        public void ShowMessageBox(string title, string text, IEnumerable<string> buttons) => ShowMessageBox(title, text, buttons, null, 0, 0, null);

        public void ShowMessageBox(string title, string text, IEnumerable<string> buttons, ShowMessageBoxCallback callback) =>
            ShowMessageBox(title, text, buttons, callback, 0, 0, null);

        public void ShowMessageBox(string title, string text, IEnumerable<string> buttons, ShowMessageBoxCallback callback,
            Microsoft.Xna.Framework.GamerServices.MessageBoxIcon icon) => ShowMessageBox(title, text, buttons, callback, icon, 0, null);

        public void ShowMessageBox(string title, string text, IEnumerable<string> buttons, ShowMessageBoxCallback callback,
            Microsoft.Xna.Framework.GamerServices.MessageBoxIcon icon, int focusButton) => ShowMessageBox(title, text, buttons, callback, icon, focusButton, null);

        public void ShowMessageBox(string title, string text, IEnumerable<string> buttons, ShowMessageBoxCallback callback,
            Microsoft.Xna.Framework.GamerServices.MessageBoxIcon icon, int focusButton, object state)
        {
            Shown.Add(title);
            // The callback runs at once, inside the call, with the chosen answer and the caller's
            // state. Without a callback, only the title is noted.
            callback?.Invoke(Answer, state);
        }

        /// <summary>
        /// The title-update callback is never run.
        /// </summary>
        public void ShowTitleUpdateMessageBox(Action callback) => Shown.Add("TitleUpdate");
    }

    /// <summary>The player's data and the map in memory, as GameDataManager holds them (with the locked-screen choice); business events are dropped.</summary>
    internal sealed class Data : IGameDataManager, IBusinessIntelligence
    {
        public Data(MapData mapData) => MapData = mapData;

        public GameData GameData { get; } = new GameData { PlayerData = new PlayerData() };

        public MapData MapData { get; }

        /// <summary>
        /// There is never a saved level, and loading gives null.
        /// </summary>
        public bool CurrentPlayerGameStateExists() => false;

        public void DeleteCurrentPlayerGameState()
        {
        }

        public GameLevel LoadCurrentPlayerGameState() => null;

        public void SaveCurrentPlayerGameState(GameLevel gameLevel)
        {
        }

        public void SaveGameData()
        {
        }

        public void UpdateApplicationIdleDetectionMode()
        {
        }

        /// <summary>
        /// The locked-screen choice is the only setting kept.
        /// </summary>
        public void SetApplicationIdleDetectionMode(bool runUnderALockedScreen) => GameData.RunUnderALockedScreen = runUnderALockedScreen;

        public void ClearPlayerData() => GameData.PlayerData.Clear();

        public void OnShowMarketplace(string context)
        {
        }

        public void OnIsInTrialModeFlagUpdated(string context)
        {
        }

        public void OnUpsellScreenCanceled(string context)
        {
        }

        public void OnUpsellScreenShown(string context)
        {
        }

        public void Setup()
        {
        }

        public void Teardown(bool isDeactivated)
        {
        }
    }
}
