/*
 * The results of one settings write to the EdgeBox: the list post and the deletions after it.
 */
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public class SetCommandResult
    {
        public ControlResult PostResult { get; set; } = new();

        public List<ControlResult> DeleteResults { get; set; } = [];
    }
}
