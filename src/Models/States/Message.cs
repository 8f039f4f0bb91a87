/*
 * Describes a message to show: its source, sentence, payload, type and button set. Confirmed stays
 * null until a value is set.
 */
namespace RoleSettingApp.Models.States;

public class Message
{
    public string Source { get; set; } = string.Empty;
    public string Sentence { get; set; } = string.Empty;

    public string Payload { get; set; } = string.Empty;

    public MessageType MessageType { get; set; }

    public MessageButtonType MessageButtonType { get; set; }

    public bool? Confirmed { get; set; } = null;
}
