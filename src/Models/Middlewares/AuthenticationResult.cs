/*
 * Carries the result of authentication: acquired and unauthorized flags, and a hardware ID that
 * starts empty.
 */
namespace RoleSettingApp.Models.Middlewares;

public class AuthenticationResult
{
    public bool Acquired { get; set; }

    public bool Unauthorized { get; set; }

    public string HardwareID { get; set; } = string.Empty;
}
