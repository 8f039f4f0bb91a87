/*
 * The kind of equipment an alive probe is made for.
 */
namespace RoleSettingApp.Models.Middlewares;

public enum EquipmentCategoryType
{
    PtzCamera,
    VideoCamera
}
