using System;
using Microsoft.Xna.Framework;

sealed partial class LevelCompleteDialog
{
	sealed partial class LabelSet
	{
		/// <summary>
		/// The right edge of the value column, that ends with the divider bar.
		/// </summary>
		const float ValuesRight = 600;

		/// <summary>
		/// The values are scaled as their captions are.
		/// </summary>
		const float ValueScale = 1.5f;

		/// <summary>
		/// Keeps the coins right-aligned in the coins row as the counter runs.
		/// </summary>
		public Vector2 GetPosition(float coins)
		{
			return RightAligned(CoinsLabel, 95);
		}

		public Vector2 GetPosition(TimeSpan time)
		{
			return RightAligned(TimeLabel, 150);
		}

		public Vector2 GetPosition(int bonus)
		{
			return RightAligned(BonusLabel, 240);
		}

		public Vector2 GetBankPosition(float bank)
		{
			return RightAligned(BankLabel, 295);
		}

		/// <summary>
		/// Example: a text 40 wide ends at 600 when placed at 600 - 1.5 * 40 = 540.
		/// </summary>
		static Vector2 RightAligned(CYVEREX.Framework.UI.Controls.Label label, float top)
		{
			return new Vector2(ValuesRight - ValueScale * label.TextSize.X, top);
		}
	}
}
