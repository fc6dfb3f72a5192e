/*
 * Builds the gameplay screen for the GameLevel passed to SetLevel. BuildGameObject runs the
 * control, background, audio and site builders in that order, giving all of them one list that
 * collects every disposable they create, and returns that list. Input gestures on the root control
 * are then routed to the level. Children hold the control and site objects, while Functionalities
 * hold the background sprite and the sound emitter. BuildAudio also writes the emitter and sound
 * effects back into level properties. SetLevel must be called before building, since every builder
 * reads GetLevel().
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.UI;
using CSLib.Net.Annotations;

using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;

using Rectangle = Microsoft.Xna.Framework.Rectangle;
using YFDialog = CYVEREX.Framework.UI.Controls.Dialog;

/// <remarks>
/// Статичная часть всю в одну функцию запихивать нет никакого резона,
/// так как необходимо как-то извне сохранять ссылки на динамические объекты.
/// </remarks>
internal sealed partial class GameHudTemplate2 : GameObjectTemplate<Control>
{
    /// <summary>
    /// This stays null until SetLevel is called; building before that throws on the first
    /// GetLevel() dereference.
    /// </summary>
    private GameLevel m_gameLevel;

    public GameLevel GetLevel()
    {
        return m_gameLevel;
    }

    public void SetLevel(GameLevel gameLevel)
    {
        m_gameLevel = gameLevel;
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control control, IInstanceResolver resolver)
    {
        control.Name = "block control"; 
        // All builders share this list, so the returned sequence covers every created object.
        var resources = new List<IDisposable>();
        var contentService = resolver.Resolve<IContentService>();

        // BuildControls runs first, so its dialogs and HUD come before the site objects in the
        // host's Children.
        BuildControls(control, resolver, resources);
        BuildBackground(control, resolver, contentService, resources);
        BuildAudio(control, resolver, contentService, resources);
        BuildSite(control, resolver, resources);

        // This is bound after building, so gestures arriving as UICommands.InputCommand on the
        // control go to the level's HandleInput.
        control.SetCommandHandlers<InputGesture>(UICommands.InputCommand, GetLevel().HandleInput);

        return resources;
    }

    private static void BuildBackground([NotNull] GameObject hostObject, [NotNull] IInstanceResolver resolver, [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> resourses)
    {
        // Background
        var backgroundSpriteSheet = contentService.Load<SpriteSheet>(@"Graphics\random_ground");
        // The resolver receives the loaded sheet as the sprite's argument; layer Background at
        // depth 0 places it under the other sprites.
        var backgroundSprite = resolver.Resolve<ImageSprite, SpriteSheet>(backgroundSpriteSheet);
        backgroundSprite.LayerId = SpriteLayerId.Background;
        backgroundSprite.LayerDepth = 0.0f;
        resourses.Add(backgroundSprite);
        // The sprite is attached as a functionality of the host, not as a child object.
        hostObject.Functionalities.Add(backgroundSprite);
    }

    /// <summary>
    /// The popup text is looked up by the enum member's name in GlobalResources; for example,
    /// member Foo reads key "Foo", and a missing key yields null text.
    /// </summary>
    private static void BuildHelpPopup(Rectangle popuppPosition, HelpPopupId helpPopupId, [NotNull] IInstanceResolver resolver, [NotNull] GameObject hostObject, [NotNull] HelpPopupTracker popupTracker, [NotNull] GameLevel gameLevel)
    {
        HelpPopupTemplate template;
        var context = new HelpPopupContext();
        context.Parent = hostObject;
        context.Tracker = popupTracker;
        context.Level = gameLevel;

        template = new HelpPopupTemplate
            {
                PopupPosition = popuppPosition,
                Text = GlobalResources.ResourceManager.GetString(helpPopupId.ToString(), GlobalResources.Culture)
            };
        context.Dialog = template.Build(resolver);
        context.Dialog.Name = StringTable.GetString(-144771317);
        context.Parent.Children.Add(context.Dialog);
        // The dialog opens modally, with the context's OnShown and OnBeforeDetaching as show and
        // hide callbacks; neither the dialog nor the context goes into a resource list.
        context.Dialog.ShowModal(actionOnShow: context.OnShown, actionOnHide: context.OnBeforeDetaching);
    }

    private void BuildForegroundEffect([NotNull] GameObject hostObject, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> resourses)
    {
        // When the level has no RegularDone model, no overlay is built.
        if (GetLevel().RegularDone == null)
        {
            return;
        }

        var overlayTemplate = new FpsOverlayTemplate();
        overlayTemplate.Model = GetLevel().RegularDone;
        // The overlay is built as a TemplatedGameObject and, like the other objects, is both a
        // child of the host and a tracked resource.
        var overlay = overlayTemplate.Build<TemplatedGameObject>(resolver);
        hostObject.Children.Add(overlay);
        resourses.Add(overlay);
    }

    private void BuildSite([NotNull] GameObject hostObject, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> resourses)
    {
        // Each building follows the same steps: set the level's model on a template, build it,
        // record it for disposal, then add it under the host.
        var meadowTemplate = new MeadowTemplate();
        meadowTemplate.SetMeadow(GetLevel().Meadow);
        var meadowObject = meadowTemplate.Build(resolver);
        resourses.Add(meadowObject);
        hostObject.Children.Add(meadowObject);

        var storehouseTemplate = new StorehouseGameObject();
        storehouseTemplate.SetBuilding(GetLevel().Storehouse);
        // Besides its building, the storehouse template also gets the whole level.
        storehouseTemplate.GameLevel = GetLevel();
        var storehouseObject = storehouseTemplate.Build(resolver);
        resourses.Add(storehouseObject);
        hostObject.Children.Add(storehouseObject);

        var wellTemplate = new WellBuildingTemplate();
        wellTemplate.SetBuilding(GetLevel().Well);
        wellTemplate.SetGameLevel(GetLevel());
        var wellObject = wellTemplate.Build(resolver);
        resourses.Add(wellObject);
        hostObject.Children.Add(wellObject);

        var carTemplate = new CarSoundTemplate();
        carTemplate.SetBuilding(GetLevel().Car);
        var carObject = carTemplate.Build(resolver);
        resourses.Add(carObject);
        hostObject.Children.Add(carObject);

        var airplaneTemplate = new AirplaneTemplate();
        airplaneTemplate.SetBuilding(GetLevel().Airplane);
        var airplaneObject = airplaneTemplate.Build(resolver);
        resourses.Add(airplaneObject);
        hostObject.Children.Add(airplaneObject);

        // Only the selector itself is recorded, and it is not added to Children; it receives the
        // host and resolver through its constructor and the level's ProducingBuildings as
        // ItemsSource.
        var factoryTemplate = new TemplateSelector<ProducingBuildingSite>(hostObject, resolver) {ItemsSource = GetLevel().ProducingBuildings};
        resourses.Add(factoryTemplate);
    }

    private void BuildAudio([NotNull] GameObject hostObject, [NotNull] IInstanceResolver resolver, [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> resourses)
    {
        // SFX Emitter
        var soundEmitter = resolver.Resolve<SoundEmitter>();
        // The emitter is a functionality of the host, and the sound effects below are its
        // children.
        hostObject.Functionalities.Add(soundEmitter);
        resourses.Add(soundEmitter);

        // This publishes the emitter on the level so the level's own code can use it.
        GetLevel().CommonSound = soundEmitter;

        // Компоненты, предоставляющие различные звуки
        var waterEffectSound = contentService.Load<Sound>(@"Sound\splash_water");

        // The splash plays once per trigger rather than looping, and the level keeps it as
        // WaterSound.
        var water = new SoundEffect(waterEffectSound) { IsLooped = false };
        soundEmitter.Children.Add(water);
        resourses.Add(water);
        GetLevel().WaterSound = water;

        var takePackSound = contentService.Load<Sound>(@"Sound\take_pack");
        // The take_pack sound is also non-looping and is stored on the level as GrowPackSound.
        var takePack = new SoundEffect(takePackSound) { IsLooped = false };
        soundEmitter.Children.Add(takePack);
        resourses.Add(takePack);
        GetLevel().GrowPackSound = takePack;
    }
}
