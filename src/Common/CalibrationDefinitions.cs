/*
 * Keeps calibration input limits for landmark distance, width, height, and horizontal and vertical
 * offset in two sets of constants: an unsuffixed set and an Inch-suffixed set. Each set is packed
 * once into an immutable CalibrationParameterProfile. Callers pass a DisplayUnit to Resolve to get
 * the right set instead of picking constants themselves. A change to a constant reaches callers
 * only through the profile built from it.
 */
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Common
{
    public class CalibrationDefinitions
    {
        // 本定義値をベースにCMProfileを構築してあるため、定数の変更を行う場合はCMProfileを修正してください。
        public const double LandmarkDistanceMinValue = 1.00;
        public const double WidthMinValue = 1.00;
        public const double HeightMinValue = 1.00;
        public const double HorizontalOffsetMinValue = -16.00;
        public const double VerticalOffsetMinValue = -16.00;

        // 本定義値をベースにCMProfileを構築してあるため、定数の変更を行う場合はCMProfileを修正してください。
        public const double LandmarkDistanceMaxValue = 8.00;
        public const double WidthMaxValue = 16.00;
        public const double HeightMaxValue = 16.00;
        public const double HorizontalOffsetMaxValue = 16.00;
        public const double VerticalOffsetMaxValue = 16.00;

        // 本定義値をベースにInchProfileを構築してあるため、定数の変更を行う場合はInchProfileを修正してください。
        public const double LandmarkDistanceMinValueInch = 1.02;
        /// <summary>
        /// The two sets differ only in the lower limits of landmark distance, width and height:
        /// 1.00 in the unsuffixed set against 1.02 here. Every upper limit and both offset ranges
        /// are the same in both sets.
        /// </summary>
        public const double LandmarkDistanceMaxValueInch = 8.00;
        public const double WidthMinValueInch = 1.02;
        public const double WidthMaxValueInch = 16.00;
        public const double HeightMinValueInch = 1.02;
        public const double HeightMaxValueInch = 16.00;
        public const double HorizontalOffsetMinValueInch = -16.00;
        public const double HorizontalOffsetMaxValueInch = 16.00;
        public const double VerticalOffsetMinValueInch = -16.00;
        public const double VerticalOffsetMaxValueInch = 16.00;
    }

    /// <summary>
    /// Getter-only properties are set once in the constructor, so a profile cannot change after
    /// creation, and the copies handed out by Resolve are independent values. The constructor does
    /// not compare each minimum with its maximum.
    /// </summary>
    public readonly struct CalibrationParameterProfile
    {
        /// <summary>
        /// All ten parameters are doubles in min, max pairs, so swapping two arguments still
        /// compiles. Both profiles below pass them in the same field order.
        /// </summary>
        public CalibrationParameterProfile(
            double landmarkDistanceMin,
            double landmarkDistanceMax,
            double widthMin,
            double widthMax,
            double heightMin,
            double heightMax,
            double horizontalOffsetMin,
            double horizontalOffsetMax,
            double verticalOffsetMin,
            double verticalOffsetMax)
        {
            LandmarkDistanceMin = landmarkDistanceMin;
            LandmarkDistanceMax = landmarkDistanceMax;
            WidthMin = widthMin;
            WidthMax = widthMax;
            HeightMin = heightMin;
            HeightMax = heightMax;
            HorizontalOffsetMin = horizontalOffsetMin;
            HorizontalOffsetMax = horizontalOffsetMax;
            VerticalOffsetMin = verticalOffsetMin;
            VerticalOffsetMax = verticalOffsetMax;
        }

        public double LandmarkDistanceMin { get; }

        public double LandmarkDistanceMax { get; }

        public double WidthMin { get; }

        public double WidthMax { get; }

        public double HeightMin { get; }

        public double HeightMax { get; }

        public double HorizontalOffsetMin { get; }

        public double HorizontalOffsetMax { get; }

        public double VerticalOffsetMin { get; }

        public double VerticalOffsetMax { get; }
    }

    /// <summary>
    /// Both profiles are built once, when the class is first used, and then shared.
    /// </summary>
    public static class CalibrationParameterResolver
    {
        private static readonly CalibrationParameterProfile CmProfile = new(
            CalibrationDefinitions.LandmarkDistanceMinValue,
            CalibrationDefinitions.LandmarkDistanceMaxValue,
            CalibrationDefinitions.WidthMinValue,
            CalibrationDefinitions.WidthMaxValue,
            CalibrationDefinitions.HeightMinValue,
            CalibrationDefinitions.HeightMaxValue,
            CalibrationDefinitions.HorizontalOffsetMinValue,
            CalibrationDefinitions.HorizontalOffsetMaxValue,
            CalibrationDefinitions.VerticalOffsetMinValue,
            CalibrationDefinitions.VerticalOffsetMaxValue);

        private static readonly CalibrationParameterProfile InchProfile = new(
            CalibrationDefinitions.LandmarkDistanceMinValueInch,
            CalibrationDefinitions.LandmarkDistanceMaxValueInch,
            CalibrationDefinitions.WidthMinValueInch,
            CalibrationDefinitions.WidthMaxValueInch,
            CalibrationDefinitions.HeightMinValueInch,
            CalibrationDefinitions.HeightMaxValueInch,
            CalibrationDefinitions.HorizontalOffsetMinValueInch,
            CalibrationDefinitions.HorizontalOffsetMaxValueInch,
            CalibrationDefinitions.VerticalOffsetMinValueInch,
            CalibrationDefinitions.VerticalOffsetMaxValueInch);

        public static CalibrationParameterProfile Resolve(DisplayUnit displayUnit)
        {
            // Any DisplayUnit other than Inch, Meter included, gets CmProfile. For example,
            // Resolve(DisplayUnit.Inch).WidthMin is 1.02, while
            // Resolve(DisplayUnit.Meter).WidthMin is 1.00.
            return displayUnit == DisplayUnit.Inch ? InchProfile : CmProfile;
        }
    }
}
