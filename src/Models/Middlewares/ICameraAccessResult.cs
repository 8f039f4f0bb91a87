/*
 * The result of a camera call: whether it succeeded.
 */
namespace RoleSettingApp.Models.Middlewares;

public interface ICameraAccessResult
{
    bool IsSuccess { get; }
}
