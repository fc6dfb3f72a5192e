/*
 * Holds one achievement's id, whether it is earned, and when. The earned flag and time are
 * dependency properties, defaulting to false and DateTime.MinValue, so they can take part in
 * bindings. The id is a plain field. The class is serialized through a named serializer, and the
 * time goes through a separate DateTime serializer.
 */
using System;
using System.Globalization;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
	[Serializer(
		"AchievementInfoSerializer")]
	public sealed class AchievementInfo : DependencyObject
	{
		public static readonly DependencyProperty<DateTime> EarnedDateTimeProperty =
			DependencyProperty.Register(
				"EarnedDateTime",
				typeof(AchievementInfo),
				() => DateTime.MinValue);

		public static readonly DependencyProperty<bool> IsEarnedProperty =
			DependencyProperty.Register(
				"IsEarned",
				typeof(AchievementInfo),
				() => false);

		private readonly DependencyPropertyValue<DateTime> m_EarnedDateTime;
		private readonly DependencyPropertyValue<bool> m_IsEarned;
		private AchievementId m_AchievementId;

		public AchievementInfo()
		{
			// Caches the per-instance value holders so the property accessors read and write them
			// directly.
			m_IsEarned = GetDependencyPropertyValue<bool>(IsEarnedProperty);
			m_EarnedDateTime = GetDependencyPropertyValue<DateTime>(EarnedDateTimeProperty);
		}

		[Serializer(
			"DateTimeSerializer",
			SerializerNamespace = "Dalvetra.FarmFrenzy2.Gameplay",
			SerializedType = typeof(DateTime))]
		public DateTime EarnedDateTime
		{
			get { return m_EarnedDateTime.Value; }
			set { m_EarnedDateTime.Value = value; }
		}

		public AchievementId Id
		{
			get { return m_AchievementId; }
			set { m_AchievementId = value; }
		}

		public bool IsEarned
		{
			get { return m_IsEarned.Value; }
			set { m_IsEarned.Value = value; }
		}

		/// <summary>
		/// Uses invariant culture, and leaves out EarnedDateTime.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				CultureInfo.InvariantCulture,
				"Id: {0} Is earned: {1}",
				Id,
				IsEarned);
		}
	}
}
