/*
 * Builds two screens from templates: a loading screen that fills a SplashScreen's sprite and label
 * slots, and the in-level HUD for a GameLevel with menu button, animal buttons, status bar, goals
 * panel and upgrade-level canvases for the train and airplane. Each template's BuildGameObject
 * creates controls through the instance resolver, attaches them to the instance as children or
 * functionalities, and returns every created disposable so the caller owns their cleanup. The HUD
 * drives its canvases through bindings: the building's current level picks which canvas is
 * visible, its state shows or hides the inner canvas, and its progress picks an animation and a
 * vertical offset.
 */
using System;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Managers;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

/// <summary>
/// Layer must be assigned before building; each built sprite and the label is stored on it, so a
/// null Layer throws at the first assignment.
/// </summary>
internal sealed class LoadingScreenTemplate : GameObjectTemplate<TemplatedGameObject>
{
	public SplashScreen Layer
	{
		get;
		set;
	}

	/// <summary>
	/// Sprites go into Functionalities and the label into Children, and layer depths order them:
	/// background at 0.0, the two UI sprites at 0.1, the animated sprite and label at 1.0.
	/// </summary>
	protected override IEnumerable<IDisposable> BuildGameObject(TemplatedGameObject instance, IInstanceResolver instanceResolver)
	{
		var disposables = new List<IDisposable>();

		var contentService = instanceResolver.Resolve<IContentService>();

		// Full-screen background sprite, stored as the splash screen's BackgroundSprite.
		var loadingSpriteSheet = contentService.Load<SpriteSheet>(StringTable.GetString(-144771374));
		var loadingSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(loadingSpriteSheet);
		loadingSprite.Color = Color.White;
		loadingSprite.Scale = new Vector2(800.0f, 480.0f);
		loadingSprite.LayerDepth = 0.0f;
		loadingSprite.LayerId = SpriteLayerId.Background;
		Layer.BackgroundSprite = loadingSprite;
		instance.Functionalities.Add(loadingSprite);
		disposables.Add(loadingSprite);

		// Black-tinted UI sprite handed to the splash screen as IntroSprite.
		var alphaSpriteSheet = contentService.Load<SpriteSheet>(StringTable.GetString(-144771531));
		var alphaSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(alphaSpriteSheet);
		alphaSprite.Color = Color.Black;
		alphaSprite.LayerDepth = 0.1f;
		alphaSprite.LayerId = SpriteLayerId.UI;
		instance.Functionalities.Add(alphaSprite);
		disposables.Add(alphaSprite);
		Layer.IntroSprite = alphaSprite;

		// White UI sprite stored as ActiveSprite.
		var brushSpriteSheet = contentService.Load<SpriteSheet>(StringTable.GetString(-144771579));
		var brushSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(brushSpriteSheet);
		brushSprite.Color = Color.White;
		brushSprite.LayerDepth = 0.1f;
		brushSprite.LayerId = SpriteLayerId.UI;
		instance.Functionalities.Add(brushSprite);
		disposables.Add(brushSprite);
		Layer.ActiveSprite = brushSprite;

		// Animated sprite at (0, 300); its animation starts here, before the splash screen
		// receives it as FallbackSprite.
		var crossAnimationSpriteSheet = contentService.Load<SpriteSheet>(StringTable.GetString(-144771559));
		var crossAnimationSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(crossAnimationSpriteSheet);
		crossAnimationSprite.LayerDepth = 1.0f;
		crossAnimationSprite.LayerId = SpriteLayerId.UI;
		crossAnimationSprite.Position = new Vector2(0, 300);
		crossAnimationSprite.PlayAnimation();
		instance.Functionalities.Add(crossAnimationSprite);
		disposables.Add(crossAnimationSprite);
		Layer.FallbackSprite = crossAnimationSprite;

		var labelTemplate = new LabelTemplate
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144775234)))
		};
		// Both text parts are appended before Position is computed, so TextSize covers the whole
		// string.
		var loadingLabel = labelTemplate.Build<Label>(instanceResolver);
		loadingLabel.Text.Append(GlobalResources.DefaultLoading);
		loadingLabel.Text.Append(StringTable.GetString(-144771475));
		loadingLabel.LayerDepth = 1.0f;
		// Centers the label on x = 400; a 200-pixel-wide text lands at x = 300.
		loadingLabel.Position = new Vector2(400.0f - loadingLabel.TextSize.X / 2.0f, 230.0f);
		loadingLabel.LayerId = SpriteLayerId.UI;
		instance.Children.Add(loadingLabel);
		disposables.Add(loadingLabel);
		Layer.StatusLabel = loadingLabel;

		// The caller disposes these; the splash screen only keeps references.
		return disposables;
	}
}

/// <summary>
/// Level must be set before Build; every part of the HUD reads from it.
/// </summary>
internal sealed class GameHudTemplate : GameObjectTemplate<Control>
{
	public GameLevel Level
	{
		get;
		set;
	}

	protected override IEnumerable<IDisposable> BuildGameObject(Control instance, IInstanceResolver instanceResolver)
	{
		var disposables = new List<IDisposable>();

		// The menu button and its dialog are added first, so they come before the other HUD
		// children in the instance's child list.
		AddMenuButton(instance, instanceResolver, disposables);

		var animalButtonsTemplate = new AnimalButtonsTemplate {AnimalButtons = Level.AnimalButtons};
		var animalButtonsControl = animalButtonsTemplate.Build(instanceResolver);
		disposables.Add(animalButtonsControl);
		instance.Children.Add(animalButtonsControl);

		// add status bar
		var template = new StatusBarTemplate {StatusBar = Level.StatusBar, GameLevel = Level};
		var statusBarControl = template.Build(instanceResolver);
		disposables.Add(statusBarControl);
		instance.Children.Add(statusBarControl);

		// Goals and level are passed to the template before Build so the panel is constructed with
		// them.
		var goalsPanelTemplate = new GoalsPanelTemplate();
		goalsPanelTemplate.SetLevelGoals(Level.LevelGoals);
		goalsPanelTemplate.SetGameLevel(Level);
		var goalsPanelControl = goalsPanelTemplate.Build(instanceResolver);
		disposables.Add(goalsPanelControl);
		instance.Children.Add(goalsPanelControl);

		// The train graphics come from Level.Car and the airplane graphics from Level.Airplane.
		AddTrain(instance, instanceResolver, disposables, Level.Car);
		AddBuilding(instance, instanceResolver, disposables, Level.Airplane);

		return disposables;
	}

	/// <summary>
	/// For each car level from CurrentLevel up to GetAppliedLevel inclusive, builds an outer canvas
	/// shown only at that level, wrapping an inner skinned canvas; if CurrentLevel already exceeds
	/// the applied level, no canvases are built and the final call gets an empty dictionary.
	/// </summary>
	private static void AddTrain(GameObject instance, IInstanceResolver instanceResolver, List<IDisposable> disposables, Car car)
	{
		var canvases = new Dictionary<Int32, Canvas>();
		for (var extension = car.CurrentLevel; extension <= car.GetAppliedLevel(); extension++)
		{
			var template = new CanvasTemplate();
			var canvas = template.Build<Canvas>(instanceResolver);
			canvas.LayerId = SpriteLayerId.UI;
			canvas.LayerDepth = 0.5f;
			canvas.Position = new Vector2(0.0f, 0.0f);
			canvas.Size = new Vector2(0.0f, 0.0f);
			canvas.Visibility = false;

			// The copy is needed because a for-loop variable is shared by all iterations;
			// capturing extension directly would make every converter compare against its value
			// after the loop.
			var level = extension;
			var visibilityConverter = new LambdaConverter<Int32, Boolean>(inputValue => inputValue == level);
			disposables.Add(visibilityConverter);
			visibilityConverter.SetBinding(ValueConverterBase<Int32, Boolean>.InputValueProperty, car, Building.CurrentLevelProperty);
			canvas.SetBinding(Control.VisibilityProperty, visibilityConverter, ValueConverterBase<Int32, Boolean>.OutputValueProperty);

			// Skin names are a prefix plus the level plus one, so level 0 uses suffix 1 and level
			// 2 uses suffix 3.
			var canvasTemplate = new CanvasTemplate
			{
				Skin = new SpriteSheetSkin(StringTable.GetString(-144776954) + (extension + 1))
			};
			var surfaceCanvas = canvasTemplate.Build<Canvas>(instanceResolver);

			disposables.Add(canvas);
			canvas.Children.Add(surfaceCanvas);
			instance.Children.Add(canvas);
			disposables.Add(surfaceCanvas);
			// The dictionary holds the inner canvas, which is the one later moved and animated;
			// the outer one only toggles visibility by level.
			canvases.Add(extension, surfaceCanvas);
		}
		// Passes 40 progress bands, so the train canvas moves in 175 / 40 = 4.375 pixel steps.
		AddBuilding(car, canvases, 40, instance, disposables);
	}

	/// <summary>
	/// Same construction as AddTrain, but for the airplane with its own skin prefix.
	/// </summary>
	private static void AddBuilding(GameObject instance, IInstanceResolver instanceResolver, List<IDisposable> disposables, Airplane airplane)
	{
		var canvases = new Dictionary<Int32, Canvas>();
		for (var canvasIndex = airplane.CurrentLevel; canvasIndex <= airplane.GetAppliedLevel(); canvasIndex++)
		{
			var template = new CanvasTemplate();
			var canvas = template.Build<Canvas>(instanceResolver);
			canvas.LayerId = SpriteLayerId.UI;
			canvas.LayerDepth = 0.5f;
			canvas.Position = new Vector2(0.0f, 0.0f);
			canvas.Size = new Vector2(0.0f, 0.0f);
			canvas.Visibility = false;

			var level = canvasIndex;
			var visibilityConverter = new LambdaConverter<Int32, Boolean>((Int32 inputValue) => inputValue == level);
			disposables.Add(visibilityConverter);
			visibilityConverter.SetBinding(ValueConverterBase<Int32, Boolean>.InputValueProperty, airplane, Building.CurrentLevelProperty);
			canvas.SetBinding(Control.VisibilityProperty, visibilityConverter, ValueConverterBase<Int32, Boolean>.OutputValueProperty);

			var canvasTemplate = new CanvasTemplate
			{
				Skin = new SpriteSheetSkin(StringTable.GetString(-144776911) + (canvasIndex + 1))
			};
			var surfaceCanvas = canvasTemplate.Build<Canvas>(instanceResolver);

			disposables.Add(canvas);
			canvas.Children.Add(surfaceCanvas);
			instance.Children.Add(canvas);
			disposables.Add(surfaceCanvas);
			canvases.Add(canvasIndex, surfaceCanvas);
		}
		// Airplane progress uses 5 bands, so its canvas moves in 35 pixel steps.
		AddBuilding(airplane, canvases, 5, instance, disposables);
	}

	/// <summary>
	/// Wires each inner canvas to the building through three bindings: state to visibility,
	/// progress above zero to an animation choice, and progress to a vertical offset.
	/// </summary>
	private static void AddBuilding(Building building, Dictionary<Int32, Canvas> canvases, Int32 count, GameObject instance, ICollection<IDisposable> disposables)
	{
		foreach (var level_canvas in canvases)
		{
			var canvas = level_canvas.Value;
			// Each canvas gets its own state manager; it is both attached to the instance and
			// listed for disposal.
			var stateManager = new StateManager<BuildingState>();
			disposables.Add(stateManager);

			var idleStateSequence = new List<IPlayback>();
			// Idle hides the inner canvas and Working shows it, so the graphic appears only while
			// the building works.
			idleStateSequence.Add(new PropertyValuePlayback<bool>(canvas, Control.VisibilityProperty, () => false, () => false));
			stateManager.RegisterNewStateSequence(BuildingState.Idle, idleStateSequence);

			var workingStateSequence = new List<IPlayback>();
			workingStateSequence.Add(new PropertyValuePlayback<bool>(canvas, Control.VisibilityProperty, () => true, () => false));
			stateManager.RegisterNewStateSequence(BuildingState.Working, workingStateSequence);

			// Binding to Building.StateProperty makes the state manager follow the building's
			// state.
			stateManager.SetBinding(StateManager<BuildingState>.StateProperty, building, Building.StateProperty);
			instance.Functionalities.Add(stateManager);

			// True as soon as progress is above zero; a progress of exactly 0 selects the false
			// sequence.
			var converter = new LambdaConverter<float, bool>((float inputValue) => inputValue > 0);
			disposables.Add(converter);
			converter.SetBinding(ValueConverterBase<float, bool>.InputValueProperty, building, Building.CurrentProgressProperty);

			// Switches between two animations on the canvas's skin sprite depending on whether
			// progress has started.
			var ratioStateManager = new StateManager<bool>();
			disposables.Add(ratioStateManager);
			var trueSequence = new List<IPlayback>();
			trueSequence.Add(new AnimationPlayback(StringTable.GetString(-144775273))
			{
				Sprite = canvas.SkinSprite
			});
			ratioStateManager.RegisterNewStateSequence(true, trueSequence);
			var falseSequence = new List<IPlayback>();
			falseSequence.Add(new AnimationPlayback(StringTable.GetString(-144775225))
			{
				Sprite = canvas.SkinSprite
			});
			ratioStateManager.RegisterNewStateSequence(false, falseSequence);
			ratioStateManager.SetBinding(StateManager<bool>.StateProperty, converter, ValueConverterBase<float, bool>.OutputValueProperty);
			instance.Functionalities.Add(ratioStateManager);

			// With count 40 and progress 0.51, 0.51 / 0.025 gives 20.4, truncated to 20, offset
			// (0, 87.5).
			var moveConverter = new LambdaConverter<float, Vector2>(inputValue =>
			{
				// Splits progress into count equal bands and clamps the band index to 0..count, so
				// the canvas steps down 175 / count pixels per band, 175 pixels at full progress. Example with count 5: progress 0.5
				// gives 0.5 / 0.2 = 2.5, truncated to 2, offset (0, 70); progress 1.0 gives index
				// 5, offset (0, 175); negative progress clamps to 0.
				var index = Math.Max(0, Math.Min(count, (int)(inputValue / (1.0f / count))));
				return new Vector2(0, index * 175.0f / count);
			});
			// The offset replaces the canvas Position, so any position set earlier on the inner
			// canvas is overridden by progress.
			moveConverter.SetBinding(ValueConverterBase<float, Vector2>.InputValueProperty, building, Building.CurrentProgressProperty);
			canvas.SetBinding(Control.PositionProperty, moveConverter, ValueConverterBase<float, Vector2>.OutputValueProperty);
			disposables.Add(moveConverter);
		}
	}

	/// <summary>
	/// Builds the pause dialog and the menu button that opens it, both attached to the HUD
	/// instance.
	/// </summary>
	private void AddMenuButton(Control instance, IInstanceResolver instanceResolver, List<IDisposable> disposables)
	{
		var dialogTemplate = new GameMenuDialogTemplate() {Level = Level};
		// The pause dialog is built and attached up front; the button pauses the level and sets
		// the dialog's LockedVisibility on click.
		var dialog = dialogTemplate.Build<Dialog>(instanceResolver);
		// The dialog is added to the HUD before the button, so it precedes the button among the
		// children.
		disposables.Add(dialog);
		instance.Children.Add(dialog);
		var buttonTemplate = new ButtonTemplate
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 140, 55),
			ClickSound = StringTable.GetString(-144775260)
		};
		var menuButton = buttonTemplate.Build<Button>(instanceResolver);
		menuButton.Name = StringTable.GetString(-144776933);
		menuButton.Position = new Vector2(5.0f, 423.0f);
		menuButton.HorizontalAlignment = Alignment.Near;
		menuButton.VerticalAlignment = Alignment.Near;
		menuButton.LayerDepth = 0.1f;
		menuButton.LayerId = SpriteLayerId.UI;
		var menuLabelTemplate = new LabelTemplate()
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
		};
		var menuLabel = menuLabelTemplate.Build<Label>(instanceResolver);
		menuLabel.Name = StringTable.GetString(-144776854);
		menuLabel.Text.Append(GlobalResources.Menu);
		// The gamepad Back key raises the same Click as a tap on the button.
		menuButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
		// The handler captures the local dialog and reads Level when it runs, pausing the level
		// before locking the dialog visible.
		menuButton.Click += (_1, _2) => { Level.IsPaused = true; dialog.LockedVisibility = true; };
		disposables.Add(menuButton);
		disposables.Add(menuLabel);
		menuButton.Children.Add(menuLabel);
		instance.Children.Add(menuButton);
	}
}
