/*
 * Builds a seven-page help and credits dialog on an 800 by 480 canvas, with the current page held
 * in a shared ValueModel whose Value runs from 0 to 6. BuildGameObject sizes the dialog and calls
 * the private Build. Build adds the background panel, the previous, next and close buttons, the
 * seven page canvases and a Back-key button. Each page's visibility, and each arrow button's
 * enabled and visible state, is bound to the model's Value, and the click handlers step that Value
 * by one within 0..6. SetState has to be called before building, and every created control is
 * collected into a disposables list returned to the caller.
 */
using System;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Templates;
using CYVEREX.Framework.Templates;
using FontSkin = CYVEREX.Framework.UI.Skins.FontSkin;
using SpriteSheetSkin = CYVEREX.Framework.UI.Skins.SpriteSheetSkin;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

sealed class HelpDialogTemplate : GameObjectTemplate<Dialog>
{
	/// <summary>
	/// Page-index model. The bindings capture the instance present at build time, while the click
	/// handlers read the field or GetState() when clicked, so replacing it after building leaves
	/// the bindings on the old model.
	/// </summary>
	private ValueModel viewModel;

	public ValueModel GetState()
	{
		return viewModel;
	}

	public void SetState(ValueModel value)
	{
		viewModel = value;
	}

	/// <summary>
	/// Fixes the dialog at the origin with size 800 by 480 before Build fills it. The returned list
	/// holds each control Build created.
	/// </summary>
	protected override IEnumerable<IDisposable> BuildGameObject(Dialog dialog, IInstanceResolver resolver)
	{
		var more = new List<IDisposable>();
		dialog.Position = new Vector2(0, 0);
		dialog.Size = new Vector2(800, 480);

		this.Build(dialog, resolver, more);
		return more;
	}

	/// <summary>
	/// Adds the close button, labelled with the localized OK text. Unlike the arrow buttons it has
	/// no binding to the page model, so it stays on every page.
	/// </summary>
	private static void BuildItemPanel(Dialog dialog, CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{

		var buttons = new ButtonTemplate()
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 179, 53),
			ClickSound = StringTable.GetString(-144775260)
		}.Build(resolver);

		buttons.Name = StringTable.GetString(-144776933);
		buttons.Position = new Vector2(309, 410);
		buttons.HorizontalAlignment = Alignment.Center;
		buttons.VerticalAlignment = Alignment.Center;

		var title = new LabelTemplate()
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144775234))),
		}.Build<Label>(resolver);
		title.Name = StringTable.GetString(-144774047);
		title.Text.Append(GlobalResources.OK);

		// The handler captures the dialog passed in, which is why this overload takes the dialog
		// as well as the canvas.
		buttons.Click += delegate { dialog.Close(); };
		disposables.Add(buttons);
		disposables.Add(title);

		buttons.Children.Add(title);
		canvas.Children.Add(buttons);
	}

	/// <summary>
	/// Places one centered text block at (left, top), width pixels wide. The credit pages use width
	/// 800 at left 0 for full-width lines, and width 400 at left 0 or 400 for the two columns.
	/// </summary>
	private static void BuildText(IInstanceResolver resolver, List<IDisposable> disposables, CYVEREX.Framework.UI.Controls.Canvas canvas, string text, int left, int width, int top)
	{
		var top1 = new StaticTextTemplate()
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
			Width = width,
			Text = text,
			Color = GameColors.LabelOnDialogBackgroundColor

		}.Build(resolver);

		top1.HorizontalAlignment = Alignment.Center;
		top1.Position = new Vector2(left, top);

		disposables.Add(top1);
		canvas.Children.Add(top1);
	}

	/// <summary>
	/// Single-caption form: wraps subtext in a one-element array and forwards to the array
	/// overload.
	/// </summary>
	private static void BuildText(IInstanceResolver resolver, List<IDisposable> disposables, CYVEREX.Framework.UI.Controls.Canvas canvas, string text, string subtext, Vector2 baseVec, Vector2 portVec, int art)
	{
		BuildText(resolver, disposables, canvas, text, new string[]{subtext},baseVec,portVec,art);
	}

	/// <summary>
	/// Draws a picture at baseVec, using a sprite-sheet skin whose name is a fixed prefix joined
	/// with text. Then it stacks one text block per subtext entry starting at portVec, each art
	/// pixels wide.
	/// </summary>
	private static void BuildText(IInstanceResolver resolver, List<IDisposable> disposables, CYVEREX.Framework.UI.Controls.Canvas canvas, string text, string[] subtext, Vector2 baseVec, Vector2 portVec, int art)
	{
		var panel = new CanvasTemplate()
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144792938) + text),
		}.Build(resolver);

		panel.Position = baseVec;
		disposables.Add(panel);
		canvas.Children.Add(panel);
		// An empty array yields only the picture, as the third picture on page 0 shows. Each
		// further entry moves down 100 pixels, so BuildBear's two bear hints land at (320, 70) and
		// (320, 170).
		for (int i = 0; i < subtext.Length; i++)
		{
			string str = subtext[i];

			var top1 = new StaticTextTemplate()
			{
				Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
				Width = art,
				Text = str,
				Color = GameColors.LabelOnDialogBackgroundColor
			}.Build(resolver);
			top1.Gap = -5;
			top1.Position = new Vector2(portVec.X, portVec.Y + i * 100);
			disposables.Add(top1);
			canvas.Children.Add(top1);
		}
	}

	/// <summary>
	/// Page 0: three hint pictures with captions, plus a caption-less picture at (555, 150). All of
	/// them are added to a fresh child canvas, so that one control can be shown or hidden as a
	/// whole.
	/// </summary>
	private static Control BuildInfo(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, StringTable.GetString(-144792850), GlobalResources.GrassHint, new Vector2(70, 20), new Vector2(320, 50), 400);

		BuildText(resolver, disposables, more, StringTable.GetString(-144792895), GlobalResources.ProductHint, new Vector2(70, 150), new Vector2(310, 180), 250);
		BuildText(resolver, disposables, more, StringTable.GetString(-144792880), new string[0], new Vector2(555, 150), new Vector2(0, 0), 0);

		BuildText(resolver, disposables, more, StringTable.GetString(-144793053), GlobalResources.BuildingProduceHint,
			new Vector2(75, 285), new Vector2(410, 315), 370);

		return more;
	}

	/// <summary>
	/// Page 1: a picture with two stacked hints, then a second picture with one hint further down.
	/// </summary>
	private static Control BuildBear(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, StringTable.GetString(-144793038), new[] { GlobalResources.BearHint, GlobalResources.BearClickHint }, new Vector2(73, 70), new Vector2(320, 70), 430);
		BuildText(resolver, disposables, more, StringTable.GetString(-144793083), GlobalResources.WellHint, new Vector2(73, 240), new Vector2(430, 270), 330);
		return more;
	}

	/// <summary>
	/// Page 2: two pictures, each with a single hint to its right, both with 364-pixel text.
	/// </summary>
	private static Control BuildDepot(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, StringTable.GetString(-144793068), GlobalResources.DepotFullHint, new Vector2(100, 90), new Vector2(327, 110), 364);
		BuildText(resolver, disposables, more, StringTable.GetString(-144792985), GlobalResources.AirplaneHint, new Vector2(100, 218), new Vector2(337, 250), 364);

		return more;
	}

	/// <summary>
	/// Page 3: six full-width credit lines at tops 83 to 331, paired 40 pixels apart, with 64
	/// pixels between pairs.
	/// </summary>
	private static Control BuildCreatorsOriginal(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsOriginalPc, 0, 800, 83);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsDevnameRalnotra, 0, 800, 123);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsIphone, 0, 800, 187);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsDevnameNorvator, 0, 800, 227);

		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsPublished, 0, 800, 291);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsMicrosoft, 0, 800, 331);

		return more;
	}

	private static Control BuildCreatorsOriginalM(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsProducing, 0, 400, 130);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsKochergin, 0, 400, 160);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsPm, 0, 400, 220);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsNovitsky, 0, 400, 250);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsArt, 400, 400, 130);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsDupelev, 400, 400, 160);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsProgrammer, 400, 400, 220);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsDupelev, 400, 400, 250);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsNovitsky, 400, 400, 280);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsSyromolotov, 400, 400, 310);
		
		return more;
	}
	/// <summary>
	/// Page 5: two full-width header lines, then role and name lines in two 400-pixel columns,
	/// mostly 20 pixels apart within a group.
	/// </summary>
	private static Control BuildCreatorsOriginalMens(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsOriginalPc, 0, 800, 18);
		BuildText(resolver, disposables, more, GlobalResources.DefaultCreditsDevnameRalnotra, 0, 800, 46);

		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraExProducer, 0, 400, 70);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraPlotnikov, 0, 400, 90);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraArtProducer, 0, 400, 128);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraMichaelis, 0, 400, 148);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraDirector, 0, 400, 192);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraMeleshkevich, 0, 400, 212);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraLeadDeveloper, 0, 400, 253);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraMikhayloff, 0, 400, 273);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraDesigner, 0, 400, 312);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraShalnev, 0, 400, 332);

		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraArtists, 400, 400, 70);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraPribylov, 400, 400, 90);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraPavlov, 400, 400, 110);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraGilda, 400, 400, 130);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotra_lazovskaya, 400, 400, 150);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraBaranovsky, 400, 400, 170);

		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraComposer, 400, 400, 223);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraHmelevsky, 400, 400, 243);

		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraProducer, 400, 400, 282);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraStebakov, 400, 400, 302);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraSoundman, 400, 400, 332);
		BuildText(resolver, disposables, more, GlobalResources.DefaultRalnotraFomin, 400, 400, 352);

		return more;
	}
	/// <summary>
	/// Page 6: the app name, a version line and a clickable support area that opens the contact
	/// address.
	/// </summary>
	private static Control BuildCreatorsIphone(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var more = new CanvasTemplate().Build(resolver);
		disposables.Add(more);
		canvas.Children.Add(more);

		BuildText(resolver, disposables, more, GlobalResources.AppName, 0, 800, 160);
		// The version resource is appended to a fixed prefix string before display.
		BuildText(resolver, disposables, more, StringTable.GetString(-144792970) + GlobalResources.AppVersion, 0, 800, 200);

		// This button has no skin. Its 800 by 80 area starting at y 240 serves as the tap target
		// for the support caption it contains.
		var support = new ButtonTemplate()
		{
			ClickSound = StringTable.GetString(-144775260)
		}.Build(resolver);

		support.Name = StringTable.GetString(-144776933);
		support.Position = new Vector2(0, 240);
		support.Size = new Vector2(800, 80);
		support.HorizontalAlignment = Alignment.Center;
		support.VerticalAlignment = Alignment.Top;

		// Both flags are turned off for this button only; the arrow and close buttons keep their
		// template defaults.
		support.AllowDownIfDown = false;
		support.AllowDragClick = false;
		support.Click += Support_Click;
		disposables.Add(support);
		more.Children.Add(support);

		var labelTemplate = new StaticTextTemplate()
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
			Width = 800,
			Text = GlobalResources.Support + StringTable.GetString(-144792962),
			Color = Color.Blue
		};
		// The template is built twice: first for the blue support caption inside the button, then,
		// after its Text is changed, for the contact line added to the page canvas.
		var labelAttribute = labelTemplate.Build(resolver);

		labelAttribute.HorizontalAlignment = Alignment.Center;

		disposables.Add(labelAttribute);
		support.Children.Add(labelAttribute);

		labelTemplate.Text = GlobalResources.TechContact;
		var label = labelTemplate.Build(resolver);
		label.HorizontalAlignment = Alignment.Center;
		label.Position = new Vector2(0, 270);
		disposables.Add(label);
		more.Children.Add(label);

		return more;
	}

	/// <summary>
	/// Opens the platform web browser at the TechContact resource, the same string shown as the
	/// contact line on page 6.
	/// </summary>
	static void Support_Click(object sender, EventArgs e)
	{
		var webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask();
		webBrowserTask.URL = GlobalResources.TechContact;
		webBrowserTask.Show();
	}
	
	/// <summary>
	/// Builds the backdrop panel first so that every later control is added to it, except the
	/// Back-key button, which goes straight onto the dialog.
	/// </summary>
	private void Build(Dialog dialog, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var dialogTemplate = new CanvasTemplate()
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144774040)),
		};

		var panel = dialogTemplate.Build<CYVEREX.Framework.UI.Controls.Canvas>(resolver);
		panel.Name = StringTable.GetString(-144774068);
		panel.Position = new Vector2(0, 0);
		panel.Size = new Vector2(800, 480);
		panel.LayerDepth = 0.6f;
		panel.LayerId = SpriteLayerId.Dialog;
		dialog.Children.Add(panel);
		disposables.Add(panel);
		// These instance overloads add the previous and next arrow buttons. The static
		// BuildItemPanel overload after them adds the close button.
		BuildText(panel, resolver, disposables);
		BuildItemPanel(panel, resolver, disposables);
		
		BuildItemPanel(dialog, panel, resolver, disposables);


		// List order defines page numbers: index 0 is BuildInfo and index 6 is
		// BuildCreatorsIphone, matching the 0..6 range the arrows enforce.
		var controls = new List<Control>();
		controls.Add(BuildInfo(panel, resolver, disposables));
		controls.Add(BuildBear(panel, resolver, disposables));
		controls.Add(BuildDepot(panel, resolver, disposables));
		controls.Add(BuildCreatorsOriginal(panel, resolver, disposables));
		controls.Add(BuildCreatorsOriginalM(panel, resolver, disposables));
		controls.Add(BuildCreatorsOriginalMens(panel,resolver,disposables));
		controls.Add(BuildCreatorsIphone(panel, resolver, disposables));

		// The count 7 must equal the number of pages added above, and the 6 in the next-button
		// checks must stay one less.
		for (var i = 0; i < 7; i++)
		{
			// Copying the loop variable gives each lambda its own index. Capturing i directly
			// would share one variable that ends at 7, so no page would ever match.
			int i1 = i;

			controls[i].SetBinding(Control.VisibilityProperty, GetState(),
				ValueModel.ValueProperty, test => test == i1);
		}

		// A skinless button at negative coordinates, outside the panel, that exists to carry the
		// gamepad Back-key gesture.
		var button = new CYVEREX.Framework.UI.Controls.Button() { Name = StringTable.GetString(-144773070), Position = new Vector2(-100, -100) };
		button.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));

		button.Click += delegate
		{
			// Steps back one page. At page 0 the handler leaves Value unchanged; at page 3 it
			// moves to page 2.
			if (viewModel.Value > 0)
				viewModel.Value = viewModel.Value - 1;
		};
		dialog.Children.Add(button);


		disposables.Add(button);
	}

	/// <summary>
	/// Adds the previous-page arrow at (120, 415) with a localized caption.
	/// </summary>
	private void BuildText(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var previousButton = new ButtonTemplate()
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 145, 45),
			ClickSound = StringTable.GetString(-144775260)
		}.Build(resolver);

		previousButton.Name = StringTable.GetString(-144776933);
		previousButton.Position = new Vector2(120, 415);
		previousButton.HorizontalAlignment = Alignment.Center;
		previousButton.VerticalAlignment = Alignment.Center;

		// Enabled only while Value is above 0, and visibility follows enabled, so on page 0 the
		// button is hidden rather than just disabled.
		previousButton.SetBinding(Control.EnabledProperty, GetState(), ValueModel.ValueProperty,
			 test => test > 0);
		previousButton.SetBinding(Control.VisibilityProperty, previousButton, Control.EnabledProperty);
		
		// Adds a rightward touch drag to the button's input gestures, next to taps.
		previousButton.InputGestures.Add(new TouchDragGesture(AxisGestureType.MoveRight));

		var prevTitle = new LabelTemplate()
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
		}.Build<Label>(resolver);
		prevTitle.Name = StringTable.GetString(-144773079);
		prevTitle.Text.Append(GlobalResources.DefaultHelpPrev);

		// Repeats the bound condition, so Value never drops below 0 even if Click is raised while
		// the button is disabled.
		previousButton.Click += delegate { if (GetState().Value > 0) { GetState().Value = GetState().Value - 1; } };
		disposables.Add(previousButton);
		disposables.Add(prevTitle);

		previousButton.Children.Add(prevTitle);
		canvas.Children.Add(previousButton);
	}

	/// <summary>
	/// Adds the next-page arrow at (546, 415), mirroring the previous arrow.
	/// </summary>
	private void BuildItemPanel(CYVEREX.Framework.UI.Controls.Canvas canvas, IInstanceResolver resolver, List<IDisposable> disposables)
	{
		var nextButton = new ButtonTemplate()
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 145, 45),
			ClickSound = StringTable.GetString(-144775260)
		}.Build(resolver);

		nextButton.Name = StringTable.GetString(-144776933);
		nextButton.Position = new Vector2(546, 415);
		nextButton.HorizontalAlignment = Alignment.Center;
		nextButton.VerticalAlignment = Alignment.Center;

		// Enabled for pages 0 to 5; on page 6 the binding below hides the button.
		nextButton.SetBinding(Control.EnabledProperty, GetState(), ValueModel.ValueProperty, test => test < 6);
		nextButton.SetBinding(Control.VisibilityProperty, nextButton, Control.EnabledProperty);
		
		// Adds a leftward touch drag to the button's input gestures, the opposite direction of the
		// previous arrow.
		nextButton.InputGestures.Add(new TouchDragGesture(AxisGestureType.MoveLeft));

		var title = new LabelTemplate()
		{
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
		}.Build<Label>(resolver);
		title.Name = StringTable.GetString(-144773079);
		title.Text.Append(GlobalResources.DefaultHelpNext);

		nextButton.Click += next_Click;

		disposables.Add(nextButton);
		disposables.Add(title);
		nextButton.Children.Add(title);
		canvas.Children.Add(nextButton);
	}

	/// <summary>
	/// Advances one page, capped at 6 so it cannot pass the last page. For example, Value 5 becomes
	/// 6, and a further call leaves it at 6.
	/// </summary>
	void next_Click(object sender, EventArgs e)
	{
		if (GetState().Value < 6)
			GetState().Value = GetState().Value + 1;

	}
}
