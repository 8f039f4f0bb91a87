/*
 * The error envelope of an EdgeBox reply: a code and a message.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class ResponseMessageValue
{
    [JsonPropertyName("code")]
    public string? Code { get; set; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }
}
