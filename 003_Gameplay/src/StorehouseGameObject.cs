/*
 * Builds the storehouse's game object on top of the base building template: it creates 24 hidden
 * item sprites, hands them to the building, and wires a one-shot storage sound as the building's
 * drop sound. A private context object gathers the building and the level and subscribes to the
 * building's Fail event. Every disposable created, including the base template's, is returned in
 * one list for later disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.UI.Controls;

/// <summary>
/// Game object template for the "Storehouse"
/// </summary>
internal sealed partial class StorehouseGameObject : BuildingTemplate<Storehouse>
{
    /// <summary>
    /// Must be set before BuildGameObject runs, because its value at that moment is copied into the
    /// context.
    /// </summary>
    public GameLevel GameLevel { get; set; }

    /// <inheritdoc/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The resources will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control control, IInstanceResolver resolver)
    {
        var context = new StorehouseContext();

        // Materialized into a list so the new sprites and sound can be appended and returned with
        // the base resources.
        var resources = base.BuildGameObject(control, resolver).ToList();

        var contentService = resolver.Resolve<IContentService>();

        var countDisplay = new List<ImageSprite>();

        // The building receives these 24 sprites in creation order, all starting invisible.
        for (var i = 0; i < 24; ++i)
        {
            var spriteSheet = contentService.Load<SpriteSheet>(@"Dalvetra.FarmFrenzy2.Pre/Sprites/items/items");

            var item = resolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
            item.LayerId = SpriteLayerId.LevelObjects;
            item.LayerDepth = 1.0f;
            item.IsVisible = false;

            resources.Add(item);
            // Each sprite goes both into the disposal list and onto the control.
            control.Functionalities.Add(item);

            countDisplay.Add(item);
        }

        this.GetBuilding().AssignSprites(countDisplay);
        context.Building = this.GetBuilding();

        var sound = contentService.Load<Sound>(@"Dalvetra.FarmFrenzy2.Pre/Sounds/storage");
        var soundEffect = new SoundEffect(sound) { IsLooped = false };
        // store reference for sound for later use
        this.GetSoundEmitter().Children.Add(soundEffect);
        resources.Add(soundEffect);

        context.Building.SetDropEmitter(this.GetSoundEmitter());
        context.Building.SetDropSound(soundEffect);

        context.Level = this.GameLevel;
        // This subscription keeps the context alive after the method returns, since no other
        // reference to it is kept.
        context.Building.Fail += context.OnFail;

        return resources;
    }

    /// <inheritdoc/>
    protected override Vector2 GetUpgradeButtonPosition()
    {
        // Nets to bounds X minus 10 with a fixed Y; for example, bounds X 300 gives (290, 408).
        return new Vector2(this.GetBuilding().GetBounds().X - 20 + 10, 408);
    }

    private sealed partial class StorehouseContext
    {
        public Storehouse Building;

        public GameLevel Level;
    }
}
