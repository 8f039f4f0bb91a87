/*
 * Represents one role set entry in a list. It labels the set by number and tracks three things:
 * whether it is selected, whether it is the active set on a running machine, and whether its role
 * assignments need a warning. UpdateItem is the refresh entry point: it keeps a private deep copy
 * of the incoming role set, then recomputes the active and warning flags from the machine status,
 * the active set number and the role list. The name and flags raise change notifications, while
 * Value and RoleSet are plain properties that do not.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロールセット表示用
    /// </summary>
    public class ObservableRoleSet : BindableBase
    {
        /// <summary>
        /// These backing fields all start cleared, so a new entry has an empty name, shows no
        /// warning or active mark, and is unselected.
        /// </summary>
        private string _roleSetName = string.Empty;
        private bool _isVisibleWarning = false;
        private bool _isVisibleActive = false;
        private bool _isSelected = false;

        /// <summary>
        /// 値
        /// </summary>
        public int? Value { get; set; } = null;

        /// <summary>
        /// ロールセット名称
        /// </summary>
        public string RoleSetName
        {
            get => _roleSetName;
            set => SetProperty(ref _roleSetName, value);
        }

        /// <summary>
        /// ロールセット
        /// </summary>
        public RoleSet? RoleSet { get; set; } = null;

        /// <summary>
        /// 警告表示
        /// </summary>
        public bool IsVisibleWarning
        {
            get => _isVisibleWarning;
            set => SetProperty(ref _isVisibleWarning, value);
        }

        /// <summary>
        /// アクティブ表示
        /// </summary>
        public bool IsVisibleActive
        {
            get => _isVisibleActive;
            set => SetProperty(ref _isVisibleActive, value);
        }

        /// <summary>
        /// 選択フラグ
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// 表示テキスト
        /// </summary>
        public string DisplayText => ToString();

        /// <summary>
        /// 表示テキスト(ドットバージョン)
        /// </summary>
        public string DisplaydText => ToString();

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString() => (Value is not null and not 0) ? $"{Resources.roleSet}{Value:d2}" : string.Empty;

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="status">ステータス</param>
        /// <param name="activeRoleSet">アクティブロールセット</param>
        /// <param name="roleSet">ロールセット</param>
        /// <param name="virtualCameraList">仮想カメラリスト</param>
        /// <param name="roleList">ロールリスト</param>
        public void UpdateItem(MachineStatus status, int activeRoleSet, RoleSet? roleSet, List<VirtualCamera> virtualCameraList, List<Role> roleList)
        {
            // The stored copy is replaced only when ValueEquals reports different contents, so
            // repeated refreshes with an unchanged set do no copying.
            if (!RoleSet.ValueEquals(roleSet))
            {
                // A deep copy is stored so that later changes to the caller's lists do not alter
                // this entry's RoleSet.
                RoleSet = DeepCopyRoleSetObject(roleSet);
            }

            //アクティブ表示
            var isActive = Value == activeRoleSet && status == MachineStatus.Running;
            // The entry is active only when Value equals activeRoleSet and the status is Running.
            // A null Value never matches, so an unnumbered entry is never active.
            if (IsVisibleActive != isActive)
            {
                IsVisibleActive = isActive;
            }

            //警告表示
            var isWarning = IsWarn(roleSet, roleList);
            // The warning is computed from the roleSet argument rather than the stored copy; after
            // the step above, both hold the same content.
            if (IsVisibleWarning != isWarning)
            {
                IsVisibleWarning = isWarning;
            }
        }

        /// <summary>
        /// 量産機Androidと同様の警告判定
        /// </summary>
        /// <param name="roleSet">ロールセット</param>
        /// <param name="roleList">ロールリスト</param>
        /// <returns>警告の有無</returns>
        private static bool IsWarn(RoleSet? roleSet, List<Role> roleList)
        {
            // A null role set or a null diagram is treated as an empty list, so it produces no
            // warning.
            var relationshipDiagram = roleSet?.RelationshipsDiagram ?? [];
            var roleDiagram = roleSet?.RoleDiagram ?? [];

            // Starts false and is OR-ed once per relationship, so a single warned role is enough
            // to flag the whole set.
            var result = false;

            foreach (var value in relationshipDiagram)
            {
                // Takes the leader of the first role group whose follower list contains this
                // relationship's role. A role that appears in no group, or only in groups with
                // null followers, gets leader 0.
                var leader = roleDiagram.FirstOrDefault(rd => (rd.Follower ?? []).Contains(value.RoleId))?.Leader ?? 0;
                // The role is null when the role list has no entry with that id; IsRoleDiagramWarn
                // receives it as is.
                var role = roleList.FirstOrDefault(r => r.Id == value.RoleId);

                // Because || short-circuits, IsRoleDiagramWarn is not called again once result is
                // true. For example, if the second of three relationships warns, the third is
                // never evaluated.
                result = result || RoleUtils.IsRoleDiagramWarn(leader, role);
            }
            return result;
        }
        /// <summary>
        /// 深いコピーを作る
        /// </summary>
        /// <param name="roleSet">ロールセット</param>
        /// <returns>コピーしたロールセット</returns>
        private RoleSet? DeepCopyRoleSetObject(RoleSet? roleSet)
        {
            // A null source gives a null copy, which keeps RoleSet null when the set is missing.
            if (roleSet == null)
            {
                return null;
            }

            RoleSet copiedRoleSet = new()
            {
                Id = roleSet.Id,
            };

            // Each list is set to null first and rebuilt only when the source list exists, so the
            // copy keeps the difference between a null list and an empty one.
            copiedRoleSet.RoleDiagram = null;
            if (roleSet.RoleDiagram != null)
            {
                copiedRoleSet.RoleDiagram = [];
                foreach (var roleGroup in roleSet.RoleDiagram)
                {
                    // Follower gets a new list with the same ids, or stays null, so the copied
                    // group shares no list with the source.
                    RoleGroup copiedRoleGroup = new()
                    {
                        Leader = roleGroup.Leader,
                        Follower = roleGroup.Follower == null ? null : new List<int>(roleGroup.Follower),
                    };

                    copiedRoleSet.RoleDiagram.Add(copiedRoleGroup);
                }
            }

            copiedRoleSet.RelationshipsDiagram = null;
            if (roleSet.RelationshipsDiagram != null)
            {
                copiedRoleSet.RelationshipsDiagram = [];
                foreach (var relationship in roleSet.RelationshipsDiagram)
                {
                    // Relationships are copied field by field, so the copy holds its own objects
                    // rather than the source's.
                    Relationship copiedRelationship = new()
                    {
                        VirtualCameraId = relationship.VirtualCameraId,
                        RoleId = relationship.RoleId
                    };

                    copiedRoleSet.RelationshipsDiagram.Add(copiedRelationship);
                }
            }

            return copiedRoleSet;
        }
    }
}
