/*
 * Builds an 800x480 leaderboard dialog from nested canvases, buttons and labels, and hands every
 * object it creates back to the caller as a disposable. BuildRoot runs first. It attaches a
 * full-screen status overlay to the dialog, then a backing canvas that holds the Top, My Stats,
 * Prev, Next and OK buttons, the column headers and the entry list, and finally an off-screen
 * button for the gamepad Back key. Visibility and enabled state are not set once. They are bound
 * to properties of the resolved LeaderboardService, mainly its State and paging flags, so the
 * dialog changes as the service changes. Click handling goes through small scope objects that
 * carry the service or owning dialog into each handler.
 */
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;


internal sealed partial class LeaderboardDialogTemplate2 : GameObjectTemplate<Dialog>
{
    
    /// <summary>
    /// Fixes the dialog's bounds, builds the whole tree under it and returns the collected objects
    /// so the caller can dispose of them together.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<System.IDisposable> BuildGameObject(Dialog gameObject, IInstanceResolver injector)
    {
        // Every Build* helper appends the objects it creates to this shared list. Anything not
        // added here is not returned for disposal.
        System.Collections.Generic.List<System.IDisposable> results = new System.Collections.Generic.List<System.IDisposable>();
        gameObject.Position = new Vector2(0, 0);
        // 800x480 matches the full-screen sizes used by the overlay button, the backing canvas and
        // the overlay's text canvas, so those children cover the dialog exactly.
        gameObject.Size = new Vector2(800, 480);
BuildRoot(gameObject, injector, results);
return results;
    }
    /// <summary>
    /// The Top button sits inside its own 300x53 canvas at (65,20). Two bindings control it: the
    /// canvas follows CanPageUp, while the button itself follows State == Ready.
    /// </summary>
    private static void BuildTopButton(Canvas gameObject, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
TopButtonScope __scope = new TopButtonScope();
// The scope keeps the resolved service so the Click handler wired below can reach it after this
// static method returns.
__scope.Leaderboard = injector.Resolve<LeaderboardService>();
Canvas __c2 = new CanvasTemplate().Build<Canvas>(injector);
__c2.Position = new Vector2(65, 20);
__c2.Size = new Vector2(300, 53);
// Binds the canvas's visibility straight to the service's CanPageUp boolean, with no converter.
__c2.SetBinding(Control.VisibilityProperty, __scope.Leaderboard, LeaderboardService.CanPageUpProperty);
ButtonTemplate __c3_template = new ButtonTemplate();
__c3_template.Skin = new SpriteSheetSkin(GlobalResourceNames.ButtonLightBtn2, 300, 53);
__c3_template.ClickSound = SoundNames.Button;
Button __result = __c3_template.Build(injector);
__result.Name = "PreviousButton";
__result.Position = new Vector2(65, 20);
__result.HorizontalAlignment = Alignment.Stretch;
__result.VerticalAlignment = Alignment.Stretch;
// The converter maps the service State to a bool, so the button is visible only while State is
// Ready.
__result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __scope.Leaderboard, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.Ready);
LabelTemplate __c4_template = new LabelTemplate();
__c4_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
Label __c4_result = __c4_template.Build<Label>(injector);
__c4_result.Name = "Text";
// The label text comes from global resources. Only the font name goes through LocalizationHelper.
__c4_result.Text.Append(GlobalResources.LeaderTop);
__result.Click += new System.EventHandler(__scope.OnClick);
__results.Add(__result);
__results.Add(__c4_result);
// Results receive the button, its label and the canvas in that order. The parent links are set on
// the following lines.
__results.Add(__c2);
((GameObject)__result).Children.Add(__c4_result);
((GameObject)__c2).Children.Add(__result);
((GameObject)gameObject).Children.Add(__c2);
    }
    /// <summary>
    /// Mirrors BuildTopButton at x=435. The canvas here follows the inverse of IsCurrentUserVisible
    /// rather than a paging flag.
    /// </summary>
    private static void BuildMyStatsButton(Canvas gameObject, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
MyStatsButtonScope __scope = new MyStatsButtonScope();
__scope.Leaderboard = injector.Resolve<LeaderboardService>();
Canvas __c2 = new CanvasTemplate().Build<Canvas>(injector);
__c2.Position = new Vector2(435, 20);
__c2.Size = new Vector2(300, 53);
// The lambda negates the flag, so the My Stats canvas appears only while IsCurrentUserVisible is
// false and hides once it becomes true.
__c2.SetBinding<bool, bool>(Control.VisibilityProperty, __scope.Leaderboard, LeaderboardService.IsCurrentUserVisibleProperty, x0 => !x0);
ButtonTemplate __c3_template = new ButtonTemplate();
__c3_template.Skin = new SpriteSheetSkin(GlobalResourceNames.ButtonLightBtn2, 300, 53);
__c3_template.ClickSound = SoundNames.Button;
Button __result = __c3_template.Build(injector);
__result.Name = "PreviousButton";
__result.Position = new Vector2(435, 20);
__result.HorizontalAlignment = Alignment.Stretch;
__result.VerticalAlignment = Alignment.Stretch;
__result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __scope.Leaderboard, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.Ready);
LabelTemplate __c4_template = new LabelTemplate();
__c4_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
Label __c4_result = __c4_template.Build<Label>(injector);
__c4_result.Name = "Text";
__c4_result.Text.Append(GlobalResources.LeaderMyStats);
__result.Click += new System.EventHandler(__scope.OnClick);
__results.Add(__result);
__results.Add(__c4_result);
__results.Add(__c2);
((GameObject)__result).Children.Add(__c4_result);
((GameObject)__c2).Children.Add(__result);
((GameObject)gameObject).Children.Add(__c2);
    }
    /// <summary>
    /// Takes the dialog separately from the parent canvas because the scope needs the dialog for
    /// its handler. The button is attached to the canvas instead.
    /// </summary>
    private static void BuildOkButton(Dialog gameObject, Canvas __c2, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
OkButtonScope __scope = new OkButtonScope();
__scope.OwnerDialog = gameObject;
ButtonTemplate __c3_template = new ButtonTemplate();
__c3_template.Skin = new SpriteSheetSkin(GlobalResourceNames.ButtonLightBtn2, 179, 53);
__c3_template.ClickSound = SoundNames.Button;
Button __result = __c3_template.Build(injector);
__result.Name = "PreviousButton";
// This button has no visibility binding, so it stays visible whatever the service State is. It is
// 179x53 at (309,410).
__result.Position = new Vector2(309, 410);
__result.HorizontalAlignment = Alignment.Stretch;
__result.VerticalAlignment = Alignment.Stretch;
LabelTemplate __c4_template = new LabelTemplate();
__c4_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
Label __c4_result = __c4_template.Build<Label>(injector);
__c4_result.Name = "BtnLabel";
__c4_result.Text.Append(GlobalResources.OK);
__result.Click += new System.EventHandler(__scope.OnClick);
__results.Add(__result);
__results.Add(__c4_result);
((GameObject)__result).Children.Add(__c4_result);
((GameObject)__c2).Children.Add(__result);
    }
    /// <summary>
    /// Builds four column headers in one shared colour, all at y=80. Name is at x=30 (max width
    /// 200), Score is at 230 inside a 220-wide canvas, Levels is at 470 (max 160) and Time is at
    /// 635 (max 140). Each column ends before the next one starts: 30+200=230, 230+220=450&lt;470
    /// and 470+160=630&lt;635. The last column ends at 635+140=775, inside the 800 width.
    /// </summary>
    private static void BuildHeaderLabels(IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results, Canvas __c2)
    {
Color placeColor = GameColors.HeaderLabelColor;
LabelTemplate __c3_template = new LabelTemplate();
__c3_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c3_template.Color = (Color) placeColor;
// Both names refer to the same template instance, so building from the alias uses the skin and
// colour set just above.
LabelTemplate __c4_template = __c3_template;
Label __c3_result = __c4_template.Build(injector);
__c3_result.Text.Append(GlobalResources.GamerName);
__c3_result.AutoSize = true;
__c3_result.Position = new Vector2(30, 80);
// Only the width is capped. The height component is left as NaN.
__c3_result.MaxSize = new Vector2(200, float.NaN);
LabelTemplate __c5_template = new LabelTemplate();
__c5_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c5_template.Color = (Color) placeColor;
LabelTemplate __c6_template = __c5_template;
// Only the score header gets a wrapper canvas, centred horizontally, so it centres within its
// 220x30 slot instead of being left-positioned like the others.
Canvas __c4_result = new CanvasTemplate().Build<Canvas>(injector);
__c4_result.Position = new Vector2(230, 80);
__c4_result.Size = new Vector2(220, 30);
__c4_result.HorizontalAlignment = Alignment.Center;
Label __c5_result = __c6_template.Build(injector);
__c5_result.Text.Append(GlobalResources.GamerScore);
__c5_result.AutoSize = true;
__c5_result.MaxSize = new Vector2(220, float.NaN);
LabelTemplate __c7_template = new LabelTemplate();
__c7_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c7_template.Color = (Color) placeColor;
LabelTemplate __c8_template = __c7_template;
Label __c6_result = __c8_template.Build(injector);
__c6_result.Text.Append(GlobalResources.GamerLevels);
__c6_result.AutoSize = true;
__c6_result.Position = new Vector2(470, 80);
__c6_result.MaxSize = new Vector2(160, float.NaN);
LabelTemplate __c9_template = new LabelTemplate();
__c9_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c9_template.Color = (Color) placeColor;
LabelTemplate __c10_template = __c9_template;
Label __c7_result = __c10_template.Build(injector);
__c7_result.Text.Append(GlobalResources.GamerTimeInGame);
__c7_result.AutoSize = true;
__c7_result.Position = new Vector2(635, 80);
__c7_result.MaxSize = new Vector2(140, float.NaN);
__results.Add(__c3_result);
__results.Add(__c5_result);
__results.Add(__c4_result);
__results.Add(__c6_result);
__results.Add(__c7_result);
((GameObject)__c4_result).Children.Add(__c5_result);
((GameObject)__c2).Children.Add(__c3_result);
((GameObject)__c2).Children.Add(__c4_result);
((GameObject)__c2).Children.Add(__c6_result);
((GameObject)__c2).Children.Add(__c7_result);
    }
    /// <summary>
    /// The Next button is 145x45 at (546,415) and is wired for both tapping and a downward touch
    /// drag.
    /// </summary>
    private static void BuildNextButton(Canvas gameObject, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
NextButtonScope __scope = new NextButtonScope();
__scope.Leaderboard = injector.Resolve<LeaderboardService>();
ButtonTemplate __c3_template = new ButtonTemplate();
__c3_template.Skin = new SpriteSheetSkin(GlobalResourceNames.ButtonLightBtn2, 145, 45);
__c3_template.ClickSound = SoundNames.Button;
Button __c3_result = __c3_template.Build(injector);
__c3_result.Name = "PreviousButton";
__c3_result.Position = new Vector2(546, 415);
__c3_result.HorizontalAlignment = Alignment.Stretch;
__c3_result.VerticalAlignment = Alignment.Stretch;
// Enabled follows CanPageDown.
__c3_result.SetBinding(Control.EnabledProperty, __scope.Leaderboard, LeaderboardService.CanPageDownProperty);
// Binding visibility to the button's own Enabled property means the button is hidden whenever it
// is disabled, so there is no greyed-out state.
__c3_result.SetBinding(Control.VisibilityProperty, __c3_result, Control.EnabledProperty);
// Adds a MoveDown drag gesture to this button's input gestures.
__c3_result.InputGestures.Add(new TouchDragGesture(AxisGestureType.MoveDown));
LabelTemplate __c4_template = new LabelTemplate();
__c4_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
Label __c4_result = __c4_template.Build<Label>(injector);
__c4_result.Name = "BtnLabel";
__c4_result.Text.Append(GlobalResources.DefaultHelpNext);
__c3_result.Click += new System.EventHandler(__scope.OnClick);
__results.Add(__c3_result);
__results.Add(__c4_result);
((GameObject)__c3_result).Children.Add(__c4_result);
((GameObject)gameObject).Children.Add(__c3_result);
    }
    /// <summary>
    /// Mirror of BuildNextButton at x=120. It follows CanPageUp and uses a MoveUp drag gesture.
    /// </summary>
    private static void BuildPrevButton(Canvas gameObject, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
PrevButtonScope __scope = new PrevButtonScope();
__scope.Leaderboard = injector.Resolve<LeaderboardService>();
ButtonTemplate __c3_template = new ButtonTemplate();
__c3_template.Skin = new SpriteSheetSkin(GlobalResourceNames.ButtonLightBtn2, 145, 45);
__c3_template.ClickSound = SoundNames.Button;
Button __c3_result = __c3_template.Build(injector);
__c3_result.Name = "PreviousButton";
__c3_result.Position = new Vector2(120, 415);
__c3_result.HorizontalAlignment = Alignment.Stretch;
__c3_result.VerticalAlignment = Alignment.Stretch;
// Enabled follows CanPageUp, the same flag that shows the Top button's canvas.
__c3_result.SetBinding(Control.EnabledProperty, __scope.Leaderboard, LeaderboardService.CanPageUpProperty);
__c3_result.SetBinding(Control.VisibilityProperty, __c3_result, Control.EnabledProperty);
__c3_result.InputGestures.Add(new TouchDragGesture(AxisGestureType.MoveUp));
LabelTemplate __c4_template = new LabelTemplate();
__c4_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
Label __c4_result = __c4_template.Build<Label>(injector);
__c4_result.Name = "BtnLabel";
__c4_result.Text.Append(GlobalResources.DefaultHelpPrev);
__c3_result.Click += new System.EventHandler(__scope.OnClick);
__results.Add(__c3_result);
__results.Add(__c4_result);
((GameObject)__c3_result).Children.Add(__c4_result);
((GameObject)gameObject).Children.Add(__c3_result);
    }
    /// <summary>
    /// Creates the entries canvas, which is visible only when State is Ready and filled by a
    /// template selector. It also creates a sibling canvas that holds the non-Ready status labels.
    /// </summary>
    private static void BuildEntries(IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results, Canvas gameObject)
    {
var __c1_leaderboardService = injector.Resolve<LeaderboardService>();
Canvas __result = new CanvasTemplate().Build<Canvas>(injector);
__results.Add(__result);
((GameObject)gameObject).Children.Add(__result);
__result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.Ready);
TemplateSelector<LeaderboardEntry> __c2__templateSelector = new TemplateSelector<LeaderboardEntry>(__result, injector);
// The selector draws its items from the service's CurrentPageEntries collection. Paging changes
// that collection rather than this tree.
__c2__templateSelector.ItemsSource = __c1_leaderboardService.CurrentPageEntries;
TemplateSelector<LeaderboardEntry> __c2_ = __c2__templateSelector;
// The selector is added to the results so it is disposed of together with the objects it built.
__results.Add(__c2_);
Canvas __c3 = new CanvasTemplate().Build<Canvas>(injector);
__c3.VerticalAlignment = Alignment.Stretch;
__c3.HorizontalAlignment = Alignment.Stretch;
Canvas __c3_ = __c3;
__results.Add(__c3_);
((GameObject)gameObject).Children.Add(__c3_);
BuildStatusLabels(injector, __results, __c3_);
    }
    /// <summary>
    /// Builds a full-screen clickable overlay for the waiting, not-signed-in, disabled and failed
    /// states. Clicking it anywhere goes to BackButtonScope.OnClick.
    /// </summary>
    private static void BuildStatusOverlay(Dialog gameObject, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
BackButtonScope __scope = new BackButtonScope();
__scope.OwnerDialog = gameObject;
var __c1_leaderboardService = injector.Resolve<LeaderboardService>();
ButtonTemplate __c4_template = new ButtonTemplate();
// The button's skin is the 800x480 light blue image.
__c4_template.Skin = new SpriteSheetSkin(GlobalResourceNames.LightBlueBackImage, 800, 480);
Button __c2_result = __c4_template.Build<Button>(injector);
__c2_result.SkinSprite.Scale = new Vector2(800, 480);
// Tints the sprite black at alpha 0.5 (Color(0,0,0,0.5)).
__c2_result.SkinSprite.Color = new Color(0f, 0f, 0f, 0.5f);
__c2_result.LayerDepth = 0.9f;
__c2_result.LayerId = SpriteLayerId.Dialog;
__c2_result.VerticalAlignment = Alignment.Stretch;
__c2_result.HorizontalAlignment = Alignment.Stretch;
__c2_result.Click += new System.EventHandler(__scope.OnClick);
__results.Add(__c2_result);
((GameObject)__scope.OwnerDialog).Children.Add(__c2_result);
// The overlay shows for four states: WaitingForServerResponse, NotSignedIn, Disabled and Failed.
// Ready, NotSynchronized and NoData leave it hidden.
__c2_result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.WaitingForServerResponse || x0 == ServiceState.NotSignedIn || x0 == ServiceState.Disabled || x0 == ServiceState.Failed);
StaticTextTemplate __c5_template = new StaticTextTemplate();
__c5_template.Width = 700;
__c5_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c5_template.Color = Color.White;
__c5_template.Text = GlobalResources.StatusWaiting;
StaticTextTemplate __c6_template = __c5_template;
// Each message block is a 700-wide static text built as a vertical stack panel and placed inside
// the overlay button.
VerticalStackPanel __c3_result = __c6_template.Build<VerticalStackPanel>(injector);
__c3_result.HorizontalAlignment = Alignment.Stretch;
// Each of the overlay's four states is covered by exactly one of the three text blocks. Waiting
// maps here, NotSignedIn or Failed map to the next block, and Disabled maps to the third.
__c3_result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.WaitingForServerResponse);
__results.Add(__c3_result);
__c2_result.Children.Add(__c3_result);
StaticTextTemplate __c7_template = new StaticTextTemplate();
__c7_template.Width = 700;
__c7_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c7_template.Color = Color.White;
__c7_template.Text = GlobalResources.StatusNoConnection;
StaticTextTemplate __c8_template = __c7_template;
VerticalStackPanel __c4_result = __c8_template.Build<VerticalStackPanel>(injector);
__c4_result.HorizontalAlignment = Alignment.Stretch;
__c4_result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.NotSignedIn || x0 == ServiceState.Failed);
__results.Add(__c4_result);
__c2_result.Children.Add(__c4_result);
StaticTextTemplate __c9_template = new StaticTextTemplate();
__c9_template.Width = 700;
__c9_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c9_template.Color = Color.White;
// This block uses the same text resource as the previous one. Only its State binding differs.
__c9_template.Text = GlobalResources.StatusNoConnection;
StaticTextTemplate __c10_template = __c9_template;
VerticalStackPanel __c5_result = __c10_template.Build<VerticalStackPanel>(injector);
__c5_result.HorizontalAlignment = Alignment.Stretch;
__c5_result.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.Disabled);
__results.Add(__c5_result);
__c2_result.Children.Add(__c5_result);
LabelTemplate __c11_template = new LabelTemplate();
__c11_template.Skin = new FontSkin(LocalizationHelper.Localize("Default_bold"));
__c11_template.Color = Color.White;
LabelTemplate __c12_template = __c11_template;
Label __c6_result = __c12_template.Build<Label>(injector);
__c6_result.Text.Append(GlobalResources.DefaultBack);
// An 800x480 canvas with 50 padding holds the Back label, with both alignments set to Center.
Canvas __c7_result = new CanvasTemplate().Build<Canvas>(injector);
__c7_result.Size = new Vector2(800, 480);
__c7_result.Position = new Vector2(0, 0);
__c7_result.Padding = new Thickness(50);
__c7_result.VerticalAlignment = Alignment.Center;
__c7_result.HorizontalAlignment = Alignment.Center;
__results.Add(__c6_result);
((GameObject)__c7_result).Children.Add(__c6_result);
__results.Add(__c7_result);
((GameObject)__c2_result).Children.Add(__c7_result);
    }
    /// <summary>
    /// Adds two auto-sized messages to the status canvas. StatusNoData shows for NotSynchronized
    /// and StatusNoFriends shows for NoData. Neither state is Ready or an overlay state, so they
    /// show exactly when both the entries and the overlay are hidden.
    /// </summary>
    private static void BuildStatusLabels(IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results, Canvas gameObject)
    {
var __c1_leaderboardService = injector.Resolve<LeaderboardService>();
Label __c2 = new LabelTemplate
{
AutoSize = true, 
Skin = new FontSkin(LocalizationHelper.Localize("Default_bold")), 
Color = GameColors.LabelOnDialogBackgroundColor
}.Build<Label>(injector);
__c2.Text.Append(GlobalResources.StatusNoData);
Label __c2_ = __c2;
__results.Add(__c2_);
((GameObject)gameObject).Children.Add(__c2_);
// The binding is set after the label is parented, and it is the only thing controlling the label's
// visibility.
__c2_.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.NotSynchronized);
Label __c3 = new LabelTemplate
{
AutoSize = true, 
Skin = new FontSkin(LocalizationHelper.Localize("Default_bold")), 
Color = GameColors.LabelOnDialogBackgroundColor
}.Build<Label>(injector);
__c3.Text.Append(GlobalResources.StatusNoFriends);
Label __c3_ = __c3;
__results.Add(__c3_);
((GameObject)gameObject).Children.Add(__c3_);
__c3_.SetBinding<ServiceState, bool>(Control.VisibilityProperty, __c1_leaderboardService, GamerServiceBase.StateProperty, x0 => x0 == ServiceState.NoData);
    }
    /// <summary>
    /// The order sets the dialog's child order. The overlay goes first, then the backing canvas
    /// with all its content, then the hidden Back-key button.
    /// </summary>
    private static void BuildRoot(Dialog gameObject, IInstanceResolver injector, System.Collections.Generic.List<System.IDisposable> __results)
    {
RootScope __scope = new RootScope();
__scope.OwnerDialog = gameObject;
// The overlay is built first, so it is the dialog's first child, ahead of the backing canvas.
BuildStatusOverlay(__scope.OwnerDialog, injector, __results);
Canvas __c1 = new CanvasTemplate
{ Skin = new SpriteSheetSkin(GlobalResourceNames.white) }.Build<Canvas>(injector);
__c1.Name = "BackShadow";
__c1.Position = new Vector2(0, 0);
__c1.Size = new Vector2(800, 480);
__c1.LayerDepth = 0.1f;
__c1.LayerId = SpriteLayerId.Dialog;
Canvas __c1_ = __c1;
((GameObject)__scope.OwnerDialog).Children.Add(__c1_);
__results.Add(__c1_);
// Each helper receives the backing canvas as parent and the shared results list. Only the OK
// helper also needs the dialog itself.
BuildTopButton(__c1_, injector, __results);
BuildMyStatsButton(__c1_, injector, __results);
BuildPrevButton(__c1_, injector, __results);
BuildNextButton(__c1_, injector, __results);
BuildOkButton(__scope.OwnerDialog, __c1_, injector, __results);
BuildHeaderLabels(injector, __results, __c1_);
BuildEntries(injector, __results, __c1_);
// This is a bare Button with no template or skin, so it has no visual.
Button __c4 = new Button();
__c4.Name = "HelpBack";
// Placing it at (-100,-100) keeps it outside the 800x480 area. It is reached only through the
// gamepad gesture below.
__c4.Position = new Vector2(-100, -100);
Button __result = __c4;
// A press of the gamepad Back button raises this button's Click, which goes to RootScope.OnClick,
// the same dialog-level handler target used by the root scope.
__result.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
__result.Click += new System.EventHandler(__scope.OnClick);
((GameObject)__scope.OwnerDialog).Children.Add(__result);
__results.Add(__result);
    }
    private sealed partial class TopButtonScope
    {
        /// <summary>
        /// Assigned once in BuildTopButton from the resolver, before the Click handler is
        /// subscribed.
        /// </summary>
        public LeaderboardService Leaderboard;
    }
    private sealed partial class MyStatsButtonScope
    {
        /// <summary>
        /// Assigned once in BuildMyStatsButton from the resolver, before the Click handler is
        /// subscribed.
        /// </summary>
        public LeaderboardService Leaderboard;
    }
    private sealed partial class OkButtonScope
    {
        /// <summary>
        /// The dialog that owns the OK button, set before its Click handler is attached.
        /// </summary>
        public Dialog OwnerDialog;
    }
    private sealed partial class PrevButtonScope
    {
        /// <summary>
        /// Assigned once in BuildPrevButton. It is the same resolved service whose CanPageUp drives
        /// this button.
        /// </summary>
        public LeaderboardService Leaderboard;
    }
    private sealed partial class NextButtonScope
    {
        /// <summary>
        /// Assigned once in BuildNextButton. It is the same resolved service whose CanPageDown
        /// drives this button.
        /// </summary>
        public LeaderboardService Leaderboard;
    }
    private sealed partial class BackButtonScope
    {
        /// <summary>
        /// The dialog the full-screen overlay button belongs to, set before that button's Click is
        /// subscribed.
        /// </summary>
        public Dialog OwnerDialog;
    }
    private sealed partial class RootScope
    {
        /// <summary>
        /// Set in BuildRoot. Every child attached directly to the dialog is added through this
        /// reference, and the Back-key button's Click handler uses this scope.
        /// </summary>
        public Dialog OwnerDialog;
    }
}
