/*
 * The code and message of an EdgeBox command reply; code "200" with message "Success." is a clean
 * success.
 */
namespace RoleSettingApp.Models.Middlewares
{
    public class ResponseMessage
    {
        public string Code { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;
    }
}
