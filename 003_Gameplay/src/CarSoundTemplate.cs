/*
 * Builds the car building's game object by running four setup steps against one shared list of
 * disposables and returning that list. The work-sound step ties a non-looping working sound, and
 * optionally a work-finished sound, to the building's state, and hides the car while it is
 * working. The upgrade button is placed just left of the building's bounds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;

/// <summary>
/// Template of the car building.
/// </summary>
internal sealed class CarSoundTemplate : BuildingTemplate<Car>
{
    /// <summary>
    /// Constructs an instance.
    /// </summary>
    /// <param name="parent">Parent object.</param>
    /// <param name="serviceLocator">Service locator.</param>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Those objects will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control parent, IInstanceResolver serviceLocator)
    {
        // Each helper below appends whatever it creates to this list, so everything the four steps
        // build ends up in the returned collection.
        List<IDisposable> disposables = new List<IDisposable>();
        IContentService contentService = serviceLocator.Resolve<IContentService>();

        this.InitializeSound(parent, serviceLocator, disposables);
        this.BuildCanvases(parent, serviceLocator, contentService, disposables, this.GetBuilding());
        this.BuildWorkSounds(parent, serviceLocator, contentService, disposables, this.GetBuilding());
        this.BuildUpgradeButton(parent, serviceLocator, contentService, disposables, this.GetBuilding());

        parent.LayerDepth = 0.1f;

        return disposables;
    }

    /// <summary>
    /// A method for start/end working sound providing.
    /// </summary>
    /// <param name="parent">Parent object.</param>
    /// <param name="serviceLocator">Service locator.</param>
    /// <param name="contentService">Content service.</param>
    /// <param name="disposables">List of disposabled objects.</param>
    /// <param name="building">Controlled building.</param>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Those objects will be disposed later.")]
    protected override void BuildWorkSounds([NotNull] GameObject parent, [NotNull] IInstanceResolver serviceLocator, [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> disposables, [NotNull] Car building)
    {
        // With no working sound file the method exits before doing anything else. The
        // work-finished sound is not loaded even if it is named, and no state manager is attached,
        // so the parent's visibility is not switched by state.
        if (building.GetLevelProperties().WorkingSoundFileName == (null))
        {
            return;
        }

        Sound workingSound = contentService.Load<Sound>(building.GetLevelProperties().WorkingSoundFileName);
        // IsLooped is false, so the effect does not repeat by itself while the Working state
        // lasts.
        SoundEffect workingSoundEffect = new SoundEffect(workingSound)
                {
                    IsLooped = false
                };
        // The effect is attached to the shared emitter and also listed for disposal. The
        // SoundPlayback below plays it through that same emitter.
        this.GetSoundEmitter().Children.Add(workingSoundEffect);
        disposables.Add(workingSoundEffect);

        // Idle shows the parent and Working hides it while playing the working sound; both
        // getters return the same value, so the property is fixed for the whole state.
        StateManager<BuildingState> stateManager = new StateManager<BuildingState>();
        stateManager.RegisterNewStateSequence(
            BuildingState.Idle,
            new[]
                {
                    new PropertyValuePlayback<bool>(parent, Control.VisibilityProperty, () => true, () => true)
                });
        stateManager.RegisterNewStateSequence(
            BuildingState.Working,
            new List<IPlayback>
                {
                    new PropertyValuePlayback<bool>(parent, Control.VisibilityProperty, () => false, () => false),
                    new SoundPlayback(this.GetSoundEmitter(), workingSoundEffect)
                });
        
        // The work-finished sound is optional and is only reached when a working sound exists,
        // because the early return above skips this whole method otherwise.
        if (building.GetLevelProperties().WorkFinishedSoundFileName != (null))
        {
            Sound finishedWorkingSound = contentService.Load<Sound>(building.GetLevelProperties().WorkFinishedSoundFileName);
            SoundEffect finishedWorkingSoundEffect = new SoundEffect(finishedWorkingSound)
                                                            {
                                                                IsLooped = false
                                                            };
            this.GetSoundEmitter().Children.Add(finishedWorkingSoundEffect);
            disposables.Add(finishedWorkingSoundEffect);

            List<IPlayback> oldSequence = new List<IPlayback>
                                               {
                                                   new SoundPlayback(this.GetSoundEmitter(), finishedWorkingSoundEffect)
                                               };
            // Unlike the two sequences above, this one goes through RegisterOldStateSequence for
            // Working, so it is kept apart from Working's own sequence rather than added to it.
            stateManager.RegisterOldStateSequence(BuildingState.Working, oldSequence);
        }

        // Binding the manager's State to the building's State is what lets building state changes
        // select the registered sequences; without it they would stay idle.
        stateManager.SetBinding(StateManager<BuildingState>.StateProperty, building, Building.StateProperty);
        parent.Functionalities.Add(stateManager);
    }

    /// <summary>
    /// Provides a position for the upgrade button.
    /// </summary>
    /// <returns>A position for the upgrade button.</returns>
    protected override Vector2 GetUpgradeButtonPosition()
    {
        // X sits 40 units left of the building's bounds X and Y is fixed at 375. For bounds
        // starting at X = 200 the button goes to (160, 375).
        return 
            new Vector2(
                            this.GetBuilding().GetBounds().X - 40, 
                            375);            
    }
}
