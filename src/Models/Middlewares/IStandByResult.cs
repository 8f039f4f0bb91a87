/*
 * The result of a standby change such as power-on, for the camera of the MAC address.
 */
namespace RoleSettingApp.Models.Middlewares;

public interface IStandByResult
{
    bool IsSuccess { get; }

    string MacAddress { get; }
}
