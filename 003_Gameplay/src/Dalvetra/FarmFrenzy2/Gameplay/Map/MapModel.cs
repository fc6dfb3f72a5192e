using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Commands;
using Microsoft.Xna.Framework.Input.Touch;
using CYVEREX.Framework.Input.Gestures;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
    /// <summary>
    /// The model of the map screen: the levels the player can reach from the levels completed so
    /// far, the scrolling of the map, and the requests of its buttons (start a level, show what a
    /// level needs from the shop, open the shop, go back to the main menu).
    /// </summary>
    /// <remarks>
    /// The map is laid out in map space and drawn moved by <see cref="TranslationMatrix"/>; the
    /// preview of the map's input takes touches into map space before the map's buttons see them,
    /// and a drag that no button takes scrolls the map.
    /// </remarks>
    public sealed class MapModel : IDisposable
    {
        /// <summary>
        /// The top middle of the shop button of the map's menu bar, where the fail arrow points.
        /// </summary>
        private static readonly Vector2 ShopButtonTarget = new Vector2(728f, 426f);

        private readonly MapData mapData;
        private readonly GameData gameData;
        private readonly LevelManager levelManager;
        private readonly FailArrowModel failArrow = new FailArrowModel();
        private readonly ReadOnlyCollection<LevelDescription> currentAvailableLevels;
        private readonly LevelDescription lastCompletedLevel;
        private Vector2 scrollPosition;

        public MapModel([NotNull] MapData mapData, [NotNull] GameData gameData, [NotNull] LevelManager levelManager)
        {
            this.mapData = mapData;
            this.gameData = gameData;
            this.levelManager = levelManager;

            var completedLevels = gameData.PlayerData.CompletedLevels;
            var availableLevelIds = new HashSet<string>();

            // The first level of the map is always open; every completed level stays open and
            // opens the levels it leads to.
            if (mapData.Levels.Count > 0)
            {
                availableLevelIds.Add(mapData.Levels[0].Id);
            }

            foreach (var level in mapData.Levels)
            {
                var levelId = level.Id;
                if (completedLevels.Any(completedLevel => completedLevel.LevelId == levelId))
                {
                    availableLevelIds.Add(levelId);
                    availableLevelIds.UnionWith(level.NextLevelIdentifiers);
                }
            }

            // Kept in the order of the map data, which is the order the levels are played in.
            this.currentAvailableLevels = mapData.Levels.Where(level => availableLevelIds.Contains(level.Id)).ToList().AsReadOnly();

            if (completedLevels.Count > 0)
            {
                var lastCompletedLevelId = completedLevels[completedLevels.Count - 1].LevelId;
                this.lastCompletedLevel = mapData.Levels.FirstOrDefault(level => level.Id == lastCompletedLevelId);
            }

            foreach (var level in this.currentAvailableLevels)
            {
                level.StartLevel += this.OnStartLevel;
            }

            this.RecalculateShopRequirements();
        }

        /// <summary>
        /// Occurs when an open level is to be played.
        /// </summary>
        public event StartLevelEventHandler LevelStarted;

        /// <summary>
        /// Occurs when a level that needs buildings from the shop is tapped.
        /// </summary>
        public event StartLevelEventHandler ShowLevelRequirements;

        /// <summary>
        /// Occurs when the shop is to be opened.
        /// </summary>
        public event EventHandler ShowShop;

        /// <summary>
        /// Occurs when the player leaves the map for the main menu.
        /// </summary>
        public event EventHandler QuitToMainMenu;

        [NotNull]
        public MapData MapData
        {
            get { return this.mapData; }
        }

        [NotNull]
        public LevelManager LevelManager
        {
            get { return this.levelManager; }
        }

        [NotNull]
        public FailArrowModel FailArrow
        {
            get { return this.failArrow; }
        }

        /// <summary>
        /// Gets the levels the player can play, in the order of the map data.
        /// </summary>
        [NotNull]
        public ReadOnlyCollection<LevelDescription> CurrentAvailableLevels
        {
            get { return this.currentAvailableLevels; }
        }

        /// <summary>
        /// Gets the level completed last, or null when no level is completed yet.
        /// </summary>
        [CanBeNull]
        public LevelDescription LastCompletedLevel
        {
            get { return this.lastCompletedLevel; }
        }

        /// <summary>
        /// Gets or sets the size of the view the map is shown in.
        /// </summary>
        public Vector2 Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the whole map.
        /// </summary>
        public Vector2 ContentSize { get; set; }

        /// <summary>
        /// Gets the offset of the map in the view; both parts are zero or negative.
        /// </summary>
        public Vector2 ScrollPosition
        {
            get { return this.scrollPosition; }
        }

        /// <summary>
        /// Gets the matrix that takes a point of the map into the view.
        /// </summary>
        public Matrix TranslationMatrix
        {
            get { return Matrix.CreateTranslation(this.scrollPosition.X, this.scrollPosition.Y, 0f); }
        }

        /// <summary>
        /// Scrolls the map to the offset, kept so that the map covers the whole view. Example: a
        /// view 800 wide over a map 1200 wide allows X from -400 to 0.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
            var minimum = Vector2.Min(Vector2.Zero, this.Size - this.ContentSize);
            this.scrollPosition = Vector2.Clamp(new Vector2(x, y), minimum, Vector2.Zero);
        }

        /// <summary>
        /// Takes a touch on the map from the view into map space, before the map's buttons see it.
        /// </summary>
        public void InputCommandPreview([NotNull] object sender, [NotNull] PreviewExecutedEventArgs<InputGesture> e)
        {
            var touch = e.Parameter as TouchLocationGesture;
            if (touch != null)
            {
                touch.CurrentAxisValue -= this.scrollPosition;
                touch.PreviousAxisValue -= this.scrollPosition;
            }
        }

        /// <summary>
        /// Scrolls the map by a drag that none of its buttons took.
        /// </summary>
        public void InputCommandExecuted([NotNull] object sender, [NotNull] ExecutedEventArgs<InputGesture> e)
        {
            var touch = e.Parameter as TouchLocationGesture;
            if (touch != null && touch.TouchLocationState == TouchLocationState.Moved)
            {
                var position = this.scrollPosition + touch.AxisDelta;
                this.ScrollTo((int)position.X, (int)position.Y);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Works out again, from the player's buildings, which open levels still need the shop.
        /// </summary>
        public void RecalculateShopRequirements()
        {
            foreach (var level in this.currentAvailableLevels)
            {
                level.RecalculateIsShopRequired(this.gameData.PlayerData.BuildingUpgradeLevels);
            }
        }

        /// <summary>
        /// Asks for the shop to be opened.
        /// </summary>
        public void RaiseShowShop()
        {
            if (this.ShowShop != null)
            {
                this.ShowShop(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Asks to leave the map for the main menu.
        /// </summary>
        public void RaiseQuitToMainMenu()
        {
            if (this.QuitToMainMenu != null)
            {
                this.QuitToMainMenu(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            foreach (var level in this.currentAvailableLevels)
            {
                level.StartLevel -= this.OnStartLevel;
            }

            this.LevelStarted = null;
            this.ShowLevelRequirements = null;
            this.ShowShop = null;
            this.QuitToMainMenu = null;
            this.failArrow.Dispose();
        }

        /// <summary>
        /// A level that needs buildings from the shop shows what it needs and points at the shop;
        /// any other level starts.
        /// </summary>
        private void OnStartLevel([NotNull] LevelDescription level, [NotNull] EventArgs e)
        {
            if (level.IsShopRequired)
            {
                if (this.ShowLevelRequirements != null)
                {
                    this.ShowLevelRequirements(level, e);
                }

                this.failArrow.Show(ShopButtonTarget, SpriteEffects.None);
                return;
            }

            if (this.LevelStarted != null)
            {
                this.LevelStarted(level, e);
            }
        }
    }
}
