/*
 * Two dependency-object models live here. One drives an end-of-level tally: after CurrentCoins is
 * set, RecalculateCoinsPerSecond fixes a drain rate, and each UpdateCoinsAndBank call moves a
 * share of coins into CurrentBank until none remain, then raises GoalsShowCompleted. The other is
 * an abstract goal base with a target Amount and runtime progress in CurrentAmount. Setting
 * CurrentAmount recomputes IsComplete, and once a goal is complete further progress is ignored.
 * Concrete goal kinds supply icon state names and are tied to named serializers by attributes.
 */
using System;
using System.Xml.Serialization;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
	public class LevelCompleteDialogModel: DependencyObject
	{
		public static readonly DependencyProperty<int> BonusProperty = 
            DependencyProperty.Register<int>("Bonus", typeof(LevelCompleteDialogModel), () => 0);

		public static readonly DependencyProperty<float> CurrentBankProperty = 
			DependencyProperty.Register<float>("CurrentBank", typeof(LevelCompleteDialogModel), () => 0f);

		public static readonly DependencyProperty<float> CurrentCoinsProperty = 
            DependencyProperty.Register<float>("CurrentCoins", typeof(LevelCompleteDialogModel), () => 0f);

		public static readonly DependencyProperty<bool> IsGoldAchievedProperty = 
			DependencyProperty.Register<bool>("IsGoldAchieved", typeof(LevelCompleteDialogModel), () => false);
	    
		public static readonly DependencyProperty<bool> IsSilverAchievedProperty = 
	        DependencyProperty.Register<bool>("IsSilverAchieved", typeof(LevelCompleteDialogModel), () => false);

        public static readonly DependencyProperty<TimeSpan> TimeProperty =
            DependencyProperty.Register<TimeSpan>("Time", typeof(LevelCompleteDialogModel));

        public static readonly DependencyProperty<bool> GoalsShowCompletedProperty =
            DependencyProperty.Register<bool>("GoalsShowCompleted", typeof(LevelCompleteDialogModel));

		private readonly DependencyPropertyValue<int> bonus;
        private readonly DependencyPropertyValue<float> currentBank;
        private readonly DependencyPropertyValue<float> currentCoins;
        private readonly DependencyPropertyValue<bool> isGoldAchieved;
        private readonly DependencyPropertyValue<bool> isSilverAchieved;
	    private readonly DependencyPropertyValue<TimeSpan> time;
        private readonly DependencyPropertyValue<bool> goalsShowCompleted;

        /// <summary>
        /// Counts game time that passes while there were no coins to transfer, so the goals appear
        /// after a short pause rather than in the first frame.
        /// </summary>
        private TimeSpan ignoreTimeUntilCoinsAreFinished = TimeSpan.Zero;

        /// <summary>
        /// Set only by RecalculateCoinsPerSecond and stays zero until it is called, which routes
        /// UpdateCoinsAndBank into the no-coins branch.
        /// </summary>
        private float coinsPerSecond;

	    public LevelCompleteDialogModel()
		{
            isGoldAchieved = GetDependencyPropertyValue<bool>(IsGoldAchievedProperty);
            isSilverAchieved = GetDependencyPropertyValue<bool>(IsSilverAchievedProperty);

			currentCoins = GetDependencyPropertyValue<float>(CurrentCoinsProperty);
            currentBank = GetDependencyPropertyValue<float>(CurrentBankProperty);

			bonus = GetDependencyPropertyValue<int>(BonusProperty);
            time = GetDependencyPropertyValue<TimeSpan>(TimeProperty);

            goalsShowCompleted = GetDependencyPropertyValue<bool>(GoalsShowCompletedProperty);
		}

	    public bool GoalsShowCompleted
	    {
	        get { return goalsShowCompleted.Value; }
            private set { goalsShowCompleted.Value = value; }
	    }

	    public int Bonus
	    {
	        get { return bonus.Value; }
            set { bonus.Value = value; }
	    }

	    public float CurrentBank
	    {
	        get { return currentBank.Value; }
            set { currentBank.Value = value; }
	    }

	    public float CurrentCoins
	    {
	        get { return currentCoins.Value; }
            set { currentCoins.Value = value; }
	    }

	    public bool IsGoldAchieved
	    {
	        get { return isGoldAchieved.Value; }
            set { isGoldAchieved.Value = value; }
	    }

	    public bool IsSilverAchieved
	    {
	        get { return isSilverAchieved.Value; }
            set { isSilverAchieved.Value = value; }
	    }

	    public TimeSpan Time
	    {
	        get { return time.Value; }
            set { time.Value = value; }
	    }

	    /// <summary>
	    /// The rate is a fifth of the coins, so draining takes about five seconds: 100 coins gives
	    /// 20 per second. CurrentCoins must already hold the final amount. Resetting the flag and
	    /// the pause timer lets the same model run a fresh tally.
	    /// </summary>
	    public void RecalculateCoinsPerSecond()
	    {
	        coinsPerSecond = CurrentCoins / 5f;
	        GoalsShowCompleted = false;
            
            ignoreTimeUntilCoinsAreFinished = TimeSpan.Zero;
	    }

		/// <summary>
		/// Called once per frame. When coins ran out under a positive rate, goals show at once.
		/// When the rate is zero and there are no coins, goals show after one second of accumulated
		/// time. Otherwise one frame's worth of coins moves to the bank.
		/// </summary>
		public void UpdateCoinsAndBank([NotNull] GameTime gameTime)
		{
            if(CurrentCoins == 0f && coinsPerSecond > 0f)
            {
                GoalsShowCompleted = true;
                return;
            }
            // A zero rate with zero coins means the tally started empty, so the pause timer
            // decides when goals appear.
            if(CurrentCoins == 0 && coinsPerSecond == 0f)
            {
                ignoreTimeUntilCoinsAreFinished = ignoreTimeUntilCoinsAreFinished.Add(gameTime.ElapsedGameTime);
                if(ignoreTimeUntilCoinsAreFinished.TotalSeconds >= 1.0)
                {
                    GoalsShowCompleted = true;
                }
                return;
            }
		    // Keeps the goals hidden while coins are still moving, even if an earlier frame had
		    // shown them.
		    GoalsShowCompleted = false;
			// Example: at 20 coins per second and a 16 ms frame, 20 * 16 / 1000 = 0.32 coins move
			// this frame.
			float toAddToCoins = coinsPerSecond * gameTime.ElapsedGameTime.Milliseconds / 1000f;
			// The last step moves only what is left, so CurrentCoins lands on exactly zero. The
			// exact equality checks at the top of the method depend on this.
			if(CurrentCoins < toAddToCoins)
			{
				CurrentBank += CurrentCoins;
				CurrentCoins = 0;
			}
			else
			{
				CurrentCoins -= toAddToCoins;
				CurrentBank += toAddToCoins;
			}
		}
	}

    /// <summary>
    /// Each attribute links a serializer name to one concrete goal type, so saved goals can be read
    /// back as the right subclass.
    /// </summary>
    [Serializer("ProductGoalSerializer", SerializedType = typeof(ProductGoal))]
    [Serializer("AnimalGoalSerializer", SerializedType = typeof(AnimalGoal))]
    [Serializer("MoneyGoalSerializer", SerializedType = typeof(MoneyGoal))]
    public abstract class LevelGoal: DependencyObject
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<int> AmountProperty = DependencyProperty.Register<int>("Amount", typeof(LevelGoal));

        [UsedImplicitly]
        public static readonly DependencyProperty<int> CurrentAmountProperty = DependencyProperty.Register<int>("CurrentAmount", typeof(LevelGoal));

        [UsedImplicitly]
        public static readonly DependencyProperty<bool> IsCompleteProperty = DependencyProperty.Register<bool>("IsComplete", typeof(LevelGoal));

        private readonly DependencyPropertyValue<int> amount;
        private readonly DependencyPropertyValue<int> currentAmount;
        private readonly DependencyPropertyValue<bool> isComplete;

        /// <summary>
        /// Amount is the target and is written as an XML attribute, while CurrentAmount is progress
        /// kept only at runtime.
        /// </summary>
        [XmlAttribute]
        public int Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }

        [XmlIgnore]
        public int CurrentAmount
        {
            get { return currentAmount.Value; }
            // Once complete, progress is frozen at the value that completed it. Example: with
            // Amount 10, setting 12 marks the goal complete, and a later set to 5 is ignored.
            set
            {
                if (IsComplete) return;
               
                currentAmount.Value = value;
                OnAmountChanged();
            }
        }

        [SerializerIgnore]
        public bool IsComplete
        {
            get { return isComplete.Value; }
            set { isComplete.Value = value; }
        }

        protected LevelGoal()
        {
            amount = GetDependencyPropertyValue<int>(AmountProperty);
            currentAmount = GetDependencyPropertyValue<int>(CurrentAmountProperty);
            isComplete = GetDependencyPropertyValue<bool>(IsCompleteProperty);
        }

        /// <summary>
        /// Uses &gt;=, so overshooting still completes the goal, and a goal with Amount 0 completes
        /// on its first progress update.
        /// </summary>
        private void OnAmountChanged()
        {
            IsComplete = CurrentAmount >= Amount;
        }

	    /// <summary>
	    /// Each goal kind gives the names of the icon states used to show it in the level and in
	    /// the dialog.
	    /// </summary>
	    [NotNull]
	    public abstract string GoalIconStateName { get; }

		[NotNull]
		public abstract string GoalDialogIconStateName { get; }

        [NotNull]
        public abstract string GoalIconName { get; }
    }
}
