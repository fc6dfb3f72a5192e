/*
 * Options model for music volume, sound-effect volume, vibrate-on-touch and running under a locked
 * screen, exposed as four dependency properties. The constructor resolves the guide helper and the
 * audio service, and takes the audio service's first sound-effect category. It then loads each
 * property from the saved game data, falling back to the live player or category volume when no
 * volume is stored. Only after that does it register SaveSettings on all four values.
 */
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using Dalvetra.FarmFrenzy2.Gameplay;

internal sealed partial class AudioOptionsModel : GameObjectModel
{
	[UsedImplicitly]
	public static readonly DependencyProperty<float> MusicVolumeProperty = DependencyProperty.Register<float>(StringTable.GetString(-144776053), typeof(AudioOptionsModel));

	[UsedImplicitly]
	public static readonly DependencyProperty<float> SoundEffectsVolumeProperty = DependencyProperty.Register<float>(StringTable.GetString(-144776035), typeof(AudioOptionsModel));

	[UsedImplicitly]
	public static readonly DependencyProperty<bool> VibrateOnTouchProperty = DependencyProperty.Register<bool>(StringTable.GetString(-144775953), typeof(AudioOptionsModel));

	[UsedImplicitly]
	public static readonly DependencyProperty<bool> RunUnderLockedScreenProperty = DependencyProperty.Register<bool>(StringTable.GetString(-144775939), typeof(AudioOptionsModel));

	private readonly IGameDataManager _gameDataManager;

	private readonly DependencyPropertyValue<float> _backgroundMusicVolume;

	private readonly DependencyPropertyValue<float> _gameSoundVolume;

	private readonly DependencyPropertyValue<bool> _runUnderALockedScreen;

	private readonly DependencyPropertyValue<bool> _vibrateOnTouch;

	private readonly SoundEffectCategory _soundEffectCategory;

	private readonly ValueModel _controlValidation;

	private readonly IGuideHelper _guideHelper;

	public AudioOptionsModel([NotNull] IGameDataManager gameDataManager, [NotNull] IInstanceResolver instanceResolver)
	{
		this._controlValidation = new ValueModel();
		
		this._gameDataManager = gameDataManager;
		this._guideHelper = instanceResolver.Resolve<IGuideHelper>();
		var audioService = instanceResolver.Resolve<IAudioService>();
		// The sound-effect volume is read from the first category only. LINQ First throws if the
		// service has no categories.
		this._soundEffectCategory = audioService.SoundEffectCategories.First();
		this._backgroundMusicVolume = this.GetDependencyPropertyValue(MusicVolumeProperty);
		this._gameSoundVolume = this.GetDependencyPropertyValue(SoundEffectsVolumeProperty);
		this._vibrateOnTouch = this.GetDependencyPropertyValue(VibrateOnTouchProperty);
		this._runUnderALockedScreen = this.GetDependencyPropertyValue(RunUnderLockedScreenProperty);

		// load data
		this._backgroundMusicVolume.Value = float.IsNaN(this._gameDataManager.GameData.MusicVolume) ? BackgroundMusicPlayer.Volume : this._gameDataManager.GameData.MusicVolume;
		// The same NaN fallback applies here, using the volume of the category taken above.
		this._gameSoundVolume.Value = float.IsNaN(this._gameDataManager.GameData.SoundEffectsVolume) ? this._soundEffectCategory.Volume : this._gameDataManager.GameData.SoundEffectsVolume;
		this._vibrateOnTouch.Value = this._gameDataManager.GameData.VibrateOnTouch;
		// A missing locked-screen setting is treated as false.
		this._runUnderALockedScreen.Value = this._gameDataManager.GameData.RunUnderALockedScreen.GetValueOrDefault(false);

		// The callbacks are attached after the initial values are assigned, so loading the stored
		// settings does not itself invoke SaveSettings.
		this._backgroundMusicVolume.AddValueChangedCallback(SaveSettings);
		this._gameSoundVolume.AddValueChangedCallback(SaveSettings);
		
		this._vibrateOnTouch.AddValueChangedCallback(SaveSettings);
		this._runUnderALockedScreen.AddValueChangedCallback(SaveSettings);
	}
}
