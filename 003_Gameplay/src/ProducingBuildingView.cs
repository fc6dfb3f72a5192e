/*
 * Draws a producing building with a layer depth and a place in the location, both set from
 * outside. After the base class builds the canvases, every level sprite of the building gets the
 * stored layer depth. SetLayerDepth must therefore be called before BuildCanvases, or the sprites
 * get the float default of 0. The progress bar and upgrade button are placed at fixed offsets from
 * the building's placement, and the side they sit on depends on the building's alignment or place.
 */
using System;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;

// ReSharper disable CheckNamespace

// ==================================================
internal sealed class ProducingBuildingView : BuildingTemplate<ProducingBuilding>
{
  // ------------------------------------------------
  public float GetLayerDepth()
  {
    return layerDepth;
  }

  // ------------------------------------------------
  public void SetLayerDepth(float value)
  {
    layerDepth = value;
  }

  // ------------------------------------------------
  public ProducingBuildingPlace GetPlace()
  {
    return placeInLocation;
  }

  // ------------------------------------------------
  public void SetPlace(ProducingBuildingPlace value)
  {
    placeInLocation = value;
  }

  // ------------------------------------------------
  protected override void BuildCanvases(Control control, IInstanceResolver instanceResolver, IContentService service, ICollection<IDisposable> disposables, ProducingBuilding target)
  {
    base.BuildCanvases(control, instanceResolver, service, disposables, target);

    // Every sprite in the per-level map is updated, not only the current level's, so a later level
    // change keeps the same depth.
    foreach (
      ImageSprite imageSprite in GetBuilding().GetSpritesByLevel().Values)
    {
      imageSprite.LayerDepth = GetLayerDepth();
    }
  }

  // ------------------------------------------------
  protected override Vector2 GetProgressBarPosition(ProducingBuilding building)
  {
    var arrowPosition = building.GetPlacement();
    // For example, a left-aligned building placed at (400,300) puts the bar at (330,230); a
    // right-aligned one puts it at (470,230).
    arrowPosition.Y -= 70f;
    if (building.GetAlignment() == Alignment.Left)
      arrowPosition.X -= 70f;
    else
      arrowPosition.X += 70f;

    return arrowPosition;
  }

  // ------------------------------------------------
  protected override Vector2 GetUpgradeButtonPosition()
  {
    float y = GetBuilding().GetPlacement().Y - 50;
    float x = GetBuilding().GetPlacement().X;

    // On the right side the net shift is +10, so a placement of (400,300) gives (410,250); on the
    // left side it gives (350,250).
    if (placeInLocation.IsRightSide())
    {
      x += 50;
      x -= 40;
    }
    else
      x -= 50;

    return new Vector2(x, y);
  }

  private float layerDepth;
  /// <summary>
  /// This stays null until SetPlace runs, and GetUpgradeButtonPosition reads it without a check.
  /// </summary>
  private ProducingBuildingPlace placeInLocation;
}
