/*
 * Wraps the chosen display unit and compares instances by that value.
 */
namespace RoleSettingApp.Models.States
{
    public class DisplayUnitSettings : RoleSettingApp.Common.IValueComparable
    {
        public RoleSettingApp.Models.States.DisplayUnit DisplayUnit { get; set; }

        /// <summary>
        /// False for null or any other type; true only when DisplayUnit matches.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            if (obj is not null)
            {
                if (obj is RoleSettingApp.Models.States.DisplayUnitSettings instance)
                {
                    return DisplayUnit == instance.DisplayUnit;
                }
            }

            return false;
        }
    }
}
