/*
 * Builds a well building and positions its progress bar and upgrade button around the building's
 * bounds. It also shows an instruction hint whenever the level's well raises Fail. BuildGameObject
 * subscribes to GameLevel.Well.Fail before running the base build, so SetGameLevel must be called
 * first. Each BuildGameObject call adds one more subscription.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;

#endregion

/// <summary>
///   Represents a template for the <see cref = "Well" /> building.
/// </summary>
internal sealed class WellBuildingTemplate : BuildingTemplate<Well>
{
    #region Fields

    /// <summary>
    /// Null until SetGameLevel is called. BuildGameObject and the Fail handler both read it.
    /// </summary>
    private GameLevel gameLevel;

    #endregion

    #region Public Methods and Operators

    /// <summary>
    ///   Gets a reference to <see cref = "GameLevel" /> object.
    /// </summary>
    public GameLevel GetGameLevel()
    {
        return this.gameLevel;
    }

    /// <summary>
    ///   Sets a reference to <see cref = "GameLevel" /> object.
    /// </summary>
    public void SetGameLevel(GameLevel level)
    {
        this.gameLevel = level;
    }

    #endregion

    #region Methods

    /// <inheritdoc/>
    protected override IEnumerable<IDisposable> BuildGameObject(Control control, IInstanceResolver resolver)
    {
        this.GetGameLevel().Well.Fail += this.WellExhausted;
        return base.BuildGameObject(control, resolver);
    }

    /// <inheritdoc/>
    protected override Vector2 GetProgressBarPosition(Well well)
    {
        // Starts at the well's placement and moves up 60. It moves left 50 for the default
        // alignment and right 50 otherwise, so placement (300, 200) with default alignment gives
        // (250, 140).
        Vector2 anchor = well.GetPlacement();
        anchor.Y -= 60;
        anchor.X += well.GetAlignment() == default(Alignment) ? -50 : 50;
        return anchor;
    }

    /// <inheritdoc/>
    protected override Vector2 GetUpgradeButtonPosition()
    {
        // Anchors the upgrade button at the building's right edge, 40 above its bottom.
        return new Vector2(
            this.GetBuilding().GetBounds().Right, this.GetBuilding().GetBounds().Bottom - 40);
    }

    /// <summary>
    /// Points the instruction at 20 right of and 10 above the building's bottom-right corner, with
    /// the sprite flipped vertically.
    /// </summary>
    private void WellExhausted(object sender, EventArgs e)
    {
        this.GetGameLevel().ExplainInstruction(
            new Vector2(
                this.GetBuilding().GetBounds().Right + 20, this.GetBuilding().GetBounds().Bottom - 10),
            SpriteEffects.FlipVertically);
    }

    #endregion
}
