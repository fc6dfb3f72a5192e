/*
 * Measures how many updates are counted per second, and the average duration of the bracketed
 * application updates.
 */
#region >> Using directives.

using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework
{
	[UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
	public sealed class UpdateRateCounter
	{
		private int updateCount;
		private DateTime updateStartTime;
		private int currentRate;
		private double averageUpdateTime;
		/// <summary>
		/// Starts at construction time, so the first parameterless UpdateRate measures from then.
		/// </summary>
		private DateTime lastRateTime = DateTime.Now;
		private TimeSpan elapsedTime = TimeSpan.Zero;
		private List<TimeSpan> updateTimes = new List<TimeSpan>();


		public int CurrentRate
		{
			get { return this.currentRate; }
		}

		private void SetCurrentRate(int value)
		{
			currentRate = value;
		}

		public double AverageUpdateTime
		{
			get { return this.averageUpdateTime; }
		}

		private void SetAverageUpdateTime(double value)
		{
			averageUpdateTime = value;
		}

		public void OnBeginApplicationUpdate()
		{
			// Must be called before OnEndApplicationUpdate; otherwise the start is
			// DateTime.MinValue and the recorded duration is huge.
			updateStartTime = DateTime.Now;
		}

		public void OnEndApplicationUpdate()
		{
			var updateTime = DateTime.Now - updateStartTime;
			updateTimes.Add(updateTime);
		}

		public void UpdateRate()
		{
			var now = DateTime.Now;
			// Each call measures the wall-clock time since the previous call.
			var deltaTime = now - lastRateTime;
			lastRateTime = now;
			UpdateRate(deltaTime);
		}

		public void UpdateRate(TimeSpan deltaTime)
		{
			elapsedTime += deltaTime;
			// For example, with 0.25 s per call, calls one to three each add to the count, and the
			// fourth reaches 1 s and publishes 3; the call that crosses the threshold is not
			// counted.
			if (elapsedTime.TotalSeconds >= 1)
			{
				this.SetCurrentRate(updateCount);
				updateCount = 0;
				// Time beyond one second is discarded rather than carried into the next window.
				elapsedTime = TimeSpan.Zero;
				// If no updates were recorded in the window, this divides 0 by 0 in double
				// arithmetic and yields NaN.
				this.SetAverageUpdateTime(updateTimes.Sum(q => q.TotalMilliseconds) / updateTimes.Count);
				updateTimes.Clear();
			}
			else
				updateCount++;
		}
	}
}
