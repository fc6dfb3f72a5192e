namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Hierarchy;
    using CYVEREX.Framework.Render;
    using CSLib.Net.Annotations;
    using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;
    using Viewport = CYVEREX.Framework.Render.Viewport;

    /// <summary>
    /// A base class for get-specific game states.
    /// </summary>
    public abstract class GameScreen : IDisposable
    {
        private readonly IGameDataManager gameDataManager;
        private readonly Viewport viewport;

        /// <summary>
        /// Static, so the flag is shared by every screen rather than set per screen.
        /// </summary>
        private static bool isInPerformanceTestMode;
        private InstanceContainer instanceContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameScreen"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Will be disposed later.")]
        protected GameScreen([NotNull] InstanceContainer instanceContainer)
        {
            // The container is kept because it is needed again through InstanceContainer after
            // construction.
            this.SaveInstanceContainer(instanceContainer);
            this.gameDataManager = instanceContainer.Resolve<IGameDataManager>();
            // Each screen gets its own viewport covering the whole screen.
            this.viewport = new FullScreenViewport();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~GameScreen()
        {
            // Called with false during finalization, so overrides must touch only unmanaged state
            // here, because managed objects may already be finalized.
            this.Dispose(false);
        }

        /// <summary>
        /// Occurs when game state is over and should be changed.
        /// </summary>
        public abstract event EventHandler Ended;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Remove when implemented.")]
        public static bool IsInPerformanceTestMode
        {
            get
            {
                return isInPerformanceTestMode;
            }

            set
            {
                isInPerformanceTestMode = value;
            }
        }

        [NotNull]
        public GameData GameData
        {
            get
            {
                // Read from the manager each time, so a replaced GameData is seen at once.
                return this.gameDataManager.GameData;
            }
        }

        [NotNull]
        public Viewport Viewport
        {
            get
            {
                return this.viewport;
            }
        }

        [NotNull]
        protected IGameDataManager GameDataManager
        {
            get
            {
                return this.gameDataManager;
            }
        }

        [NotNull]
        protected InstanceContainer InstanceContainer
        {
            get
            {
                return this.instanceContainer;
            }
        }

        /// <summary>
        /// Gets a scene of the current state.
        /// </summary>
        [NotNull]
        public abstract GameObject Scene { get; }

        /// <summary>
        /// Gets a next game state.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "As designed.")]
        [CanBeNull]
        public abstract GameScreen GetNextGameState();

        public abstract void Initialize();

        public abstract void LoadContent();

        /// <summary>
        /// Starts the game state.
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Updates the game state.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public abstract void Update([NotNull] GameTime gameTime);

        /// <summary>
        /// Free's unmanaged and managed resources.
        /// </summary>
        public void Dispose()
        {
            // Explicit disposal passes true so overrides may release managed resources too.
            this.Dispose(true);
            // Suppresses finalization, so the finalizer's Dispose(false) does not run a second
            // time after cleanup.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing here; screens that hold resources override this and release managed
        /// resources only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        private void SaveInstanceContainer(InstanceContainer instanceContainer)
        {
            this.instanceContainer = instanceContainer;
        }
    }
}
