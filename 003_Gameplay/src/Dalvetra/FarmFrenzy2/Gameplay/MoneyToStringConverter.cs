using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    /// <summary>
    /// Represents the convertion from int money amount to string.
    /// </summary>
    public static class MoneyToStringConverter
    {
        /// <summary>
        /// Converts the int amount of money to string.
        /// </summary>
        /// <param name="moneyAmount">The money amount.</param>
        /// <returns>String representation of the money amount.</returns>
        [NotNull]
        public static String ConvertMoneyAmountToString(int moneyAmount)
        {
            String result;
            // From 1000 up the amount is shown in thousands with at most three decimals and a "k"
            // suffix: 1500 gives "1.5k", 1000 gives "1k", 1234567 gives "1234.567k". Below 1000,
            // zero and negatives are printed as plain integers.
            if (moneyAmount >= 1000)
            {
                // The invariant culture keeps the decimal point a dot on every device language.
                result = (moneyAmount/1000d).ToString("0.###", CultureInfo.InvariantCulture);
                result += @"k";
            }
            else
            {
                result = moneyAmount.ToString(CultureInfo.InvariantCulture);
            }
            return result;            
        }

        /// <summary>
        /// Converts the int amount of money to <see cref="ObservableStringBuilder"/> object.
        /// </summary>
        /// <param name="moneyAmount">The money amount.</param>
        /// <returns><see cref="ObservableStringBuilder"/> object created from the money amount.</returns>
        [NotNull]
        [SuppressMessage("Microsoft.Reliability",
                         "CA2000:Dispose objects before losing scope",
                         Justification = "As designed.")]
        public static ObservableStringBuilder ConvertMoneyAmountToStringBuilder(int moneyAmount)
        {
            // Same formatting rules as ConvertMoneyAmountToString; the two must be kept in step.
            String result;
            if (moneyAmount >= 1000)
            {
                result = (moneyAmount / 1000d).ToString("0.###", CultureInfo.InvariantCulture);
                result += @"k";
            }
            else
            {
                result = moneyAmount.ToString(CultureInfo.InvariantCulture);
            }
            // A new builder is returned on every call; the caller owns it.
            var stringBuilder = new ObservableStringBuilder();
            stringBuilder.Append(result);
            return stringBuilder;
        }
    }
}
