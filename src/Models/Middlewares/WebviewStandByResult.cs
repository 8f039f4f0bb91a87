/*
 * The result of a power-on request, with the standby state the camera reported.
 */
namespace RoleSettingApp.Models.Middlewares
{
    public class WebviewStandByResult : IStandByResult
    {
        public WebviewStandByResult(bool isSuccess, string devStatus, string macAddress)
        {
            IsSuccess = isSuccess;
            DevStatus = devStatus;
            MacAddress = macAddress;
        }

        public bool IsSuccess { get; }
        public string DevStatus { get; }
        public string MacAddress { get; }
    }
}
