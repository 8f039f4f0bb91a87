/*
 * Extension methods that convert lengths between centimetres and metres, overloaded for int,
 * double and decimal inputs.
 */
namespace RoleSettingApp.ViewModels.Extensions
{
    public static class UnitExtensions
    {
        /// <summary>
        /// Cm to M
        /// </summary>
        /// <param name="cm"></param>
        /// <returns></returns>
        public static double CmToM(this int cm)
        {
            // Multiplies by 0.01, so 150 gives 1.5; the double result can carry small binary
            // rounding error.
            return cm * 0.01;
        }

        /// <summary>
        /// Cm to M
        /// </summary>
        /// <param name="cm"></param>
        /// <returns></returns>
        public static double CmToM(this double cm)
        {
            return cm * 0.01;
        }

        /// <summary>
        /// M to Cm
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static double MToCm(this double m)
        {
            return m * 100;
        }

        /// <summary>
        /// M to Cm
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static decimal MToCm(this decimal m)
        {
            // Decimal arithmetic keeps the result exact, so 1.25 gives 125.00.
            return m * 100;
        }
    }
}
