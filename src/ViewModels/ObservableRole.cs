/*
 * Presents one role of a role set as bindable text and keeps its leader drop-down in step with the
 * store. The full constructor fills the labels from a Role, using two lookup tables to turn its
 * post and, for followers, its follow target into resource text. UpdateItem is then called with
 * the store's current role list: it refreshes those labels, syncs every candidate leader's name
 * and reports whether the role itself changed. That change is judged against a private deep copy
 * kept in Item. Choosing a leader runs OnRoleDiagramLeaderChanged, which dispatches
 * RoleDiagramChangedActions to the store.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RoleSettingApp.Actions;

namespace RoleSettingApp.ViewModels {
    public class ObservableRole : BindableBase {
        /// <summary>
        /// Used only by ChangeLeader to dispatch leader changes.
        /// </summary>
        private readonly IStore<State> _store;

        private int _roleId;
        private string _post;
        private RolePost _rolePost;
        private string _roleName;
        private int _currentRoleDiagramLeader;
        private bool _canSelectRoleDiagramLeader;
        private bool _isRoleDiagramVisible;
        private bool _isVisibleRoleDiagramLeaderWarning;
        private string _shootingTarget;
        private bool _isSelected = false;
        private ObservableCollection<ObservableRoleDiagram> _roleDiagramLeaderList;

        private DelegateCommand<int?> _onRoleDiagramLeaderChanged;

        /// <summary>
        /// Every RolePost a Role can carry needs an entry here, because the indexer throws
        /// KeyNotFoundException on a missing key.
        /// </summary>
        private Dictionary<RolePost, string> _rolePostDict = new Dictionary<RolePost, string>()
        {
            { RolePost.Free, RoleSettingApp.Properties.Resources.manualControl },
            { RolePost.Follower, RoleSettingApp.Properties.Resources.autoControl },
            { RolePost.Fix, RoleSettingApp.Properties.Resources.fixedFov },
            { RolePost.None, RoleSettingApp.Properties.Resources.notSet },
        };

        /// <summary>
        /// A follower whose Follower settings are null is looked up under None.
        /// </summary>
        private Dictionary<FollowTarget, string> _followerTargetDict = new Dictionary<FollowTarget, string>()
        {
            { FollowTarget.Same, RoleSettingApp.Properties.Resources.sameTarget },
            { FollowTarget.StageLeftEnd, RoleSettingApp.Properties.Resources.stageLeftEnd },
            { FollowTarget.StageRightEnd, RoleSettingApp.Properties.Resources.stageRightEnd },
            { FollowTarget.All, RoleSettingApp.Properties.Resources.everyone },
            { FollowTarget.BasePoint, RoleSettingApp.Properties.Resources.specifyFromReferencePosition },
            { FollowTarget.Group, RoleSettingApp.Properties.Resources.group },
            { FollowTarget.None, RoleSettingApp.Properties.Resources.notSet },
        };

        /// <summary>
        /// Leaves Item and Value null, so UpdateItem must not run on an instance built this way
        /// until both are assigned.
        /// </summary>
        public ObservableRole(IStore<State> store) {
            this._store = store;
        }

        /// <summary>
        /// RoleId and Value both take role.Id, and Value is the id left out of this role's own
        /// leader candidates. A role with no name shows the not-set text. RolePost and
        /// IsRoleDiagramVisible are not set here, and UpdateItem sets them only when the post label
        /// differs from the one stored now.
        /// </summary>
        public ObservableRole(IStore<State> store, int roleSetId, Role role, ObservableCollection<ObservableRoleDiagram> roleDiagramLeaderList, int currentRoleDiagramLeader, bool canSelectRoleDiagramLeader, bool isVisibleRoleDiagramLeaderWarning) {
            this._store = store;
            this.RoleSetId = roleSetId;
            this.Value = role.Id;
            // Item holds the caller's Role reference for now; UpdateItem replaces it with a deep
            // copy once the store's role differs.
            this.Item = role;
            this.RoleId = role.Id;
            this.Post = _rolePostDict[role.Post];
            this.RoleName = string.IsNullOrEmpty(role.Name) ? RoleSettingApp.Properties.Resources.notSet : role.Name;
            this.RoleDiagramLeaderList = roleDiagramLeaderList;
            this.CurrentRoleDiagramLeader = currentRoleDiagramLeader;
            this.CanSelectRoleDiagramLeader = canSelectRoleDiagramLeader;
            this.IsVisibleRoleDiagramLeaderWarning = isVisibleRoleDiagramLeaderWarning;
            // Only followers have a shooting target; every other post shows the not-set text.
            this.ShootingTarget = role.Post == RolePost.Follower
                ? _followerTargetDict[role.Follower?.FollowTarget ?? FollowTarget.None]
                : RoleSettingApp.Properties.Resources.notSet;
        }

        public int RoleSetId { get; set; }

        public int? Value { get; set; }

        public Role? Item { get; set; }

        public int RoleId {
            get => _roleId;
            set => SetProperty(ref _roleId, value);
        }

        public string Post {
            get => _post;
            set => SetProperty(ref _post, value);
        }

        public RolePost RolePost {
            get => _rolePost;
            set => SetProperty(ref _rolePost, value);
        }

        public string RoleName {
            get => _roleName;
            set => SetProperty(ref _roleName, value);
        }

        public ObservableCollection<ObservableRoleDiagram> RoleDiagramLeaderList {
            get => _roleDiagramLeaderList;
            set => SetProperty(ref _roleDiagramLeaderList, value);
        }

        public int CurrentRoleDiagramLeader {
            get => _currentRoleDiagramLeader;
            set => SetProperty(ref _currentRoleDiagramLeader, value);
        }

        public bool CanSelectRoleDiagramLeader {
            get => _canSelectRoleDiagramLeader;
            set => SetProperty(ref _canSelectRoleDiagramLeader, value);
        }

        public bool IsRoleDiagramVisible {
            get => _isRoleDiagramVisible;
            set => SetProperty(ref _isRoleDiagramVisible, value);
        }

        public bool IsVisibleRoleDiagramLeaderWarning {
            get => _isVisibleRoleDiagramLeaderWarning;
            set => SetProperty(ref _isVisibleRoleDiagramLeaderWarning, value);
        }

        public string ShootingTarget {
            get => _shootingTarget;
            set => SetProperty(ref _shootingTarget, value);
        }

        public bool IsSelected {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Created on first access and reused. The selected leader id arrives as the parameter, and
        /// a null parameter dispatches nothing.
        /// </summary>
        public DelegateCommand<int?> OnRoleDiagramLeaderChanged {
            get => _onRoleDiagramLeaderChanged ?? (_onRoleDiagramLeaderChanged = new DelegateCommand<int?>((value) => {
                ChangeLeader(value);
            }));
        }

        /// <summary>
        /// Returns true only when the store's role differs, by ValueEquals, from the copy in Item.
        /// Label, leader-list and selection updates happen either way and do not affect the result.
        /// Item and Value must already be set, as the full constructor does.
        /// </summary>
        public bool UpdateItem(int roleSetId, List<Role> roleList, EditState state) {
            // A role missing from the list is compared as a bare Role that carries only this id.
            var role = roleList.SingleOrDefault(r => r.Id == this.RoleId) ?? new Role() { Id = this.RoleId };
            var changed = false;
            if (!(this.Item!.ValueEquals(role))) {
                // A deep copy means that later mutation of the store's Role objects cannot alter
                // Item, so the next ValueEquals still compares against the old values.
                this.Item = this.DeepCopyRoleObject(role);
                changed = true;
            }
            this.RoleSetId = roleSetId;
            var convertedPost = this._rolePostDict[role.Post];
            // Post-dependent state is recomputed only when the label text changes. Leader
            // selection is enabled only for a follower while editing. For example, a Follower in
            // Editing gives true, a Follower in any other state gives false, and any other post
            // gives false.
            if (Post != convertedPost) {
                this.Post = convertedPost;
                this.RolePost = role.Post;
                this.CanSelectRoleDiagramLeader = state == EditState.Editing & role.Post == RolePost.Follower;
                this.IsRoleDiagramVisible = role.Post == RolePost.Follower;
            }

            var roleName = string.IsNullOrEmpty(role.Name) ? RoleSettingApp.Properties.Resources.notSet : role.Name;
            if (RoleName != roleName) {
                this.RoleName = roleName;
            }

            var shootingTarget = role.Post == RolePost.Follower
                ? _followerTargetDict[role.Follower?.FollowTarget ?? FollowTarget.None]
                : RoleSettingApp.Properties.Resources.notSet;

            if (this.ShootingTarget != shootingTarget) {
                this.ShootingTarget = shootingTarget;
            }

            // The selector returns the element index rather than the range value, so the
            // candidates are 0 through 50 minus this role's own Value. For Value 3 that is 0, 1,
            // 2, 4 … 50, fifty ids in all. The query is lazy and is evaluated again by each use
            // below.
            var idList = Enumerable.Range(1, 51).Select((v, i) => v = i).Where((v) => v != this.Value!.Value);
            // The list is built only on the first call; later calls edit the same items in place.
            if (this.RoleDiagramLeaderList == null) {
                this.RoleDiagramLeaderList = new(idList.Select((id) => new ObservableRoleDiagram() { Value = id }));
            }
            var followerChanged = false;
            var newFollowerList = this.RoleDiagramLeaderList;
            // Copies each candidate's name from the role list, using a bare Role for ids the list
            // lacks, and records whether any name changed. Each id must appear at most once in
            // RoleDiagramLeaderList, because SingleOrDefault throws on duplicates.
            foreach (int id in idList) {
                Role target = roleList.SingleOrDefault((v) => v.Id == id) ?? new() { Id = id};
                var crawledRoleDiagram = newFollowerList.SingleOrDefault((v) => v.Value == id);
                if (target.Name != crawledRoleDiagram.RoleName) {
                    crawledRoleDiagram.RoleName = target.Name;
                    followerChanged = true;
                }
            }

            // A new collection over the same items replaces the bound list so views pick up the
            // renamed entries. SetProperty raises no event for an unchanged value, so the selected
            // leader is set to 0 and back to force it to be reselected. For example, leader 5 goes
            // 5 → 0 → 5 and raises two notifications.
            if (followerChanged) {
                this.RoleDiagramLeaderList = new ObservableCollection<ObservableRoleDiagram>(newFollowerList);
                var updateValue = this.CurrentRoleDiagramLeader;
                this.CurrentRoleDiagramLeader = 0;
                this.CurrentRoleDiagramLeader = updateValue;
            }

            return changed;
        }

        /// <summary>
        /// Dispatches only for a non-null choice, with this role as the follower and the chosen id
        /// as the leader within the current role set.
        /// </summary>
        private void ChangeLeader(int? value) {
            if (value != null) {
                this._store.Dispatch(new RoleDiagramChangedActions() { RoleSetId = RoleSetId, Follower = RoleId, Leader = (int)value! });
            }
        }

        /// <summary>
        /// Builds a new Role whose Free, Fix and Follower settings objects are fresh instances
        /// rather than the input's; a null input gives null.
        /// </summary>
        private Role? DeepCopyRoleObject(Role? role) {
            if (null == role) {
                return null;
            }
            var newRole = new Role();
            newRole.Id = role.Id;
            newRole.Name = role.Name;
            newRole.Post = role.Post;
            // Each section first copies the reference, which keeps a null as null, then replaces a
            // non-null value with a freshly built object.
            newRole.Free = role.Free; // Free
            if (null != role.Free) {
                newRole.Free = new Free() {
                    TransferSensitivity = role.Free.TransferSensitivity != null ? new TransferSensitivity() { Degree = role.Free.TransferSensitivity.Degree } : null,
                    LinkedTargetSizeRange = role.Free.LinkedTargetSizeRange != null ? new Models.States.Range() { Minimum = role.Free.LinkedTargetSizeRange.Minimum, Maximum = role.Free.LinkedTargetSizeRange.Maximum } : null,
                };
            }
            newRole.Fix = role.Fix; // Fix
            if (null != role.Fix) {
                newRole.Fix = new PtzPosition() {
                    Pan = role.Fix.Pan,
                    Tilt = role.Fix.Tilt,
                    Zoom = role.Fix.Zoom
                };
            }
            // Optional nested objects such as target options, group, face direction, size range
            // and close-up are rebuilt when present and stay null otherwise. When a group is
            // present, its start and end points are always rebuilt.
            newRole.Follower = role.Follower; // Follower
            if (null != role.Follower) {
                newRole.Follower = new Follower() {
                    FollowTarget = role.Follower.FollowTarget,
                    FollowTargetOptions = role.Follower.FollowTargetOptions != null ? new FollowTargetOptions() {
                        BasePoint = role.Follower.FollowTargetOptions.BasePoint,
                        Index = role.Follower.FollowTargetOptions.Index,
                        ExcludeMainTarget = role.Follower.FollowTargetOptions.ExcludeMainTarget,
                        Group = role.Follower.FollowTargetOptions.Group != null ? new GroupOptions() {
                            Type = role.Follower.FollowTargetOptions.Group.Type,
                            StartPoint = new GroupPoint() {
                                Base = role.Follower.FollowTargetOptions.Group.StartPoint.Base,
                                Index = role.Follower.FollowTargetOptions.Group.StartPoint.Index
                            },
                            EndPoint = new GroupPoint() {
                                Base = role.Follower.FollowTargetOptions.Group.EndPoint.Base,
                                Index = role.Follower.FollowTargetOptions.Group.EndPoint.Index
                            },
                        } : null,
                    } : null,
                    Zoom = role.Follower.Zoom,
                    TargetSize = role.Follower.TargetSize,
                    Composition = role.Follower.Composition,
                    FaceDirection = role.Follower.FaceDirection != null ? new FaceDirection() {
                        Sensitivity = role.Follower.FaceDirection.Sensitivity,
                        Strength = role.Follower.FaceDirection.Strength,
                        FrontComposition = role.Follower.FaceDirection.FrontComposition,
                    } : null,
                    HeadHorizontalOffset = role.Follower.HeadHorizontalOffset,
                    HeadVerticalOffset = role.Follower.HeadVerticalOffset,
                    TrackingSensitivity = role.Follower.TrackingSensitivity,
                    TargetSizeRange = role.Follower.TargetSizeRange != null ? new Models.States.Range() {
                        Minimum = role.Follower.TargetSizeRange.Minimum,
                        Maximum = role.Follower.TargetSizeRange.Maximum,
                    } : null,
                    TallyLockMode = role.Follower.TallyLockMode,
                    CloseUp = role.Follower.CloseUp != null ? new CloseUp() {
                        Enabled = role.Follower.CloseUp.Enabled,
                    } : null,
                };
            }
            return newRole;
        }
    }
}
