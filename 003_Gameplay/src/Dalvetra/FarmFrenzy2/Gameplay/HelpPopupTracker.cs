/*
 * Decides which one-time help popups to show during a level and when, by watching meadow
 * collections, animal state changes, building construction and the well, money and storehouse
 * failure events. AttachToLevel queues start-up hints and subscribes only to sources whose hints
 * are neither recorded in PlayerData.ShownHelpPopups nor pending, and most handlers unsubscribe
 * themselves once they have queued their hint. Pending hints wait in a first-in-first-out queue,
 * and only its head is ever displayed. TryShowNextPopup raises PopupShown for the head and sets
 * isPopupShowing; ShowNextPopup later dequeues that head, records it as shown and moves on to the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Extensions;
using CYVEREX.Framework.Render.Assets;


namespace Dalvetra.FarmFrenzy2.Gameplay
{
	public sealed class HelpPopupTracker
	{
		/// <summary>
		/// When all three are shown or pending, TrackAnimals does not subscribe to the meadow's
		/// Animals collection.
		/// </summary>
		private readonly List<HelpPopupId> animalHints = new List<HelpPopupId> {HelpPopupId.ChickenHint, HelpPopupId.CowHint, HelpPopupId.PigHint};
		/// <summary>
		/// A bear keeps its StateChanged subscription until all three of these are shown or
		/// pending, because one bear passes through both Idle and Caged.
		/// </summary>
		private readonly List<HelpPopupId> bearHints = new List<HelpPopupId> {HelpPopupId.BearHint, HelpPopupId.BearClickHint, HelpPopupId.BearCageHint};
		/// <summary>
		/// The head is the popup being displayed, or the next one to display; TryQueuePopup keeps
		/// ids unique.
		/// </summary>
		private readonly Queue<HelpPopupId> pendingPopups = new Queue<HelpPopupId>();
		/// <summary>
		/// Holds the most recent target rectangle per id; entries are kept after the popup is
		/// dequeued.
		/// </summary>
		private readonly Dictionary<HelpPopupId, Rectangle> popupTargets = new Dictionary<HelpPopupId, Rectangle>();
		/// <summary>
		/// Animals subscribed to StateChanged while they were landing, so DetachFromLevel can
		/// unsubscribe them.
		/// </summary>
		private readonly List<AnimalBase> landingAnimals = new List<AnimalBase>();
		private GameLevel level;
		/// <summary>
		/// True only inside AttachToLevel, so that hints queued during setup are held back instead
		/// of shown mid-attach.
		/// </summary>
		private bool isAttaching;
		/// <summary>
		/// Set by ShowPopup and cleared by ShowNextPopup; while true, no second popup is raised.
		/// </summary>
		private bool isPopupShowing;
		private PlayerData playerData;
		public event EventHandler<ShowPopupEventArgs> PopupShown;

		public PlayerData PlayerData
		{
			get
			{
				return playerData;
			}
			set
			{
				playerData = value;
			}
		}

		/// <summary>
		/// Queue.Peek throws InvalidOperationException when nothing is pending.
		/// </summary>
		internal HelpPopupId PeekPendingPopup()
		{
			return pendingPopups.Peek();
		}

		/// <summary>
		/// Returns at once when not attached. Every handler is removed unconditionally, whether or
		/// not it was added or has already removed itself.
		/// </summary>
		internal void DetachFromLevel()
		{
			if (level == null)
			{
				return;
			}
			level.Meadow.Animals.CollectionChanged -= OnAnimalsChanged;
			level.Meadow.Dogs.CollectionChanged -= OnDogsChanged;
			level.Meadow.Cats.CollectionChanged -= OnCatsChanged;
			level.Meadow.Bears.CollectionChanged -= OnBearsChanged;
			level.Well.Fail -= OnWellFail;
			level.Money.Fail -= OnMoneyFail;
			level.Storehouse.Fail -= OnStorehouseFail;
			if (level.ProducingBuildings.Count > 0)
			{
				foreach (ProducingBuildingSite producingBuildingSite in level.ProducingBuildings)
				{
					producingBuildingSite.RemoveBuiltHandler(OnBuildingBuilt);
				}
			}
			foreach (AnimalBase animalBase in landingAnimals)
			{
				animalBase.StateChanged -= OnAnimalStateChanged;
			}
			landingAnimals.Clear();
			level = null;
			// Clearing the event drops all listeners, so they must subscribe again before the next
			// level shows anything.
			PopupShown = null;
		}

		/// <summary>
		/// Ignored while nothing is displayed. The dequeued id is the one ShowPopup raised, since
		/// new ids only join the tail; with [GrassHint, ProductHint] pending, GrassHint is recorded
		/// and ProductHint is shown next.
		/// </summary>
		internal void ShowNextPopup()
		{
			if (!isPopupShowing)
			{
				return;
			}
			HelpPopupId helpPopupId = pendingPopups.Dequeue();
			// Recording it here makes IsShownOrPending true for this id from now on, for this
			// PlayerData.
			PlayerData.ShownHelpPopups.Add(helpPopupId);
			isPopupShowing = false;
			TryShowNextPopup();
		}

		/// <summary>
		/// Returns false and leaves the stored target untouched when the id is shown or pending. It
		/// never displays anything; callers follow it with TryShowNextPopup.
		/// </summary>
		internal bool TryQueuePopup(HelpPopupId popupId, Rectangle target)
		{
			if (IsShownOrPending(popupId))
			{
				return false;
			}
			// The key can already exist because targets are never removed; overwriting keeps the
			// newest rectangle.
			if (popupTargets.ContainsKey(popupId))
			{
				popupTargets[popupId] = target;
			}
			else
			{
				popupTargets.Add(popupId, target);
			}
			pendingPopups.Enqueue(popupId);
			return true;
		}

		/// <summary>
		/// The level is stored first because all three helpers read it. Start-up hints are queued
		/// first, so they sit ahead of animal and event hints.
		/// </summary>
		internal void AttachToLevel([NotNull] GameLevel gameLevel)
		{
			isAttaching = true;
			level = gameLevel;
			QueueInitialPopups();
			TrackAnimals();
			TrackEvents();
			isAttaching = false;
		}

		/// <summary>
		/// Shows the head only when something is pending, nothing is displayed and no attach is
		/// running.
		/// </summary>
		internal void TryShowNextPopup()
		{
			if (pendingPopups.Count <= 0 || isPopupShowing || isAttaching)
			{
				return;
			}
			// The target is always present, because TryQueuePopup stores it before enqueuing the
			// id.
			ShowPopup(popupTargets[PeekPendingPopup()]);
		}

		/// <summary>
		/// Only the first new item is checked. Unlike the dog, cat and bear handlers, this one
		/// stays subscribed until DetachFromLevel.
		/// </summary>
		private void OnAnimalsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<ProducingAnimal> args)
		{
			if (args.Action != NotifyCollectionChangedAction.Add)
			{
				return;
			}
			OnAnimalStateChanged(args.NewItems[0], EventArgs.Empty);
		}

		private void OnBearsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Bear> args)
		{
			if (args.Action != NotifyCollectionChangedAction.Add)
			{
				return;
			}
			OnAnimalStateChanged(args.NewItems[0], EventArgs.Empty);
			// Only the first added bear is handed on; later bears are not watched through the
			// collection.
			level.Meadow.Bears.CollectionChanged -= OnBearsChanged;
		}

		/// <summary>
		/// The first site to finish building wins: the handler is removed from every site, so only
		/// that building's state leads to BuildingProduceHint.
		/// </summary>
		private void OnBuildingBuilt([NotNull] object sender, [NotNull] EventArgs args)
		{
			var producingBuildingSite = (ProducingBuildingSite)sender;
			producingBuildingSite.GetBuilding().StateChanged += OnBuildingStateChanged;
			using (var enumerator = level.ProducingBuildings.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					var otherSite = enumerator.Current;
					otherSite.RemoveBuiltHandler(OnBuildingBuilt);
				}
			}
		}

		/// <summary>
		/// States other than Upgrading queue the hint at the building's bounds, and the handler
		/// then unsubscribes.
		/// </summary>
		private void OnBuildingStateChanged([NotNull] object sender, [NotNull] EventArgs args)
		{
			var building = (Building)sender;
			if (building.State == BuildingState.Upgrading)
			{
				return;
			}
			TryQueuePopup(HelpPopupId.BuildingProduceHint, building.GetBounds());
			building.StateChanged -= OnBuildingStateChanged;
			TryShowNextPopup();
		}

		private void OnCatsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Cat> args)
		{
			if (args.Action != NotifyCollectionChangedAction.Add)
			{
				return;
			}
			OnAnimalStateChanged(args.NewItems[0], EventArgs.Empty);
			level.Meadow.Cats.CollectionChanged -= OnCatsChanged;
		}

		private void OnDogsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Dog> args)
		{
			if (args.Action != NotifyCollectionChangedAction.Add)
			{
				return;
			}
			OnAnimalStateChanged(args.NewItems[0], EventArgs.Empty);
			level.Meadow.Dogs.CollectionChanged -= OnDogsChanged;
		}

		/// <summary>
		/// Builds a box whose bottom centre is the animal's position. For example, a 40x30 frame at
		/// (100,200) gives (-20,-30,40,30), which is offset to (80,170,40,30).
		/// </summary>
		private void QueueAnimalPopup([NotNull] AnimalBase animal, HelpPopupId popupId)
		{
			SpriteState currentState = animal.GetSprite().CurrentState;
			var rectangle = new Rectangle(0, 0, currentState.FrameWidth, currentState.FrameHeight);
			rectangle.Offset(-currentState.FrameWidth / 2, -currentState.FrameHeight);
			rectangle.Offset(animal.Position.ToPoint());
			if (TryQueuePopup(popupId, rectangle))
			{
				TryShowNextPopup();
			}
			// A bear with hints still missing stays subscribed and in landingAnimals, so it can
			// later reach Caged.
			if (animal is Bear && !AreAllShownOrPending(bearHints))
			{
				return;
			}
			animal.StateChanged -= OnAnimalStateChanged;
			landingAnimals.Remove(animal);
		}

		/// <summary>
		/// With no listener this returns without setting isPopupShowing, so the head stays queued
		/// and is retried on the next TryShowNextPopup.
		/// </summary>
		private void ShowPopup(Rectangle target)
		{
			if (PopupShown == null)
			{
				return;
			}
			isPopupShowing = true;
			PopupShown(this, new ShowPopupEventArgs(target, PeekPendingPopup()));
		}

		/// <summary>
		/// Existing animals are processed before subscribing. A hint they queue then makes the
		/// matching collection subscription unnecessary, and landing animals start being tracked.
		/// </summary>
		private void TrackAnimals()
		{
			foreach (var producingAnimal in level.Meadow.Animals)
			{
				OnAnimalStateChanged(producingAnimal, EventArgs.Empty);
			}
			foreach (var dog in level.Meadow.Dogs)
			{
				OnAnimalStateChanged(dog, EventArgs.Empty);
			}
			foreach (var cat in level.Meadow.Cats)
			{
				OnAnimalStateChanged(cat, EventArgs.Empty);
			}
			foreach (var bear in level.Meadow.Bears)
			{
				OnAnimalStateChanged(bear, EventArgs.Empty);
			}
			if (!AreAllShownOrPending(animalHints))
			{
				level.Meadow.Animals.CollectionChanged += OnAnimalsChanged;
			}
			if (!IsShownOrPending(HelpPopupId.DogHint))
			{
				level.Meadow.Dogs.CollectionChanged += OnDogsChanged;
			}
			if (!IsShownOrPending(HelpPopupId.CatHint))
			{
				level.Meadow.Cats.CollectionChanged += OnCatsChanged;
			}
			if (!AreAllShownOrPending(bearHints))
			{
				level.Meadow.Bears.CollectionChanged += OnBearsChanged;
			}
		}

		/// <summary>
		/// Fail handlers are added only for missing hints. AnimalsBuyButtonHint, CarHint and
		/// DepotHint are skipped on the level whose Id equals that string table entry.
		/// </summary>
		private void TrackEvents()
		{
			if (!IsShownOrPending(HelpPopupId.EggHint))
			{
				level.Meadow.Products.CollectionChanged += OnProductsChanged;
			}
			if (!IsShownOrPending(HelpPopupId.NoMoneyHint))
			{
				level.Money.Fail += OnMoneyFail;
			}
			if (!IsShownOrPending(HelpPopupId.DepotFullHint))
			{
				level.Storehouse.Fail += OnStorehouseFail;
			}
			if (!IsShownOrPending(HelpPopupId.AnimalsBuyButtonHint) && level.GetLevelInfo().Id != StringTable.GetString(-144776805))
			{
				TryQueuePopup(HelpPopupId.AnimalsBuyButtonHint, new Rectangle(0, 0, 60, 58));
			}
			if (!IsShownOrPending(HelpPopupId.CarHint) && level.GetLevelInfo().Id != StringTable.GetString(-144776805))
			{
				TryQueuePopup(HelpPopupId.CarHint, level.Car.GetBounds());
			}
			if (!IsShownOrPending(HelpPopupId.AirplaneHint) && level.GetLevelInfo().AccessibleAirplaneProducts.Count > 0)
			{
				TryQueuePopup(HelpPopupId.AirplaneHint, level.Airplane.GetBounds());
			}
			// The built handler goes on every site; OnBuildingBuilt removes it from all of them
			// after the first build.
			if (!IsShownOrPending(HelpPopupId.BuildingProduceHint) && level.ProducingBuildings.Count > 0)
			{
				foreach (var producingBuildingSite in level.ProducingBuildings)
				{
					producingBuildingSite.AddBuiltHandler(OnBuildingBuilt);
				}
			}
			if (!IsShownOrPending(HelpPopupId.WellHint))
			{
				level.Well.Fail += OnWellFail;
			}
		}

		/// <summary>
		/// Queues up to four fixed-position hints in this order. TryQueuePopup repeats each check,
		/// so the guards only avoid needless calls.
		/// </summary>
		private void QueueInitialPopups()
		{
			if (!IsShownOrPending(HelpPopupId.GrassHint))
			{
				TryQueuePopup(HelpPopupId.GrassHint, new Rectangle(400, 240, 1, 1));
			}
			if (!IsShownOrPending(HelpPopupId.ProductHint))
			{
				TryQueuePopup(HelpPopupId.ProductHint, new Rectangle(400, 240, 1, 1));
			}
			if (!IsShownOrPending(HelpPopupId.DepotHint) && level.GetLevelInfo().Id != StringTable.GetString(-144776805))
			{
				// Uses a 1x1 target at x 400 and at the storehouse's top edge.
				TryQueuePopup(HelpPopupId.DepotHint, new Rectangle(400, level.Storehouse.GetBounds().Y, 1, 1));
			}
			if (!IsShownOrPending(HelpPopupId.GoalsHint))
			{
				TryQueuePopup(HelpPopupId.GoalsHint, new Rectangle(600, 380, 200, 100));
			}
		}

		/// <summary>
		/// One-shot: queues, tries to show, then unsubscribes.
		/// </summary>
		private void OnMoneyFail([NotNull] object sender, [NotNull] EventArgs args)
		{
			TryQueuePopup(HelpPopupId.NoMoneyHint, new Rectangle(551, 12, 250, 90));
			TryShowNextPopup();
			level.Money.Fail -= OnMoneyFail;
		}

		private void OnWellFail([NotNull] object sender, [NotNull] EventArgs args)
		{
			// The target sits at the well's bottom edge, which is its Y plus its Height.
			TryQueuePopup(HelpPopupId.WellHint, new Rectangle(400, level.Well.GetBounds().Y + level.Well.GetBounds().Height, 1, 1));
			TryShowNextPopup();
			level.Well.Fail -= OnWellFail;
		}

		/// <summary>
		/// Additions without an egg leave the handler subscribed. Only the first egg among the new
		/// items is used.
		/// </summary>
		private void OnProductsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Product> args)
		{
			if (args.Action != NotifyCollectionChangedAction.Add)
			{
				return;
			}
			Product egg = args.NewItems.Where(product => product.ProductType == ProductType.Egg).FirstOrDefault();
			if (egg == null)
			{
				return;
			}
			SpriteState currentState = egg.GetSprite().CurrentState;
			var rectangle = new Rectangle(0, 0, currentState.FrameWidth, currentState.FrameHeight);
			rectangle.Offset(-currentState.FrameWidth / 2, -currentState.FrameHeight);
			rectangle.Offset(egg.Position.ToPoint());
			TryQueuePopup(HelpPopupId.EggHint, rectangle);
			TryShowNextPopup();
			level.Meadow.Products.CollectionChanged -= OnProductsChanged;
		}

		private void OnStorehouseFail([NotNull] object sender, [NotNull] EventArgs args)
		{
			// Turns the bounds into a 10x10 target at the horizontal middle; bounds
			// (100,300,80,60) become (140,300,10,10).
			Rectangle rectangle = level.Storehouse.GetBounds();
			rectangle.X += rectangle.Width / 2;
			rectangle.Width = 10;
			rectangle.Height = 10;
			TryQueuePopup(HelpPopupId.DepotFullHint, rectangle);
			TryShowNextPopup();
			level.Storehouse.Fail -= OnStorehouseFail;
		}

		/// <summary>
		/// A landing animal is subscribed once, guarded by Contains, and waits for its next state
		/// change. After that, the hint is picked by the animal's type, and each type branch
		/// unsubscribes before queueing.
		/// </summary>
		private void OnAnimalStateChanged([NotNull] object sender, [NotNull] EventArgs args)
		{
			var animalBase = (AnimalBase)sender;
			if (animalBase.State == AnimalState.Landing)
			{
				if (!landingAnimals.Contains(animalBase))
				{
					animalBase.StateChanged += OnAnimalStateChanged;
					landingAnimals.Add(animalBase);
				}
				return;
			}
			HelpPopupId? helpPopupId = null;
			var chicken = animalBase as Chicken;
			if (chicken != null && !IsShownOrPending(HelpPopupId.ChickenHint))
			{
				chicken.StateChanged -= OnAnimalStateChanged;
				helpPopupId = HelpPopupId.ChickenHint;
			}
			var cow = animalBase as Cow;
			if (cow != null && !IsShownOrPending(HelpPopupId.CowHint))
			{
				cow.StateChanged -= OnAnimalStateChanged;
				helpPopupId = HelpPopupId.CowHint;
			}
			var pig = animalBase as Pig;
			if (pig != null && !IsShownOrPending(HelpPopupId.PigHint))
			{
				pig.StateChanged -= OnAnimalStateChanged;
				helpPopupId = HelpPopupId.PigHint;
			}
			var dog = animalBase as Dog;
			if (dog != null && !IsShownOrPending(HelpPopupId.DogHint))
			{
				dog.StateChanged -= OnAnimalStateChanged;
				helpPopupId = HelpPopupId.DogHint;
			}
			var cat = animalBase as Cat;
			if (cat != null && !IsShownOrPending(HelpPopupId.CatHint))
			{
				cat.StateChanged -= OnAnimalStateChanged;
				helpPopupId = HelpPopupId.CatHint;
			}
			var bear = animalBase as Bear;
			if (bear != null)
			{
				// Bear states other than Idle and Caged queue nothing and keep the subscription.
				if (bear.State == AnimalState.Idle)
				{
					// BearHint is queued directly, so a bear in Idle state can queue both
					// BearHint and BearClickHint in one call.
					if (!IsShownOrPending(HelpPopupId.BearHint))
					{
						QueueAnimalPopup(animalBase, HelpPopupId.BearHint);
					}
					if (!IsShownOrPending(HelpPopupId.BearClickHint))
					{
						helpPopupId = HelpPopupId.BearClickHint;
					}
				}
				else if (bear.State == AnimalState.Caged)
				{
					if (!IsShownOrPending(HelpPopupId.BearCageHint))
					{
						helpPopupId = HelpPopupId.BearCageHint;
					}
				}
			}
			if (!helpPopupId.HasValue)
			{
				return;
			}
			QueueAnimalPopup(animalBase, helpPopupId.Value);
		}

		/// <summary>
		/// Checks the player's record first, then the queue; PlayerData must be set, or this throws
		/// NullReferenceException.
		/// </summary>
		private bool IsShownOrPending(HelpPopupId popupId)
		{
			bool result;
			if (!PlayerData.ShownHelpPopups.Contains(popupId))
			{
				result = pendingPopups.Contains(popupId);
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns true for an empty sequence.
		/// </summary>
		private bool AreAllShownOrPending([NotNull] IEnumerable<HelpPopupId> popupIds)
		{
			return !popupIds.Where(IsNotShownOrPending).Any();
		}

		private bool IsNotShownOrPending(HelpPopupId popupId)
		{
			return !IsShownOrPending(popupId);
		}
	}
}
