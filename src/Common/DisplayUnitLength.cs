/*
 * Converts whole-centimetre values to and from display values in the chosen DisplayUnit using
 * decimal arithmetic. It also rounds and formats display values, rounding midpoints away from
 * zero.
 */
using System.Globalization;

using RoleSettingApp.Models.States;

namespace RoleSettingApp.Common
{
    /// <summary>
    /// Display-only conversion between centimeters (internal storage) and <see cref="DisplayUnit"/> values.
    /// </summary>
    public static class DisplayUnitLength
    {
        private static readonly decimal CmPerInch = 2.54m;
        private static readonly decimal CmPerMeter = 100m;

        public static decimal CmToDisplayValue(int cm, DisplayUnit unit)
        {
            // Meters keep their fraction, so 150 cm becomes 1.5. Any other unit is divided by 2.54
            // and rounded to a whole number, so 100 cm becomes 39.37 and then 39.
            return unit == DisplayUnit.Meter
                ? (decimal)cm / CmPerMeter
                : Math.Round((decimal)cm / CmPerInch, 0, MidpointRounding.AwayFromZero);
        }

        public static int DisplayValueToCm(decimal displayValue, DisplayUnit unit)
        {
            decimal cmExact = unit == DisplayUnit.Meter
                ? displayValue * CmPerMeter
                : displayValue * CmPerInch;
            return (int)Math.Round(cmExact, 0, MidpointRounding.AwayFromZero);
        }

        public static int MetersToCmInt(double meters)
        {
            // Example: 0.125 m becomes 12.5 cm, which rounds away from zero to 13.
            return (int)Math.Round((decimal)meters * CmPerMeter, 0, MidpointRounding.AwayFromZero);
        }

        public static decimal RoundToDisplayDecimals(decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static string Format(decimal value, int decimals)
        {
            // With decimals set to 2, 1.005m rounds to 1.01 and prints as "1.01" in the current
            // culture's number format.
            return RoundToDisplayDecimals(value, decimals).ToString($"F{decimals}", CultureInfo.CurrentCulture);
        }
    }
}
