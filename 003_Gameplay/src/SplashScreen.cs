/*
 * Runs a two-slide splash sequence followed by a final idle state. Tick advances the state when
 * three seconds have built up on the current slide or when the gesture monitor reports a gesture,
 * and UpdateVisuals turns the isFirst/isSecond pair into sprite visibility, background colour and
 * label visibility. The sprites, label and gesture monitor are assigned from outside and must be
 * set before Tick or UpdateVisuals run, because both use them without null checks.
 */
using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;

internal sealed class SplashScreen : GameObjectModel
{
    private TimeSpan time;

    public SplashScreen()
    {
    }

    /// <summary>Gets whether the first or second slide is still shown.</summary>
    public bool IsRunning
    {
        get
        {
            // Turns false only after the second slide ends, and after that Tick returns at once.
            return this.isFirst || this.isSecond;
        }
    }

    public void Tick([NotNull] GameTime gameTime, bool isParallelMode)
    {
        if (!this.IsRunning)
        {
            return;
        }

        // The monitor is updated before the time check so that a gesture skips the current slide
        // even before three seconds have passed, for example a tap at 0.5 s.
        this.GestureMonitor.Update(gameTime);
        var gestureExecuted = this.GestureMonitor.IsExecuted;
        this.time = this.time.Add(gameTime.ElapsedGameTime);
        if (time.TotalSeconds < 3 && !gestureExecuted)
        {
            return;
        }

        // Each slide gets its own three-second window. Without this reset, the second slide would
        // advance on the next tick because the first slide's time would already be counted.
        this.time = TimeSpan.Zero;
        if (this.isFirst)
        {
            this.isFirst = false;
            this.isSecond = true;
        }
        else if (this.isSecond)
        {
            this.isFirst = false;
            this.isSecond = false;
            if (isParallelMode)
            {
                // In parallel mode the final switch to the fallback visuals is skipped, so the
                // second slide's visuals stay on screen even though IsRunning is now false.
                return;
            }
        }
        this.UpdateVisuals();
    }

    /// <summary>
    /// Nothing in this class calls this before the first advance, so the caller applies the
    /// first-slide visuals by calling it directly.
    /// </summary>
    public void UpdateVisuals() {
        if (this.isFirst) {
            this.BackgroundSprite.Color = Color.White;
            this.introSprite.IsVisible = true;
            this.activeSprite.IsVisible = false;
            this.fallbackSprite.IsVisible = false;
            this.label.Visibility = false;
            return;
        } 
        
        if (this.isSecond) {
            this.BackgroundSprite.Color = Color.White;
            this.introSprite.IsVisible = false;
            this.activeSprite.IsVisible = true;
            this.fallbackSprite.IsVisible = false;
            this.label.Visibility = false;
            return;
        }

        this.BackgroundSprite.Color = Color.Black;
        this.introSprite.IsVisible = false;
        this.activeSprite.IsVisible = false;
        this.fallbackSprite.IsVisible = true;
        this.label.Visibility = true;
    }
    /// <summary>
    /// Starts true, so a new instance is already running on the first slide without any setup call.
    /// </summary>
    private bool isFirst = true;
    private bool isSecond;
    public ImageSprite BackgroundSprite { get; set; }

    #region IntroSprite

    /// <summary>Gets or sets IntroSprite.</summary>
    public ImageSprite IntroSprite
    {
        get
        {
            return this.introSprite;
        }

        set
        {
            this.introSprite = value;
        }
    }
    #endregion

    #region ActiveSprite

    /// <summary>Gets or sets ActiveSprite.</summary>
    public ImageSprite ActiveSprite
    {
        get
        {
            return this.activeSprite;
        }

        set
        {
            this.activeSprite = value;
        }
    }
    #endregion

    #region FallbackSprite

    /// <summary>Gets or sets FallbackSprite.</summary>
    public ImageSprite FallbackSprite
    {
        get
        {
            return this.fallbackSprite;
        }

        set
        {
            this.fallbackSprite = value;
        }
    }

    #endregion


    private ImageSprite introSprite;

    private ImageSprite activeSprite;

    private ImageSprite fallbackSprite;
    public Label StatusLabel
    {
        get
        {
            return this.label;
        }

        set
        {
            this.label = value;
        }
    }

    private Label label;

    public InputGestureMonitor GestureMonitor
    {
        get
        {
            return this.inputGestureMonitor;
        }

        set
        {
            this.inputGestureMonitor = value;
        }
    }

    private InputGestureMonitor inputGestureMonitor;
}
