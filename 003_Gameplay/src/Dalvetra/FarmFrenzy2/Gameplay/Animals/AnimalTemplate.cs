/*
 * Assembles an animal's visuals and sounds onto a game object. It adds a sprite that follows the
 * animal, a static landing marker while the animal is landing, and a health bar for producing
 * animals. It also adds a sound emitter whose effects a state manager plays as the animal's State
 * changes. Animal must be set before BuildGameObject runs, since every step reads it. Each created
 * disposable goes into the returned list so the caller can release them together. The sprite and
 * the health bar share one position-to-layer-depth converter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using CYVEREX.Framework.Audio;

namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
	public class AnimalTemplate : GameObjectTemplate<Control>
	{
		#region AnimalBase (property)

		/// <summary>
		/// Gets or sets the animal base.
		/// </summary>
		/// <value>The animal.</value>
		public AnimalBase Animal
		{
			get
			{
				return animal;
			}
			set
			{
				animal = value;
			}
		}

		private AnimalBase animal;

		#endregion

		#region Emitter (property)

		protected SoundEmitter Emitter
		{
			get
			{
				return emitter;
			}
		}

		/// <summary>
		/// Assigned only through SetEmitter during BuildGameObject, so Emitter is null before the
		/// first build.
		/// </summary>
		private SoundEmitter emitter;

		private void SetEmitter(SoundEmitter value)
		{
			emitter = value;
		}

		#endregion

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
		protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
		{
			// Gathers every object that must be disposed when the game object closes, and is
			// returned to the caller.
			var result = new List<IDisposable>();
			var contentService = instanceResolver.Resolve<IContentService>();
			// Hero sprite loading.

			var converter = new PositionToLayerDepthConverter();
			// The converter turns the animal's position into a layer depth. It is shared by the
			// main sprite and the health bar, so both sort at the same depth as the animal moves.
			converter.SetBinding<Vector2>(ValueConverterBase<Vector2, float>.InputValueProperty, Animal, AnimalBase.PositionProperty);
			this.CreateHeroSprite(gameObject, instanceResolver, contentService, result, converter);

			ImageSprite heroSprite = null;
            // The landing marker is created only while the animal is landing. The Landing sequence
            // below hides it again.
            if (Animal.State == AnimalState.Landing)
            {
                heroSprite = CreateHeroSprite(gameObject, instanceResolver, contentService, result);
            }

			// Null for animals that are not ProducingAnimal, so every later use of the bar checks
			// for null.
			var progressBar = CreateHealthBar(gameObject, instanceResolver, result, converter);
			// Sequences are registered per state below, and the manager is bound to the animal's
			// state last.
			var stateManager = new StateManager<AnimalState>();

			// Sounds
			SetEmitter(instanceResolver.Resolve<SoundEmitter>());
			// The emitter is both attached to the object and owned by result. Every sound effect
			// below is added as its child.
			gameObject.Functionalities.Add(Emitter);
			result.Add(Emitter); // Dispose on close.

			// Panic
			if (Animal.GetAnimalProperties().PanicSound != null)
			{
				var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().PanicSound);
				var effect = new SoundEffect(sound);
				Emitter.Children.Add(effect);
				result.Add(effect); // Dispose on close.

				stateManager.RegisterNewStateSequence(AnimalState.Panic, new IPlayback[] { new SoundPlayback(Emitter, effect) });
			}

			// Flee
			if (Animal.GetAnimalProperties().FleeSound != null)
			{
				var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().FleeSound);
				var effect = new SoundEffect(sound);
				Emitter.Children.Add(effect);
				result.Add(effect); // Dispose on close.                

				stateManager.RegisterNewStateSequence(AnimalState.Fleeing, new IPlayback[] { new SoundPlayback(Emitter, effect) });
			}

			// Idle
			if (Animal.GetAnimalProperties().IdleSound != null)
			{
				var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().IdleSound);
				var effect = new SoundEffect(sound);
				Emitter.Children.Add(effect);
				result.Add(effect); // Dispose on close.
                // The delay is a function, so each time it is called it can draw a new
                // whole-second value from random.Next(0, 4) instead of one value fixed at build
                // time.
                var random = RandomHelper.GetRandom();
				var playback = new SoundPlayback(
					Emitter,
					effect,
					delay: () => TimeSpan.FromSeconds(random.Next(0, 4)));

				// Idle and Wander share the same playback instance, so both states use one effect
				// and one delay rule.
				stateManager.RegisterNewStateSequence(AnimalState.Idle, new IPlayback[] { playback });
				stateManager.RegisterNewStateSequence(AnimalState.Wander, new IPlayback[] { playback });
			}

			// Working
			if (Animal.GetAnimalProperties().WorkingSound != null)
			{
				var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().WorkingSound);
				// Looped, so the sound keeps playing for as long as the animal stays in Working or
				// Attacking.
				var effect = new SoundEffect(sound) { IsLooped = true };
				Emitter.Children.Add(effect);
				result.Add(effect); // Dispose on close.
				var playback = new SoundPlayback(Emitter, effect);

				stateManager.RegisterNewStateSequence(AnimalState.Working, new IPlayback[] { playback });
				// One looped playback serves both Working and Attacking.
				stateManager.RegisterNewStateSequence(AnimalState.Attacking, new IPlayback[] { playback });
			}

			// Landing
			{
				// Unlike the other states, Landing is registered as the old state. Its playbacks
				// hide the landing marker and show the health bar, which CreateHealthBar hides at
				// build time while the animal is landing.
				var playbacks = new List<IPlayback>();
				if (Animal.GetAnimalProperties().LandingSound != null)
				{
					var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().LandingSound);
					var effect = new SoundEffect(sound);
					Emitter.Children.Add(effect);
					result.Add(effect); // Dispose on close.
					playbacks.Add(new SoundPlayback(Emitter, effect));
				}
                if (heroSprite != null)
                {
                    playbacks.Add(new PropertyValuePlayback<bool>(heroSprite, Drawable.VisibilityProperty, false));
                }
				if (progressBar != null)
				{
					playbacks.Add(new PropertyValuePlayback<bool>(progressBar, Control.VisibilityProperty, true, true));
				}

				// Nothing is registered when there is no landing sound, no marker and no bar.
				if (playbacks.Any())
				{
					stateManager.RegisterOldStateSequence(AnimalState.Landing, playbacks);
				}
			}

			// Death
			if (!string.IsNullOrEmpty(Animal.GetAnimalProperties().DeathSound))
			{
				var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().DeathSound);
				var effect = new SoundEffect(sound);
				Emitter.Children.Add(effect);
				result.Add(effect); // Dispose on close.

				// The health bar is hidden on Dying only inside this sequence. An animal with a
				// null or empty DeathSound gets no Dying sequence at all.
				var playbacks = new List<IPlayback> { new SoundPlayback(Emitter, effect) };
				if (progressBar != null)
				{
					playbacks.Add(new PropertyValuePlayback<bool>(progressBar, Control.VisibilityProperty, false));
				}

				stateManager.RegisterNewStateSequence(AnimalState.Dying, playbacks);
			}

			// Killed
			var killedPlaybacks = new List<IPlayback>();
			if (progressBar != null)
			{
				// Writes zero straight to the bar's Progress on Killed, rather than going through
				// the CurrentHealth binding.
				killedPlaybacks.Add(new LambdaPlayback(() => progressBar.Progress = 0));
			}
            if (Animal.GetAnimalProperties().KilledSound != null)
			{
                var sound = contentService.Load<Sound>(Animal.GetAnimalProperties().KilledSound);
				var effect = new SoundEffect(sound);
				Emitter.Children.Add(effect);
				result.Add(effect); // Dispose on close.
				var playback = new SoundPlayback(Emitter, effect);
				killedPlaybacks.Add(playback);
			}

			// A non-producing animal without a KilledSound gets no Killed sequence.
			if (killedPlaybacks.Any())
			{
				stateManager.RegisterNewStateSequence(AnimalState.Killed, killedPlaybacks);
			}

			// The binding is made only after every sequence is registered, so the manager follows
			// Animal.State with all its sequences in place.
			stateManager.SetBinding<AnimalState>(StateManager<AnimalState>.StateProperty, Animal, AnimalBase.StateProperty);

			gameObject.Functionalities.Add(stateManager);

			return result;
		}

		[CanBeNull]
		private ProgressBar CreateHealthBar([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> disposeOnClose, [NotNull] DependencyObject layerConverter)
		{
			// Only producing animals have health to show, so the others get no bar.
			var producingAnimal = Animal as ProducingAnimal;
			if (producingAnimal == null)
			{
				return null;
			}

			// Progress bar loading.
			var progressBarTemplate = new ProgressBarTemplate
			{
				Skin = new SpriteSheetSkin("Gameplay/progressHold"),
			};

			var progressBar = progressBarTemplate.Build<ProgressBar>(instanceResolver);
			progressBar.Size = new Vector2(40, 8);
			progressBar.LayerId = SpriteLayerId.LevelObjects;
			disposeOnClose.Add(progressBar);
			gameObject.Children.Add(progressBar);

			// Health is truncated to an int, so 12.7 gives a maximum of 12.
			progressBar.MaximumProgressValue = (int)producingAnimal.GetProducingAnimalProperties().Health;
			// The forward conversion truncates, so a current health of 7.9 shows as 7. The
			// backward conversion just widens the int to a float.
			var converter = new LambdaConverter<float, int>(x => (int)x, x => x);
			disposeOnClose.Add(converter);
			converter.SetBinding<float>(ValueConverterBase<float, int>.InputValueProperty, producingAnimal, ProducingAnimal.CurrentHealthProperty);
			progressBar.SetBinding<int>(ProgressBar.ProgressProperty, converter, ValueConverterBase<float, int>.OutputValueProperty);

			// The bar sits 20 units to the right of the animal. An animal at (100, 50) puts the
			// bar at (120, 50).
			var offset = new Vector2(20, 0);
			var converter2 = new LambdaConverter<Vector2, Vector2>(v => v + offset);
			disposeOnClose.Add(converter2);
			converter2.SetBinding<Vector2>(ValueConverterBase<Vector2, Vector2>.InputValueProperty, producingAnimal, AnimalBase.PositionProperty);
			progressBar.SetBinding<Vector2>(Control.PositionProperty, converter2, ValueConverterBase<Vector2, Vector2>.OutputValueProperty);

			// The bar starts hidden while the animal is landing. The Landing sequence in
			// BuildGameObject makes it visible again.
			progressBar.Visibility = (bool)(producingAnimal.State != AnimalState.Landing);

			// The bar takes the same depth as the animal's sprite from the shared converter.
			progressBar.SetBinding<float>(Control.LayerDepthProperty, layerConverter, ValueConverterBase<Vector2, float>.OutputValueProperty);

			return progressBar;
		}

		[NotNull]
		private ImageSprite CreateHeroSprite([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> disposable)
		{
			// Builds the landing marker from the same sprite sheet in its "icon" state. It is
			// placed at LandingPosition, and its depth is computed once, with nothing bound, so it
			// stays put while the animal moves.
			var spriteSheet = contentService.Load<SpriteSheet>(Animal.GetAnimalProperties().SpriteFileName);
			var heroSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
			heroSprite.CurrentStateName = "icon";
			heroSprite.LayerId = SpriteLayerId.LevelObjects;
			heroSprite.Position = Animal.LandingPosition;
			heroSprite.LayerDepth = PositionToLayerDepthConverter.ConvertLayer(heroSprite.Position);
			heroSprite.IsVisible = true;
			gameObject.Functionalities.Add(heroSprite);
			disposable.Add(heroSprite);

			return heroSprite;
		}

		private void CreateHeroSprite([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> disposable, [NotNull] DependencyObject converter)
		{
			var spriteSheet = contentService.Load<SpriteSheet>(Animal.GetAnimalProperties().SpriteFileName);
			var heroSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
			heroSprite.LayerId = SpriteLayerId.LevelObjects;
			gameObject.Functionalities.Add(heroSprite);
			disposable.Add(heroSprite);
            // Only this main sprite is handed to the animal. The landing marker from the other
            // overload is not.
            Animal.SetSprite(heroSprite);
			// Position and depth are bound, so the sprite follows every move of the animal and
			// re-sorts by depth.
			heroSprite.SetBinding<Vector2>(Sprite.PositionProperty, Animal, AnimalBase.PositionProperty);
			heroSprite.SetBinding<float>(Sprite.LayerDepthProperty, converter, ValueConverterBase<Vector2, float>.OutputValueProperty);
		}
	}
}
