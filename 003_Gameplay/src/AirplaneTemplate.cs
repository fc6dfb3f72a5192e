/*
 * Builds the visual object for an airplane building by attaching sound setup, canvases, work
 * sounds and an upgrade button to one control, in that order, and gathering every disposable they
 * create into a list returned to the caller. The work-sound step sets up a state manager bound to
 * the building's state, so the airplane is hidden and its working sound plays while the state is
 * Working.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;

internal sealed class AirplaneTemplate : BuildingTemplate<Airplane>
{
    /// <summary>
    /// X follows the building's placement plus 60 while Y stays fixed at 375, so a placement X of
    /// 200 gives (260, 375).
    /// </summary>
    protected override Vector2 GetUpgradeButtonPosition()
    {
        return new Vector2(GetBuilding().GetPlacement().X + 60, 375);
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Those objects will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver resolver)
    {
        // Nothing here disposes these objects, so the caller takes ownership of the returned list.
        var disposableList = new List<IDisposable>();
        var contentService = resolver.Resolve<IContentService>();

        InitializeSound(gameObject, resolver, disposableList);

        BuildCanvases(gameObject, resolver, contentService, disposableList, GetBuilding());

        BuildWorkSounds(gameObject, resolver, contentService, disposableList, GetBuilding());

        BuildUpgradeButton(gameObject, resolver, contentService, disposableList, GetBuilding());

        gameObject.LayerDepth = 0.1f;

        return disposableList;
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Those objects will be disposed later.")]
    protected override void BuildWorkSounds([NotNull] GameObject gameObject, [NotNull] IInstanceResolver resolver, [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> disposableList, [NotNull] Airplane dataContext)
    {
        // Without a working sound file the method stops before any state manager exists, so the
        // airplane then never hides while Working.
        if (dataContext.GetLevelProperties().WorkingSoundFileName == null)
            return;

        var soundWorking = contentService.Load<Sound>(dataContext.GetLevelProperties().WorkingSoundFileName);
        var soundEffectWorking = new SoundEffect(soundWorking)
        {
            IsLooped = false,
        };
        GetSoundEmitter().Children.Add(soundEffectWorking);
        disposableList.Add(soundEffectWorking);

        // Pairs building states with playbacks; the Idle and Working sequences below are
        // registered as new-state sequences.
        var stateManager = new StateManager<BuildingState>();

        // The building is shown again once it returns to Idle.
        stateManager.RegisterNewStateSequence(BuildingState.Idle, new PropertyValuePlayback<bool>(gameObject, Control.VisibilityProperty, () => true, () => true));

        // Entering Working hides the control and plays the working sound through the shared
        // emitter, which already holds the effect as a child.
        var workingPlayback = new List<IPlayback>()
        {
            new PropertyValuePlayback<bool>(gameObject, Control.VisibilityProperty, () => false, () => false),
            new SoundPlayback(GetSoundEmitter(), soundEffectWorking),
        };
        stateManager.RegisterNewStateSequence(BuildingState.Working, workingPlayback);

        // The finished sound is optional and is registered as Working's old-state sequence, the
        // playbacks tied to the state Working.
        if (dataContext.GetLevelProperties().WorkFinishedSoundFileName != null)
        {
            var soundWorkFinished = contentService.Load<Sound>(dataContext.GetLevelProperties().WorkFinishedSoundFileName);
            var soundEffectWorkFinished = new SoundEffect(soundWorkFinished)
            {
                IsLooped = false,
            };
            GetSoundEmitter().Children.Add(soundEffectWorkFinished);
            disposableList.Add(soundEffectWorkFinished);

            var workingOldPlayback = new List<IPlayback>() 
            {
                new SoundPlayback(GetSoundEmitter(), soundEffectWorkFinished),
            };
            stateManager.RegisterOldStateSequence(BuildingState.Working, workingOldPlayback);
        }

        // This binding to the airplane's state is what drives the transitions, and adding the
        // manager as a functionality ties it to the control.
        stateManager.SetBinding(StateManager<BuildingState>.StateProperty, dataContext, Building.StateProperty);
        gameObject.Functionalities.Add(stateManager);
    }
}
