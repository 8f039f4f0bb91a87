/*
 * Identifies a restored video by its nullable MAC address.
 */
namespace RoleSettingApp.Models.States;

public class RestoredVideo
{
    public string? MacAddress { get; set; }
}
