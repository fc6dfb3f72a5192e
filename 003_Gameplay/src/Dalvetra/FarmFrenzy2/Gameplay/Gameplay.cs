using System;
using System.Collections.Generic;

using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
  /// <summary>
  /// Receives analytics hooks for store and trial events; context tells where in the game each
  /// event happened.
  /// </summary>
  public interface IBusinessIntelligence
  {
    void OnShowMarketplace([NotNull] string context);

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flag", Justification = "As designed.")]
    void OnIsInTrialModeFlagUpdated([NotNull] string context);

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Upsell", Justification = "As designed.")]
    void OnUpsellScreenCanceled([NotNull] string context);

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Upsell", Justification = "As designed.")]
    void OnUpsellScreenShown([NotNull] string context);

    void Setup();
    /// <summary>
    /// isDeactivated tells whether shutdown comes from deactivation instead of a full exit.
    /// </summary>
    void Teardown(bool isDeactivated);
  }

  /// <summary>
  /// Loads and saves game progress and the saved level state of the current player.
  /// </summary>
  public interface IGameDataManager
  {
    GameData GameData { get; }

    [NotNull]
    MapData MapData { get; }

    bool CurrentPlayerGameStateExists();
    void DeleteCurrentPlayerGameState();

    /// <summary>
    /// Returns null when the current player has no saved level.
    /// </summary>
    [CanBeNull]
    GameLevel LoadCurrentPlayerGameState();

    void SaveCurrentPlayerGameState([NotNull] GameLevel gameLevel);

    void SaveGameData();

    /// <summary>
    /// Applies the stored setting for whether the game keeps running under a locked screen.
    /// </summary>
    void UpdateApplicationIdleDetectionMode();

    void SetApplicationIdleDetectionMode(bool runUnderALockedScreen);

    void ClearPlayerData();
  }

  /// <summary>
  /// Wraps the XNA Guide to show the marketplace and message boxes.
  /// </summary>
  public interface IGuideHelper
  {
    bool IsVisible { get; }

    void ShowMarketplace();

    void ShowMessageBox([NotNull] string title, [NotNull] string text, [NotNull] IEnumerable<string> buttons);

    void ShowMessageBox([NotNull] string title, [NotNull] string text, [NotNull] IEnumerable<string> buttons, [NotNull] ShowMessageBoxCallback callback);

    void ShowMessageBox([NotNull] string title, [NotNull] string text, [NotNull] IEnumerable<string> buttons, [CanBeNull] ShowMessageBoxCallback callback, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon messageBoxIcon);

    /// <summary>
    /// focusButton is the index in buttons that starts with focus.
    /// </summary>
    void ShowMessageBox([NotNull] string title, [NotNull] string text, [NotNull] IEnumerable<string> buttons,
      [CanBeNull] ShowMessageBoxCallback callback, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon messageBoxIcon, int focusButton);

    /// <summary>
    /// state is passed unchanged to the callback.
    /// </summary>
    void ShowMessageBox([NotNull] string title, [NotNull] string text, [NotNull] IEnumerable<string> buttons, [CanBeNull] ShowMessageBoxCallback callback, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon messageBoxIcon, int focusButton, [CanBeNull] object state);

    void ShowTitleUpdateMessageBox([CanBeNull] Action callback);
  }

  /// <summary>
  /// selectedButton is null when the box closes without a button press.
  /// </summary>
  public delegate void ShowMessageBoxCallback(int? selectedButton, object state);

  public interface IVibrateController
  {
    /// <summary>
    /// Initiates vibration for the time specified.
    /// </summary>
    /// <param name="duration">The <see cref="TimeSpan"/> value to specify time to vibrate.</param>
    void Vibrate(TimeSpan duration);
  }

  /// <summary>
  /// Explicit values identify each achievement and must stay stable. They run from 0 with no gaps
  /// because TestAchievementDataProvider lists achievements until the first undefined value.
  /// AwardsMillione and AwardsWithoutHint are listed out of numeric order on purpose.
  /// </summary>
  public enum AchievementId
  {
    /// <summary>
    /// Passed all levels
    /// </summary>
    AwardsAllLevels = 0x00,

    /// <summary>
    /// Passed all levels with gold award
    /// </summary>
    AwardsAllLevelsGold = 0x01,

    /// <summary>
    /// You earned all the prizes
    /// </summary>
    AwardsAllAwards = 0x02,

    /// <summary>
    /// Fastest tact of product production
    /// </summary>
    AwardsFastProduct = 0x03,

    /// <summary>
    /// Maximum upgrade on all buildings
    /// </summary>
    AwardsAllUpgrades = 0x04,

    /// <summary>
    /// Slowest tact of product production
    /// </summary>
    AwardsSlowly = 0x05,

    /// <summary>
    /// First 10 levels
    /// </summary>
    Awards10Levels = 0x06,

    /// <summary>
    /// You purchased all depots
    /// </summary>
    AwardsAllDepot = 0x07,

    AwardsWithoutClick = 0x08,

    /// <summary>
    /// All bears gathered (cages)
    /// </summary>
    AwardsAllBears = 0x09,

    /// <summary>
    /// 1,000,000 points
    /// </summary>
    AwardsMillione = 0x0B,

    /// <summary>
    /// Passed the game without hints
    /// </summary>
    AwardsWithoutHint = 0x0A,

    /// <summary>
    /// The best result
    /// </summary>
    AwardsBestTime = 0x0C,

    /// <summary>
    /// 300 products
    /// </summary>
    Awards300Products = 0x0D,

    /// <summary>
    /// Product flying all the time
    /// </summary>
    AwardsFlyingProduct = 0x0E
  }
}
