/*
 * Reads the camera's admin configuration reply: "key:=value" lines, such as hwid.
 */
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public static class VbAdmin
    {
        /// <summary>
        /// The parameters of the reply by name; lines without a value are left out, and a later
        /// line wins over an earlier one of the same name.
        /// </summary>
        public static Dictionary<string, string> ParseGetConfigurationParam(string? body)
        {
            var parameters = new Dictionary<string, string>();
            foreach (var line in (body ?? string.Empty).Split(["\r", "\n"], StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = WvHttp.LineToPair(line);
                if (pair.Value != string.Empty)
                {
                    parameters[pair.Key] = pair.Value;
                }
            }
            return parameters;
        }
    }
}
