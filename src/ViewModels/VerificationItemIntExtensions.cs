/*
 * Lets integer verification item ids use the enum helpers, returning empty text for ids that are
 * not declared members.
 */
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public static class VerificationItemIntExtensions
    {
        public static VerificationItemId? ToEnum(this int id)
        {
            // Enum.IsDefined rejects undeclared numbers, so the cast below never produces an
            // unnamed enum value.
            if (!Enum.IsDefined(typeof(VerificationItemId), id))
            {
                return null;
            }
            return (VerificationItemId)id;
        }

        public static string GetName(this int id)
        {
            // The name and unit helpers both go through ToEnum, so an unknown id gives an empty
            // string instead of throwing.
            return id.ToEnum()?.GetName() ?? String.Empty;
        }
        public static string GetUnit(this int id)
        {
            return id.ToEnum()?.GetUnit() ?? string.Empty;
        }
        public static string GetUnit(this int id, DisplayUnit displayUnit)
        {
            return id.ToEnum()?.GetUnit(displayUnit) ?? string.Empty;
        }
    }
}
