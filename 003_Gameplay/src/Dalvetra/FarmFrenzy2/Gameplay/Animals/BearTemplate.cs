/*
 * Adds a cage sprite and a cage-building sound to the object the base animal template builds for a
 * bear. The sprite sheet comes from the cage properties' file name plus level, and its state name
 * from the bear type. A StateManager bound to CageBuildProgress then picks what to show: state 0
 * hides the cage, and state i shows frame i-1 and plays the working sound. The sprite follows the
 * bear's position, and the returned disposables include both the sound effect and the sprite.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using CSLib.Net.Annotations;
  using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;
  using Dalvetra.FarmFrenzy2.Gameplay.Level;
  using CYVEREX.Framework.Audio;
  using CYVEREX.Framework.Bindings;
  using CYVEREX.Framework.Content;
  using CYVEREX.Framework.DependencyInjection;
  using CYVEREX.Framework.Render;
  using CYVEREX.Framework.Templates;
  using CYVEREX.Framework.UI.Controls;
  using CYVEREX.Framework.Render.Assets;
  using Microsoft.Xna.Framework;

  public class BearTemplate : AnimalTemplate
  {
    [NotNull]
    public Bear Model
    {
      get
      {
        return (Bear)Animal;
      }
    }
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Remove when implemented.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
    {
      // Materialized into a list so the cage effect and sprite can be appended to the base
      // template's disposables.
      var disposable = base.BuildGameObject(gameObject, instanceResolver).ToList();
      IContentService contentService = instanceResolver.Resolve<IContentService>();
      var spriteSheet = contentService.Load<SpriteSheet>(Model.GetCageProperties().SpriteFileName + Model.GetCageProperties().Level);
      var sprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);

      sprite.CurrentStateName = Model.BearType.ToString();
      sprite.LayerId = SpriteLayerId.LevelObjects;
      sprite.SetBinding(Sprite.LayerDepthProperty, Model, AnimalBase.PositionProperty, LayerDepthTransform);
      sprite.SetBinding(Sprite.PositionProperty, Model, AnimalBase.PositionProperty);
      // Handing the sprite to the bear lets its panic logic rotate the cage along with the bear.
      Model.SetCageSprite(sprite);

      var workingSound = contentService.Load<Sound>(Model.GetCageProperties().WorkingSoundFileName);
      var effect = new SoundEffect(workingSound);
      Emitter.Children.Add(effect);
      disposable.Add(effect);

      StateManager<int> manager = new StateManager<int>();

      gameObject.Functionalities.Add(manager);
      manager.RegisterNewStateSequence(0, new LambdaPlayback(() => sprite.IsVisible = false));
      for (int i = 1; i <= Model.GetCageProperties().NumberOfClicksToBuild; i++)
      {
        // Copies the loop variable so each lambda captures its own step number.
        int buildNumber = i;

        LambdaPlayback lambdaPlayback = new LambdaPlayback(() =>
        {
          sprite.IsVisible = true;
          sprite.CurrentAnimationFrame = buildNumber - 1;
        });

        // One state per build step, from 1 to NumberOfClicksToBuild, each showing the matching
        // cage frame and playing the working sound with StopImmediately set.
        manager.RegisterNewStateSequence(i, lambdaPlayback, new SoundPlayback(Emitter, effect) { StopImmediately = true });
      }
      manager.SetBinding(StateManager<int>.StateProperty, Model, Bear.CageBuildProgressProperty);
      disposable.Add(sprite);
      gameObject.Functionalities.Add(sprite);
      return disposable;
    }

    private static float LayerDepthTransform(Vector2 value)
    {
      // Offsets the depth derived from the bear's position by 0.01 so the cage and the bear do not
      // share a layer depth.
      return PositionToLayerDepthConverter.TransformValueForFullDepth(value) + 0.01f;
    }
  }
}
