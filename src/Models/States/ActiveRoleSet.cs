/*
 * Holds only the numeric Id of the active role set.
 */
namespace RoleSettingApp.Models.States
{
    public class ActiveRoleSet
    {
        public int Id { get; set; }
    }
}
