/*
 * One role set on the wire: its id, name, role diagram and relationship diagram.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RoleSets
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("roleDiagram")]
    public List<RoleGroupValue>? RoleDiagram { get; set; }

    [JsonPropertyName("relationshipDiagram")]
    public List<RelationshipValue>? RelationshipDiagram { get; set; }
}
