using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;

internal sealed partial class AudioOptionsModel
{
	/// <summary>
	/// Gets the page state of the help dialog that the options dialog opens.
	/// </summary>
	[NotNull]
	public ValueModel GetHelpState()
	{
		return this._controlValidation;
	}

	/// <summary>
	/// Applies the options as they change and keeps them in the saved game data. Turning on the
	/// run under a locked screen also tells the player what that does.
	/// </summary>
	private void SaveSettings<TValue>(TValue oldValue, TValue newValue)
	{
		var gameData = this._gameDataManager.GameData;

		BackgroundMusicPlayer.Volume = this._backgroundMusicVolume.Value;
		this._soundEffectCategory.Volume = this._gameSoundVolume.Value;

		gameData.MusicVolume = this._backgroundMusicVolume.Value;
		gameData.SoundEffectsVolume = this._gameSoundVolume.Value;
		gameData.VibrateOnTouch = this._vibrateOnTouch.Value;

		var runUnderALockedScreen = this._runUnderALockedScreen.Value;
		if (gameData.RunUnderALockedScreen.GetValueOrDefault(false) != runUnderALockedScreen)
		{
			this._gameDataManager.SetApplicationIdleDetectionMode(runUnderALockedScreen);
			if (runUnderALockedScreen)
			{
				this._guideHelper.ShowMessageBox(
					GlobalResources.RunUnderALockedScreenConfirmationTitle,
					GlobalResources.RunUnderALockedScreenConfirmation,
					new[] { GlobalResources.OK });
			}
		}

		this._gameDataManager.SaveGameData();
	}
}
