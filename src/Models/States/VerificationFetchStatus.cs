/*
 * The state of a prerequisite verification request.
 */
namespace RoleSettingApp.Models.States;

public enum VerificationFetchStatus
{
    Fetching,
    Fetched,
    Failed
}
