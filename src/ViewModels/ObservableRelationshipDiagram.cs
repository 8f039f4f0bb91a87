/*
 * Bindable drop-down entry holding a role number and role name.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Security.Policy;

namespace RoleSettingApp.ViewModels {
    public class ObservableRelationshipDiagram : BindableBase {
        public int Value { get; set; }

        public RoleSettingApp.Models.States.RolePost? RolePost { get; set; }

        public int VirtualCameraId { get; set; }

        /// <summary>
        /// Value 3 with RoleName "Stage" gives "#3 : Stage", and Value 0 gives an empty label.
        /// </summary>
        public override string ToString() {
            return (Value != 0) ? $"#{this.Value} : {this.RoleName}" : string.Empty;
        }

        public string RoleName { get; set; } = string.Empty;
    }
}
