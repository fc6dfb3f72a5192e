/*
 * Builds the display objects for one building under a root control named "BuildingsLogicRoot". The
 * root gets a sound emitter, one sprite canvas per level up to the applied level, looping-state
 * work sounds, a vertical progress bar and an upgrade button with a price label. The last three
 * are added only when the building's properties call for them. SetBuilding must run before
 * BuildGameObject, because every step reads the building through GetBuilding. InitializeSound must
 * run first, since later steps add effects to the emitter it stores. Every created object that
 * needs disposal goes into one list, which BuildGameObject returns to its caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;

using CYVEREX.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

using Microsoft.Xna.Framework;

using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;

/// <summary>
/// Generic over the building subtype, so subclasses can override the virtual build steps and
/// position helpers with typed access to the concrete building.
/// </summary>
internal class BuildingTemplate<T> : GameObjectTemplate<Control> where T : Building
{
    /// <summary>
    /// Null until SetBuilding is called; BuildGameObject and GetUpgradeButtonPosition dereference
    /// it.
    /// </summary>
    private T _building;
    /// <summary>
    /// Set by InitializeSound and shared by the working, work-finished and upgrade sound effects.
    /// </summary>
    private SoundEmitter _soundEmitter;

    public T GetBuilding()
    {
        return _building;
    }

    public void SetBuilding(T building)
    {
        _building = building;
    }

    protected SoundEmitter GetSoundEmitter()
    {
        return _soundEmitter;
    }

    private void SetSoundEmitter(SoundEmitter soundEmitter)
    {
        _soundEmitter = soundEmitter;
    }

    /// <summary>
    /// The resolved emitter is both attached to the object as a functionality and registered for
    /// disposal; later steps rely on GetSoundEmitter returning this same instance.
    /// </summary>
    protected void InitializeSound([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> disposables)
    {
        SetSoundEmitter(instanceResolver.Resolve<SoundEmitter>());
        gameObject.Functionalities.Add(GetSoundEmitter());
        disposables.Add(GetSoundEmitter());
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Those objects will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
    {
        gameObject.Name = "BuildingsLogicRoot";

        // Collects everything built below; ownership passes to the caller once the list is
        // returned.
        List<IDisposable> disposables = new List<IDisposable>();
        IContentService contentService = instanceResolver.Resolve<IContentService>();

        // Must come before the work-sound and upgrade-button steps, which call GetSoundEmitter and
        // would otherwise get null.
        InitializeSound(gameObject, instanceResolver, disposables);
        BuildCanvases(gameObject, instanceResolver, contentService, disposables, GetBuilding());
        BuildWorkSounds(gameObject, instanceResolver, contentService, disposables, GetBuilding());
        AddProgress(gameObject, instanceResolver, disposables, GetBuilding());
        BuildUpgradeButton(gameObject, instanceResolver, contentService, disposables, GetBuilding());

        // The factory receives the root and the building's visual; its items come from the
        // building's product collection, and it is disposed with the rest.
        ProductGameObjectFactory productFactory = new ProductGameObjectFactory(gameObject, GetBuilding().GetVisual());
        productFactory.ItemsSource = GetBuilding().GetProducts();

        // The whole root, including every child added above, stays hidden until the building
        // reports it is built.
        gameObject.SetBinding(Control.VisibilityProperty, GetBuilding(), Building.IsBuiltProperty);
        disposables.Add(productFactory);

        return disposables;
    }

    [NotNull]
    protected virtual void BuildCanvases(
        [NotNull] Control gameObject, 
        [NotNull] IInstanceResolver instanceResolver, 
        [NotNull] IContentService contentService, 
        [NotNull] ICollection<IDisposable> disposables, 
        [NotNull] T building)
    {
        // Both maps are keyed by level; the canvases are needed for bindings and the sprites are
        // handed to the building.
        Dictionary<int, Canvas> buildingSpriteSkins = new Dictionary<int, Canvas>();
        Dictionary<int, ImageSprite> buildingSprites = new Dictionary<int, ImageSprite>(); 

        // The bound is inclusive, so an applied level of 2 yields canvases for levels 0, 1 and 2.
        // Each sheet name is SpriteFileName with the level number appended.
        for (int level = 0; level <= building.GetAppliedLevel(); ++level)
        {
            CanvasTemplate buildingSpriteTemplate = new CanvasTemplate { Skin = new SpriteSheetSkin(building.GetLevelProperties().SpriteFileName + level) };
            Canvas buildingSpriteSkin = buildingSpriteTemplate.Build<Canvas>(instanceResolver);
            buildingSpriteSkin.LayerId = SpriteLayerId.LevelObjects;
            buildingSpriteSkin.LayerDepth = gameObject.LayerDepth;
            // Sets only the initial state; BindBuildingPosition later binds visibility so it
            // follows CurrentLevel changes.
            buildingSpriteSkin.Visibility = level == building.CurrentLevel;
            buildingSpriteSkin.Name = "BuildingSkinStateSprite";
            gameObject.Children.Add(buildingSpriteSkin);
            disposables.Add(buildingSpriteSkin);
            buildingSpriteSkins.Add(level, buildingSpriteSkin);
            buildingSprites.Add(level, buildingSpriteSkin.SkinSprite);
        }

        building.SetSpritesByLevel(buildingSprites);
        BindBuildingPosition(building, buildingSpriteSkins, gameObject, disposables);
    }

    protected virtual void BuildWorkSounds(
        [NotNull] GameObject gameObject,
        [NotNull] IInstanceResolver instanceResolver,
        [NotNull] IContentService contentService,
        [NotNull] ICollection<IDisposable> disposables,
        [NotNull] T building)
    {
        // Non-producing buildings and those without a working sound get no state manager at all,
        // so the finish sound is skipped too.
        if (!building.GetLevelProperties().IsProducingBuilding || (building.GetLevelProperties().WorkingSoundFileName == null))
        {
            return;
        }

        Sound buildingWorkingSound = contentService.Load<Sound>(building.GetLevelProperties().WorkingSoundFileName);
        // Not looped, so each Working sequence plays the effect once rather than until the state
        // ends.
        SoundEffect buildingWorkingSoundEffect = new SoundEffect(buildingWorkingSound) { IsLooped = false };
        GetSoundEmitter().Children.Add(buildingWorkingSoundEffect);
        disposables.Add(buildingWorkingSoundEffect);
        StateManager<BuildingState> buildingStateManager = new StateManager<BuildingState>();
        buildingStateManager.RegisterNewStateSequence(BuildingState.Idle, new BuildingAnimationPlayback(building, BuildingState.Idle.ToString()));
        buildingStateManager.RegisterNewStateSequence(BuildingState.Working, new BuildingAnimationPlayback(building, BuildingState.Working.ToString()), new SoundPlayback(GetSoundEmitter(), buildingWorkingSoundEffect));

        if (building.GetLevelProperties().WorkFinishedSoundFileName != null)
        {
            Sound soundFinishedSound = contentService.Load<Sound>(building.GetLevelProperties().WorkFinishedSoundFileName);
            SoundEffect soundFinishedEffect = new SoundEffect(soundFinishedSound) { IsLooped = false };
            GetSoundEmitter().Children.Add(soundFinishedEffect);
            disposables.Add(soundFinishedEffect);
            // Registered as the old-state sequence for Working, separate from the new-state
            // sequence registered above.
            buildingStateManager.RegisterOldStateSequence(BuildingState.Working, new SoundPlayback(GetSoundEmitter(), soundFinishedEffect));
        }

        // The manager's state follows Building.StateProperty through the binding, which is what
        // drives the registered sequences.
        buildingStateManager.SetBinding(StateManager<BuildingState>.StateProperty, building, Building.StateProperty);
        gameObject.Functionalities.Add(buildingStateManager);
    }

    protected void BuildUpgradeButton(
        [NotNull] GameObject gameObject,
        [NotNull] IInstanceResolver instanceResolver,
        [NotNull] IContentService contentService,
        [NotNull] ICollection<IDisposable> disposables,
        [NotNull] T building)
    {
        // Level 0 means no upgrade is applicable, so neither the button nor its sound, label or
        // hint is created.
        if (building.GetAppliedLevel() == 0)
        {
            return;
        }

        SoundEmitter soundEmitter = GetSoundEmitter();
        SoundEffect upgradeSoundEffect = contentService.Load<SoundEffect>("SoundEffects/building_upgrading");
        soundEmitter.Children.Add(upgradeSoundEffect);
        disposables.Add(upgradeSoundEffect);

        ButtonTemplate upgradeButtonTemplate = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin("Buildings/Buttons/Misc/buttonUpgrade"),
        };

        Button upgradeButton = upgradeButtonTemplate.Build<Button>(instanceResolver);
        gameObject.Children.Add(upgradeButton);
        disposables.Add(upgradeButton);
        upgradeButton.LayerId = SpriteLayerId.UI;
        upgradeButton.Name = "UpgradeButton";
        // Computed once at build time rather than bound, so the button does not follow later
        // changes to the building's bounds.
        Vector2 upgradeButtonPosition = GetUpgradeButtonPosition();

        upgradeButton.Position = upgradeButtonPosition;
        upgradeButton.Size = new Vector2(40, 40);
        upgradeButton.HitBorder = new Thickness(20);
        upgradeButton.SetBinding(Control.EnabledProperty, building, Building.CanUpgradeProperty);
        upgradeButton.SetBinding(Control.VisibilityProperty, building, Building.IsUpgradeableProperty);
        // The upgrade sound plays on every click, whatever TryUpgrade returns; the Enabled binding
        // above is what normally blocks clicks.
        upgradeButton.Click += (sender, e) =>
            {
                building.TryUpgrade();
                soundEmitter.Play(upgradeSoundEffect);
            };
        AddPriceLabel(instanceResolver, disposables, building, upgradeButton, upgradeButtonPosition);

        HelpPopupTracker helpPopupTracker = instanceResolver.Resolve<HelpPopupTracker>();
        // The hint rectangle truncates the position to integers and reuses the 40x40 button size
        // set above.
        helpPopupTracker.TryQueuePopup(HelpPopupId.UpgradeButtonHint, new Rectangle((int)upgradeButton.Position.X, (int)upgradeButton.Position.Y, 40, 40));
    }

    protected virtual Vector2 GetUpgradeButtonPosition()
    {
        var bounds = GetBuilding().GetBounds();
        // With bounds X=100 and Bottom=300, the button is placed at (80, 260), 20 left of the
        // building and 40 above its bottom.
        int positionY = bounds.Bottom - 40;
        int positionX = bounds.X - 20;
        return new Vector2(positionX, positionY);
    }

    protected virtual Vector2 GetProgressBarPosition([NotNull] T building)
    {
        var bounds = building.GetBounds();
        // With X=100, Width=60 and Bottom=300, left alignment gives (90, 238); any other alignment
        // gives 100+60+10-8 = 162. The 8 matches the bar width set in AddProgress.
        int positionY = bounds.Bottom - 40 - 22;
        int positionX = building.GetAlignment() == Alignment.Left ? bounds.X - 10 : bounds.X + bounds.Width + 10 - 8;
        return new Vector2(positionX, positionY);
    }

    /// <summary>
    /// Each canvas is visible only while CurrentLevel equals its key, and it tracks the building
    /// position shifted by the origin.
    /// </summary>
    private static void BindBuildingPosition([NotNull] T building, [NotNull] Dictionary<int, Canvas> buildingSpriteSkins, [NotNull] GameObject gameObject, [NotNull] ICollection<IDisposable> disposables)
    {
        foreach (System.Collections.Generic.KeyValuePair<int, Canvas> kvp in buildingSpriteSkins)
        {
            int level = kvp.Key;
            Canvas skin = kvp.Value;

            skin.SetBinding<int, bool>(Control.VisibilityProperty, building, Building.CurrentLevelProperty, v => v == level);
            // The origin is read on each conversion, so position (200,150) with origin (30,40)
            // gives (170,110). The null second argument leaves no reverse conversion.
            Func<Vector2, Vector2> positionConverter = x => x - building.GetOrigin();
            LambdaConverter<Vector2, Vector2> converter = new LambdaConverter<Vector2, Vector2>(positionConverter, null);
            disposables.Add(converter);
            skin.SetBinding(Control.PositionProperty, building, Building.PositionProperty, converter);
        }
    }

    private static void AddPriceLabel(
        [NotNull] IInstanceResolver instanceResolver,
        [NotNull] ICollection<IDisposable> disposables,
        [NotNull] T building, 
        [NotNull] GameObject gameObject, 
        Vector2 position)
    {
        LabelTemplate upgradePriceLabelGameObject = new LabelTemplate
        {
            AutoSize = true,
            Color = Color.Yellow,
            Skin = new FontSkin("MenuFont")
        };

        Label upgradePriceLabel = upgradePriceLabelGameObject.Build<Label>(instanceResolver);
        disposables.Add(upgradePriceLabel);

        gameObject.Children.Add(upgradePriceLabel);

        upgradePriceLabel.LayerId = SpriteLayerId.UI;
        upgradePriceLabel.Scale = new Vector2(0.8f, 0.8f);
        upgradePriceLabel.Color = Color.Yellow;

        // Centers the scaled text under the button. With the button at (80,260) and scaled text 30
        // wide, this gives (80+20-15, 260+37) = (85, 297).
        Func<ObservableStringBuilder, Vector2> positionConverter = 
            x => 
                {
                    Vector2 size = upgradePriceLabel.TextSize;
                    size *= upgradePriceLabel.Scale;
                    return new Vector2(position.X + 20 - size.X / 2, position.Y + 40 - 3);
                };
        // The binding source is the label's own Text, so the position is recomputed whenever the
        // price text changes width.
        upgradePriceLabel.SetBinding<ObservableStringBuilder, Vector2>(Control.PositionProperty, upgradePriceLabel, Label.TextProperty, positionConverter);

        // The price integer is formatted through the money converter into the label's text.
        upgradePriceLabel.SetBinding<int, ObservableStringBuilder>(Label.TextProperty, building, Building.UpgradePriceProperty, MoneyToStringConverter.ConvertMoneyAmountToStringBuilder);

        // Uses the same upgradeable flag as the button, so the label appears and hides with it.
        upgradePriceLabel.SetBinding<bool>(Control.VisibilityProperty, building, Building.IsUpgradeableProperty);
    }

    private void AddProgress([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] T building)
    {
        if (!building.GetLevelProperties().IsProducingBuilding)
        {
            return;
        }

        ProgressBarTemplate progressBarTemplate = new ProgressBarTemplate { Skin = new SpriteSheetSkin(building.GetLevelProperties().ProgressBarSpriteFileName) };
        ProgressBar progressBar = progressBarTemplate.Build<ProgressBar>(instanceResolver);
        Vector2 progressBarPosition = GetProgressBarPosition(building);
        progressBar.Position = progressBarPosition;
        progressBar.Size = new Vector2(8, 42);
        progressBar.LayerId = SpriteLayerId.UI;
        progressBar.LayerDepth = 0.01f;
        // The maximum is rounded up, so a production duration of 7.2 gives 8.
        progressBar.MaximumProgressValue = (int)Math.Ceiling(building.GetProductionDuration());
        progressBar.IsVertical = true;

        // The current progress is also rounded up, so 3.1 shows as 4 on the same integer scale as
        // the maximum.
        LambdaConverter<float, int> valueConverter = new LambdaConverter<float, int>(x => (int)Math.Ceiling(x), null);
        disposables.Add(valueConverter);
        // The chain runs from the building's CurrentProgress, through the converter's input and
        // output, to the bar's Progress; the converter is kept in disposables alongside the bar.
        valueConverter.SetBinding(ValueConverterBase<float, int>.InputValueProperty, building, Building.CurrentProgressProperty);
        progressBar.SetBinding(ProgressBar.ProgressProperty, valueConverter, ValueConverterBase<float, int>.OutputValueProperty);

        gameObject.Children.Add(progressBar);
        disposables.Add(progressBar);
    }
}
