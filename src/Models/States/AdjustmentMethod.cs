/*
 * Wraps a single composition adjustment choice and compares two instances by that value alone.
 */
namespace RoleSettingApp.Models.States
{
    public class AdjustmentMethod : RoleSettingApp.Common.IValueComparable
    {
        public Composition CompositionAdjustment { get; set; }

        /// <summary>
        /// Returns false for null or any other type; otherwise equal only when
        /// CompositionAdjustment matches.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            if (obj is not null)
            {
                if (obj is RoleSettingApp.Models.States.AdjustmentMethod instance)
                {
                    return CompositionAdjustment == instance.CompositionAdjustment;
                }
            }

            return false;
        }
    }
}
