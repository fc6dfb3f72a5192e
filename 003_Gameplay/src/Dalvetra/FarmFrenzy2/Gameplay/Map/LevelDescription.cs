using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Products;

using CSLib.Net.Annotations;

using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
	/// <summary>
	/// Describes a level on the map screen.
	/// </summary>
	[DataContract]
	[Serializer("LevelDescriptionSerializer")]
	public class LevelDescription: DependencyObject
	{
		#region Dependency property block

		/// <summary>
		/// Identifies the <see cref = "IsShopRequired" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty<bool> IsShopRequiredProperty = DependencyProperty.Register<bool>(@"IsShopRequired", typeof(LevelDescription), () => false);

		readonly DependencyPropertyValue<bool> _isShopRequired;

		#endregion

		/// <summary>
		/// Collections are created once and exposed without setters, so deserializers and callers
		/// fill them in place rather than replacing them.
		/// </summary>
		readonly Collection<ProductType> _accessibleProducts = new Collection<ProductType>();
		readonly Collection<AnimalType> _animals = new Collection<AnimalType>();
		readonly Collection<BearAppearTime> _bearAppearTimes = new Collection<BearAppearTime>();
		readonly Collection<ProducingBuildingSiteDescription> _buildings = new Collection<ProducingBuildingSiteDescription>();
		readonly Collection<LevelGoalDescription> _goals = new Collection<LevelGoalDescription>();
		readonly Collection<string> _nextLevelIdentifiers = new Collection<string>();
		readonly Collection<string> _pictureIdentifiersToHide = new Collection<string>();
		readonly Collection<Picture> _picturesToShow = new Collection<Picture>();
		readonly Collection<BuildingUpgradeLevel> _requiredBuildings = new Collection<BuildingUpgradeLevel>();

		/// <summary>
		/// Set only by the recalculation, and null whenever no required upgrade is missing.
		/// </summary>
		BuildingUpgradeLevel _requiredBuildingUpgradeLevel;
		StartLevelEventHandler _startLevel;

		/// <summary>
		/// Initializes a new instance of the <see cref = "LevelDescription" /> class.
		/// </summary>
		public LevelDescription()
		{
			// The property value holder is fetched once here and reused; IsShopRequired stays
			// false until the recalculation runs.
			_isShopRequired = GetDependencyPropertyValue<bool>(IsShopRequiredProperty);
		}

		#region Events

		/// <summary>
		/// Occurs when the level is requested to start.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Object is not needed here.")]
		public event StartLevelEventHandler StartLevel
		{
			add
			{
				// Lock-free subscription: combine with the handler read, then publish only if no
				// other thread replaced it meanwhile; otherwise retry with the newer value. This
				// keeps concurrent add calls from losing a subscriber.
				StartLevelEventHandler oldHandler, handler = _startLevel;
				do
				{
					oldHandler = handler;
					StartLevelEventHandler newHandler = (StartLevelEventHandler)Delegate.Combine(oldHandler, value);
					handler = Interlocked.CompareExchange(ref _startLevel, newHandler, oldHandler);
				} while (handler != oldHandler);
			}

			remove
			{
				// Same compare-and-retry loop as add, so a concurrent add or remove is never
				// overwritten; removing a handler that was never added leaves the list unchanged.
				StartLevelEventHandler oldHandler, handler = _startLevel;
				do
				{
					oldHandler = handler;
					StartLevelEventHandler newHandler = (StartLevelEventHandler)Delegate.Remove(oldHandler, value);
					handler = Interlocked.CompareExchange(ref _startLevel, newHandler, oldHandler);
				} while (handler != oldHandler);
			}
		}

		#endregion

		/// <summary>
		/// Gets the list of products available for airplanes.
		/// </summary>
		[NotNull]
		[XmlArray]
		[XmlArrayItem("Product", Type = typeof(ProductType))]
		[DataMember]
		public Collection<ProductType> AccessibleAirplaneProducts
		{
			get
			{
				return _accessibleProducts;
			}
		}

		/// <summary>
		/// Gets the list of animals to create on the level.
		/// </summary>
		[NotNull]
		[XmlArray]
		[XmlArrayItem("Animal", Type = typeof(AnimalType))]
		[DataMember]
		public Collection<AnimalType> Animals
		{
			get
			{
				return _animals;
			}
		}

		/// <summary>
		/// Gets the time intervals to appear a bear at.
		/// </summary>
		[NotNull]
		[XmlArray]
		[XmlArrayItem("AppearTime")]
		public Collection<BearAppearTime> BearAppearTimes
		{
			get
			{
				return _bearAppearTimes;
			}
		}

		/// <summary>
		/// Gets or sets the number of bears to kill to complete the level.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int BearKillingNumber { get; set; }

		/// <summary>
		/// Gets the list of buildings on this level.
		/// </summary>
		[NotNull]
		[XmlArray]
		[XmlArrayItem("Building", Type = typeof(ProducingBuildingSiteDescription))]
		[DataMember]
		public Collection<ProducingBuildingSiteDescription> Buildings
		{
			get
			{
				return _buildings;
			}
		}

		/// <summary>
		/// Gets the list of goals on the level.
		/// </summary>
		[NotNull]
		[XmlArray]
		[XmlArrayItem("Animal", Type = typeof(AnimalGoalDescription))]
		[XmlArrayItem("Product", Type = typeof(ProductGoalDescription))]
		[XmlArrayItem("Money", Type = typeof(MoneyGoalDescription))]
		public Collection<LevelGoalDescription> Goals
		{
			get
			{
				return _goals;
			}
		}

		/// <summary>
		/// Gets or sets the gold prize for completing the level.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int GoldPrize { get; set; }

		/// <summary>
		/// Gets or sets the time limit for gold prize in seconds.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int GoldTime { get; set; }

		/// <summary>
		/// Gets or sets the identifier of the level.
		/// </summary>
		[NotNull]
		[XmlAttribute]
		[DataMember]
		public string Id { get; set; }

		/// <summary>
		/// Gets a value indicating whether the shop is required for the level or not.
		/// </summary>
		public bool IsShopRequired
		{
			get
			{
				return _isShopRequired.Value;
			}
		}

		/// <summary>
		/// Gets or sets the X coordinate of the position for the level on the map screen.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int LevelPositionX { get; set; }

		/// <summary>
		/// Gets or sets the Y coordinate of the position for the level on the map screen.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int LevelPositionY { get; set; }

		/// <summary>
		/// Gets the list of levels becoming available when this level is completed.
		/// </summary>
		[DataMember]
		[NotNull]
		public Collection<string> NextLevelIdentifiers
		{
			get
			{
				return _nextLevelIdentifiers;
			}
		}

		/// <summary>
		/// Gets the identifiers of pictures to hide on the map screen.
		/// </summary>
		[DataMember]
		[NotNull]
		public Collection<string> PictureIdentifiersToHide
		{
			get
			{
				return _pictureIdentifiersToHide;
			}
		}

		/// <summary>
		/// Gets pictures to show on the map screen.
		/// </summary>
		[DataMember]
		[NotNull]
		public Collection<Picture> PicturesToShow
		{
			get
			{
				return _picturesToShow;
			}
		}

		/// <summary>
		/// Gets or sets the amount of money to gain when the level is completed.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int Prize { get; set; }

		/// <summary>
		/// Gets the list of buildings that are required to presently own to enter the level.
		/// </summary>
		[NotNull]
		[XmlArray]
		[XmlArrayItem("Building", Type = typeof(BuildingUpgradeLevel))]
		[DataMember]
		public Collection<BuildingUpgradeLevel> RequiredBuildings
		{
			get
			{
				return _requiredBuildings;
			}
		}

		/// <summary>
		/// Gets or sets the silver prize for completing the level.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int SilverPrize { get; set; }

		/// <summary>
		/// Gets or sets the time limit for silver prize in seconds.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int SilverTime { get; set; }

		/// <summary>
		/// Gets or sets the amount of money available on the level at start.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public int StartMoney { get; set; }

		/// <summary>
		/// Gets the first extracted building upgrade level which is not present in owned building upgrade levels.
		/// </summary>
		[XmlIgnore]
		[SerializerIgnore]
		[CanBeNull]
		public BuildingUpgradeLevel RequiredBuildingUpgradeLevel
		{
			get
			{
				return _requiredBuildingUpgradeLevel;
			}
		}

		void SetRequiredBuildingUpgradeLevel(BuildingUpgradeLevel value)
		{
			_requiredBuildingUpgradeLevel = value;
		}

		/// <summary>
		/// Gets or sets the name identifier of the level.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		[NotNull]
		public string NameId { get; set; }

		/// <summary>
		/// Called when on start level clicked.
		/// </summary>
		/// <param name = "sender">Sender of this event.</param>
		/// <param name = "e">Some event arguments.</param>
		public void OnStartLevelClick([NotNull] object sender, [NotNull] EventArgs e)
		{
			// Sender and arguments are ignored; the event is always raised with this description
			// as sender and empty arguments.
			OnStartLevel();
		}

		/// <summary>
		/// Recalculates the is shop required.
		/// </summary>
		/// <param name = "currentBuildingUpgradeLevels">The current building upgrade levels.</param>
		public void RecalculateIsShopRequired([NotNull] IEnumerable<BuildingUpgradeLevel> currentBuildingUpgradeLevels)
		{
			BuildingUpgradeLevel requiredBuildingUpgradeLevel = null;
			bool newIsShopRequired = false;

			// Cleared first so a level whose requirements are now all owned reports no required
			// upgrade from an earlier call.
			SetRequiredBuildingUpgradeLevel(null);
			foreach (BuildingUpgradeLevel item in RequiredBuildings)
			{
				// Copied into a local so the lambda captures this iteration's value rather than
				// the loop variable.
				BuildingUpgradeLevel localItem = item;
				// Equality decides ownership, so an owned upgrade counts only if its building and
				// level equal the required entry's; an empty owned list makes the first required
				// entry the missing one.
				if (!currentBuildingUpgradeLevels.Any(candidate => candidate.BuildingType == localItem.BuildingType && candidate.Level == localItem.Level))
				{
					newIsShopRequired = true;
					requiredBuildingUpgradeLevel = item;
					SetRequiredBuildingUpgradeLevel(requiredBuildingUpgradeLevel);
					// Only the first missing entry, in RequiredBuildings order, is kept; later
					// missing ones are not reported until this one is owned and the method runs
					// again.
					break;
				}
			}

			// Written once at the end through the dependency property, so bindings see a single
			// change; an empty RequiredBuildings always yields false.
			_isShopRequired.Value = newIsShopRequired;
		}

		void OnStartLevel()
		{
			// Read the field once into a local so a handler removed on another thread between the
			// null check and the call cannot cause a null invocation.
			StartLevelEventHandler handler = _startLevel;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
