using System;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.Serialization;
using CYVEREX.Framework.Bindings;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    /// <summary>
    /// Represents the data that are the part of the game settings.
    /// </summary>
    [Serializer("PlayerDataSerializer")]
    public class PlayerData: GameObjectModel
    {
        #region Constants and Fields

        /// <summary>
        ///   Identifies the <see cref = "StarsCount" /> dependency property.
        /// </summary>
        [SerializerIgnore]
        public static readonly DependencyProperty<int> StarsCountProperty =
            DependencyProperty.Register<int>("StarsCount", typeof(PlayerData), () => 0);

        /// <summary>
        /// Backing store for StarsCount, so changes to the stars raise dependency property
        /// notifications, unlike the plain fields.
        /// </summary>
        private readonly DependencyPropertyValue<int> starsCountPropertyValue;
        private readonly Collection<AchievementId> acheivements = new Collection<AchievementId>();
        /// <summary>
        /// Holds the owned building upgrades; the required-upgrades dialog puts a tick on an entry
        /// only if it finds the exact type and level here.
        /// </summary>
        private readonly Collection<Buildings.BuildingUpgradeLevel> buildingUpgradeLevels
            = new Collection<Buildings.BuildingUpgradeLevel>();
        private Guid id;
        private int coinsCount;
        private readonly Collection<CompletedLevelData> completedLevels = new Collection<CompletedLevelData>();
        private int levelsCompletedWithoutLoosingSingleAnimal;
        private int productsCollected;
        private String playerName;
        private readonly Collection<HelpPopupId> shownHelpPopups = new Collection<HelpPopupId>();
        private TimeSpan totalPlaytime;
        private readonly Collection<Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices.AchievementInfo> achievementCache = new Collection<XBoxLiveServices.AchievementInfo>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerData"/> class.
        /// </summary>
        public PlayerData()
        {
            // Must be fetched before any use of StarsCount, which reads and writes through this
            // value.
            this.starsCountPropertyValue = GetDependencyPropertyValue<int>(StarsCountProperty);

            // Each new player data gets a fresh id; a loaded save is expected to set Id through
            // the serializer afterwards.
            this.Id = Guid.NewGuid();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the id of the player data.
        /// </summary>
        /// <value>The id of the player data.</value>
        [Serializer("GuidSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets trial levels achievements.
        /// </summary>
        /// <value>The trial level achievements.</value>
        [NotNull]
        public Collection<AchievementId> TrialModeAchievements
        {
            // Exposed under a different name from its backing field; Clear does not empty this
            // collection.
            get { return acheivements; }
        }

        /// <summary>
        /// Gets achievements cache.
        /// </summary>
        /// <value>
        /// The achievements cache.
        /// </value>
        [NotNull]
        public Collection<XBoxLiveServices.AchievementInfo> AchievementCache
        {
            get { return achievementCache; }
        }

        /// <summary>
        /// Gets the building upgrade levels.
        /// </summary>
        /// <value>The building upgrade levels.</value>
        [NotNull]
        public Collection<Buildings.BuildingUpgradeLevel> BuildingUpgradeLevels
        {
            get { return buildingUpgradeLevels; }
        }

        /// <summary>
        /// Gets or sets the amount of coins.
        /// </summary>
        /// <value>The amount of coins.</value>
        public int CoinsCount
        {
            get { return coinsCount; }
            set { this.coinsCount = value; }
        }

        /// <summary>
        /// Gets or sets the amount of levels that were completed in the last series of levels without animal
        /// lost.
        /// </summary>
        /// <value>The amount of levels that were completed in the last series of levels without animal
        /// lost.</value>
        public int LevelsCompletedWithoutLoosingSingleAnimal
        {
            get { return levelsCompletedWithoutLoosingSingleAnimal; }
            set { this.levelsCompletedWithoutLoosingSingleAnimal = value; }
        }
     
        /// <summary>
        /// Gets or sets the amount of products that were collected by the player.
        /// </summary>
        /// <value>The amount of products that were collected by the player.</value>
        public int ProductsCollected
        {
            get { return productsCollected; }
            set { productsCollected = value; }
        }

        /// <summary>
        /// Gets the completed levels data.
        /// </summary>
        /// <value>The completed levels data.</value>
        [NotNull]
        public Collection<CompletedLevelData> CompletedLevels
        {
            get { return this.completedLevels; }
        }


        /// <summary>
        /// Gets or sets the name of the player.
        /// </summary>
        /// <value>The name of the player.</value>
        public string PlayerName
        {
            get { return this.playerName; }
            set { this.playerName = value; }
        }
        
        /// <summary>
        /// Gets the shown help popups.
        /// </summary>
        /// <value>The shown help popups.</value>
        [NotNull]
        public Collection<HelpPopupId> ShownHelpPopups
        {
            get { return this.shownHelpPopups; }
        }
        
        /// <summary>
        /// Gets or sets the amount of stars of the player.
        /// </summary>
        /// <value>The amount of stars of the player.</value>
        public int StarsCount
        {
            // Stored in the dependency property rather than a field, so bindings are notified when
            // it changes.
            get { return this.starsCountPropertyValue.Value; }
            set { this.starsCountPropertyValue.Value = value; }
        }
        

        /// <summary>
        /// Gets or sets the total playtime.
        /// </summary>
        /// <value>The total playtime.</value>
        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan TotalPlaytime
        {
            get { return this.totalPlaytime; }
            set { this.totalPlaytime = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears the player data.
        /// </summary>
        public void Clear()
        {
            // Resets progress only: coins, player name, id, playtime, trial achievements and the
            // achievement cache keep their values.
            this.buildingUpgradeLevels.Clear();
            this.completedLevels.Clear();
            // Written through the property value so listeners see the reset to zero.
            starsCountPropertyValue.Value = 0;
            this.LevelsCompletedWithoutLoosingSingleAnimal = 0;
            this.ProductsCollected = 0;
            this.ShownHelpPopups.Clear();
        }
        #endregion
    }
}
