/*
 * Builds the level's dialogs, HUD and fail arrow under the host object. Each template is fed its
 * model from GetLevel(), built through the resolver, added to the host's Children and recorded in
 * the caller's resource list. One GameHudContext holds the built dialogs, the resolver, the host
 * and the owner. Level events and the popup tracker's PopupShown are subscribed to that context's
 * methods. GetLevel() must already return a level when this runs, since nearly every step
 * dereferences it.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Controls;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

using YFDialog = CYVEREX.Framework.UI.Controls.Dialog;

partial class GameHudTemplate2
{
    private void BuildControls([NotNull] GameObject hostObject, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> resourses)
    {
        // Once this method returns, the context is reached only through the event subscriptions
        // below, whose delegates keep it alive.
        var context = new GameHudContext();
        context.Parent = hostObject;
        context.Resolver = resolver;
        context.Owner = this;

        var depotTemplate = new DepotDialog();
        depotTemplate.SetDepotModel(GetLevel().DepotPrice);
        context.DepotDialog = depotTemplate.Build<YFDialog>(context.Resolver);
        // This subscribes a context method, so the level holds a reference to the context from
        // here on.
        GetLevel().ShowDepot += context.OnShowDepot;
        context.Parent.Children.Add(context.DepotDialog);
        resourses.Add(context.DepotDialog);

        var airplaneDepotTemplate = new AirplaneDepotDialogTemplate();
        airplaneDepotTemplate.SetAirplaneModel(GetLevel().AirplaneWarehouse);
        context.AirplaneDepotDialog = airplaneDepotTemplate.Build<YFDialog>(context.Resolver);
        GetLevel().ShowAirplaneDepot += context.OnShowAirplaneDepot;
        context.Parent.Children.Add(context.AirplaneDepotDialog);
        resourses.Add(context.AirplaneDepotDialog);

        var goalsTemplate = new LevelGoalsDialog();
        goalsTemplate.ActiveGoals = GetLevel().LevelGoals;
        context.GoalDialog = goalsTemplate.Build<YFDialog>(context.Resolver);
        // This hands the context a delegate bound to this template instance, so the context can
        // run OnGoalDialogClosed without its own reference to the level.
        context.OnGoalClosed = OnGoalDialogClosed;
        GetLevel().ShowGoalDialog += context.OnShowGoalDialog;
        context.Parent.Children.Add(context.GoalDialog);
        resourses.Add(context.GoalDialog);

        var completeTemplate = new LevelCompleteDialog();
        completeTemplate.SetModel(GetLevel().MetaLevel);
        context.CompletedDialog = completeTemplate.Build<YFDialog>(context.Resolver);
        GetLevel().Completed += context.OnCompleted;
        context.Parent.Children.Add(context.CompletedDialog);
        resourses.Add(context.CompletedDialog);

        var hudTemplate = new GameHudTemplate();
        hudTemplate.Level = GetLevel();
        // Unlike the dialogs, the HUD is built with the template's own result type.
        var hud = hudTemplate.Build(context.Resolver);
        context.Parent.Children.Add(hud);
        resourses.Add(hud);

        // The arrow follows the level's FailIndicatorModel and draws on the UI sprite layer.
        var arrowTemplate = new FailArrowTemplate { Model = GetLevel().FailIndicatorModel, SpriteLayerId = SpriteLayerId.UI };
        var arrow = arrowTemplate.Build(context.Resolver);
        resourses.Add(arrow);
        context.Parent.Children.Add(arrow);

        // The tracker is resolved from the container here, while OnGoalDialogClosed reaches it
        // through GetLevel().HelpPopupTracker.
        context.PopupTracker = context.Resolver.Resolve<HelpPopupTracker>();
        context.PopupTracker.PopupShown += context.OnPopupShown;
    }

    /// <summary>
    /// It unpauses before asking for the next popup, so any popup that follows appears over a
    /// running level.
    /// </summary>
    private void OnGoalDialogClosed()
    {
        GetLevel().IsPaused = false;
        GetLevel().HelpPopupTracker.TryShowNextPopup();
    }

    private sealed partial class HelpPopupContext
    {
        /// <summary>
        /// BuildHelpPopup fills these fields before showing the dialog, whose show and hide
        /// callbacks are this context's methods.
        /// </summary>
        public YFDialog Dialog;
        public GameObject Parent;
        public HelpPopupTracker Tracker;
        public GameLevel Level;
    }

    private sealed partial class GameHudContext
    {
        /// <summary>
        /// BuildControls sets each dialog field once, to the same dialog it adds under Parent.
        /// </summary>
        public YFDialog DepotDialog;
        public YFDialog AirplaneDepotDialog;
        public YFDialog GoalDialog;
        public Action OnGoalClosed;
        public YFDialog CompletedDialog;
        public HelpPopupTracker PopupTracker;
        /// <summary>
        /// This is a back-reference to the template that built the context.
        /// </summary>
        public GameHudTemplate2 Owner;
        public GameObject Parent;
        /// <summary>
        /// This is the same resolver that BuildControls used for every template.
        /// </summary>
        public IInstanceResolver Resolver;
    }
}
