/*
 * Holds a marker id and a position that starts at the origin.
 */
namespace RoleSettingApp.Models.States;

public class Marker
{
    public int Id { get; set; } = 1;
    public Position Position { get; set; } = new()
    {
        X = 0,
        Y = 0,
        Z = 0
    };
}
