/*
 * Builds the in-game menu dialog. The layers are a half-transparent black full-screen backdrop, a
 * full-screen input-blocking canvas, and a centered modal window with two 360-wide button columns
 * holding three rows of buttons. Click handlers live on one MenuHandlers object that carries the
 * dialog, the owner and the resolved services. The awards and leaderboard dialogs are built once
 * and added as children of this dialog. Every created control goes into the returned disposables
 * list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Templates;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Skins;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;

internal sealed partial class GameMenuDialogTemplate : GameObjectTemplate<Dialog>
{
	private GameLevel _level;		

	[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
	protected override IEnumerable<IDisposable> BuildGameObject(Dialog gameObject, IInstanceResolver instanceResolver)
	{
		// A single handler object is shared by all buttons, so its fields must be set before any
		// click can fire.
		var handlers = new MenuHandlers();
		handlers.dialog = gameObject;
		handlers.owner = this;
		var result = new List<IDisposable>();

		gameObject.Name = "Dialog";
		var dialogCanvasTemplate = new CanvasTemplate { Skin = new SpriteSheetSkin("ModalWindow/bg", 800, 480) };
		var dialogCanvas = dialogCanvasTemplate.Build(instanceResolver);
		dialogCanvas.Name = "Dialog bg";
		// The skin sprite is stretched to 800x480 and tinted black at 0.5 alpha, which dims the
		// game behind the menu.
		dialogCanvas.SkinSprite.Scale = new Vector2(800, 480);
		dialogCanvas.SkinSprite.Color = new Color(0f, 0f, 0f, 0.5f);
		dialogCanvas.LayerDepth = 0.0f;
		dialogCanvas.LayerId = SpriteLayerId.Dialog;

		// block mouse input under the dialog
		var canvasTemplate = new CanvasTemplate();
		var blockerCanvas = canvasTemplate.Build<Canvas>(instanceResolver);
		blockerCanvas.Position = new Vector2(0,0);
		blockerCanvas.Size = new Vector2(800, 480);
		blockerCanvas.VerticalAlignment = Alignment.Center;
		blockerCanvas.HorizontalAlignment = Alignment.Center;
		// The blocker sits inside the backdrop canvas, and the modal window is added inside the
		// blocker further down.
		dialogCanvas.Children.Add(blockerCanvas);
		result.Add(blockerCanvas);
		// end block mouse input under the dialog
		
		gameObject.Children.Add(dialogCanvas);
		result.Add(dialogCanvas);

		var modalWindowCanvasTemplate = new CanvasTemplate { Skin = new SpriteSheetSkin("ModalWindow/DialogWindow", 760, 390) };
		var modalWindowCanvas = modalWindowCanvasTemplate.Build<Canvas>(instanceResolver);
		modalWindowCanvas.HorizontalAlignment = Alignment.Center;
		modalWindowCanvas.Name = "Modal window";

		var leftButtonsCanvas = new Canvas();
		leftButtonsCanvas.Size = new Vector2(360, 390);
		leftButtonsCanvas.HorizontalAlignment = Alignment.Center;
		// Both columns are centered and then moved apart by opposite 360 left margins, the left
		// one by -360 and the right one by 360.
		leftButtonsCanvas.Margin = new Thickness(-360, 0, 0, 0);
		modalWindowCanvas.Children.Add(leftButtonsCanvas);
		result.Add(leftButtonsCanvas);

		var rightButtonsCanvas = new Canvas();
		rightButtonsCanvas.Size = new Vector2(360, 390);
		rightButtonsCanvas.HorizontalAlignment = Alignment.Center;
		rightButtonsCanvas.Margin = new Thickness(360, 0, 0, 0);
		modalWindowCanvas.Children.Add(rightButtonsCanvas);
		result.Add(rightButtonsCanvas);
		// The first argument is the row index, 0 to 2. Each call pairs a left and a right button
		// on the same row.
		var continueButton = createButtons(0, leftButtonsCanvas, GlobalResources.Continue, instanceResolver, result);
		var restartLevelButton		= createButtons(0, rightButtonsCanvas, GlobalResources.RestartLevel, instanceResolver, result);
					
		var achievementsButton = createButtons(1, leftButtonsCanvas, GlobalResources.Awards, instanceResolver, result);
		var leaderboardButton	= createButtons(1, rightButtonsCanvas, GlobalResources.Leaderboard, instanceResolver, result);
					
		var levelMapButton = createButtons(2, leftButtonsCanvas, GlobalResources.LevelMap, instanceResolver, result);
		var goToMainMenuButton	= createButtons(2, rightButtonsCanvas, GlobalResources.MainMenu, instanceResolver, result);

		// The gamepad Back button triggers Continue.
		continueButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));

		continueButton.Click += handlers.OnContinueClicked;

		handlers.guideHelper = instanceResolver.Resolve<IGuideHelper>();
		// Yes and No labels are stored on the handler object for its handlers to use.
		handlers.buttonLabels = new[] { GlobalResources.Yes, GlobalResources.No };

		restartLevelButton.Click += handlers.OnRestartLevelClicked;
		levelMapButton.Click += handlers.OnLevelMapClicked;
		goToMainMenuButton.Click += handlers.OnMainMenuClicked;

		// The awards dialog is created up front and parented to this dialog so it can be shown
		// from the Awards button.
		var achievementsDialog = new AchievementsDialog();
		handlers.awardsDialog = achievementsDialog.Build(instanceResolver);
		result.Add(handlers.awardsDialog);
		gameObject.Children.Add(handlers.awardsDialog);

		achievementsButton.Click += handlers.OnAwardsClicked;

		var leaderboardDialogTemplate = new LeaderboardDialogTemplate2();
		// The leaderboard dialog is built the same way, and the leaderboard service is resolved
		// for its handler.
		handlers.leaderboardDialog = leaderboardDialogTemplate.Build(instanceResolver);
		result.Add(handlers.leaderboardDialog);
		gameObject.Children.Add(handlers.leaderboardDialog);

		handlers.leaderboardService = instanceResolver.Resolve<LeaderboardService>();
		leaderboardButton.Click += handlers.OnLeaderboardClicked;

		// The modal window is attached last, once all its buttons and handlers are in place.
		blockerCanvas.Children.Add(modalWindowCanvas);
		result.Add(modalWindowCanvas);
		
		return result;
	}

	private sealed partial class MenuHandlers
	{
		/// <summary>
		/// These fields hold the state that the click handlers read, filled in by BuildGameObject.
		/// </summary>
		public IGuideHelper guideHelper;

		public string[] buttonLabels;

		public Dialog awardsDialog;

		public Dialog leaderboardDialog;

		public LeaderboardService leaderboardService;

		public GameMenuDialogTemplate owner;

		public Dialog dialog;
	}
}
