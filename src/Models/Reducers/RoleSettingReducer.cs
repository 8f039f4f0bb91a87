/*
 * Applies edits to the camera role settings and returns a new state for each one.
 * ReduceRoleSetting matches the action's runtime type and passes its payload to a private method
 * for that one field. Each such method finds the role by camera id, or creates it. It then creates
 * any missing nested objects (Follower, FaceDirection, Free, Fix, FollowTargetOptions, Group,
 * start and end points), writes the value and gives RoleList a new list, sorted by Id when a role
 * was added. The incoming state and its Role objects are changed in place, so the deep copies
 * taken when roles are loaded and when editing starts are what keep those lists apart from later
 * edits. Some handlers also keep related values consistent: choosing a post resets the other
 * posts' settings, choosing a follow target resets its options and zoom, and range edits pull the
 * opposite bound along.
 */
using System.Collections.Generic;
using System.Linq;
using Redux;
using RoleSettingApp.Models.States;
using RoleSettingApp.Actions;
using Range = RoleSettingApp.Models.States.Range;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// 協調ロール設定のリデューサークラス
    /// </summary>
    public class RoleSettingReducer
    {
        /// <summary>
        /// The single shared instance; the constructor is private, so every caller goes through
        /// Instance. The reducer has no fields of its own, so sharing it carries nothing between
        /// calls, and all state lives in the RoleSettingState passed in.
        /// </summary>
        public static RoleSettingReducer Instance { get; } = new RoleSettingReducer();

        /// <summary>
        /// プライベートコンストラクター（空）
        /// </summary>
        private RoleSettingReducer()
        {
            // 何もしない
        }

        /// <summary>
        /// 協調ロール設定のステートを変更します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="action">アクション（必要な引数を格納しています）</param>
        /// <returns>変更後のステート</returns>
        public RoleSettingState ReduceRoleSetting(RoleSettingState current, IAction action)
        {
            // Dispatch is by the action's runtime type. Each case reads only the payload members
            // its target method needs and returns that method's result directly. Cases are tried
            // from top to bottom and the first type match wins, so the order only matters if one
            // listed action type matches another case as well.
            switch (action)
            {
                case RoleSetChangedAction roleSetChangedAction:
                    return ReduceRoleSetChanged(current, roleSetChangedAction.Value);
                case McoRolesChangedAction mcoRolesChangedAction:
                    return ReduceMcoRolesChanged(current, mcoRolesChangedAction.RoleList);
                case RoleSetSettingEditingStateChangedAction roleSetSettingEditStateChangedAction:
                    return ReduceEditRoleSetSetting(current, roleSetSettingEditStateChangedAction.Value);
                case RoleDetailClearClickedAction roleDetailClearClickedAction:
                    return ReduceRoleDetailClear(current, roleDetailClearClickedAction.Id);
                case RoleDetailRolePostChangedActions roleDetailRolePostChangedActions:
                    return ReduceRoleDetailRolePostChanged(current, roleDetailRolePostChangedActions.Id, roleDetailRolePostChangedActions.Value);
                case RoleDetailRoleNameChangedActions roleDetailNameChangedAction:
                    return ReduceRoleNameChanged(current, roleDetailNameChangedAction.Id, roleDetailNameChangedAction.Value);
                case RoleDetailFreeTransferSensitivityChangedAction roleDetailFreeTransferSensitivityChangedAction:
                    return ReduceFreeTransferSensitivityChanged(current, roleDetailFreeTransferSensitivityChangedAction.Id, roleDetailFreeTransferSensitivityChangedAction.Value);
                case RoleDetailFreeLinkedTargetSizeRangeMinimumChangedAction roleDetailFreeLinkedTargetSizeRangeMinimumChangedAction:
                    return ReduceFreeLinkedTargetSizeRangeMinimumChanged(current, roleDetailFreeLinkedTargetSizeRangeMinimumChangedAction.Id, roleDetailFreeLinkedTargetSizeRangeMinimumChangedAction.Value);
                case RoleDetailFreeLinkedTargetSizeRangeMaximumChangedAction roleDetailFreeLinkedTargetSizeRangeMaximumChangedAction:
                    return ReduceFreeLinkedTargetSizeRangeMaximumChanged(current, roleDetailFreeLinkedTargetSizeRangeMaximumChangedAction.Id, roleDetailFreeLinkedTargetSizeRangeMaximumChangedAction.Value);
                case RoleDetailFixPanPositionChangedActions roleDetailFixPanPositionChangedActions:
                    return ReduceFixPanPositionChanged(current, roleDetailFixPanPositionChangedActions.Id, roleDetailFixPanPositionChangedActions.Value);
                case RoleDetailFixTiltPositionChangedActions roleDetailFixTiltPositionChangedActions:
                    return ReduceFixTiltPositionChanged(current, roleDetailFixTiltPositionChangedActions.Id, roleDetailFixTiltPositionChangedActions.Value);
                case RoleDetailFixZoomPositionChangedActions roleDetailFixZoomPositionChangedActions:
                    return ReduceFixZoomPositionChanged(current, roleDetailFixZoomPositionChangedActions.Id, roleDetailFixZoomPositionChangedActions.Value);
                case RoleDetailFollowTargetChangedActions roleDetailFollowTargetChangedActions:
                    return ReduceFollowTargetChanged(current, roleDetailFollowTargetChangedActions.Id, roleDetailFollowTargetChangedActions.FollowTarget, roleDetailFollowTargetChangedActions.TargetSize);
                case RoleDetailFollowBasePointChangedAction roleDetailFollowBasePointChangedAction:
                    return ReduceBasePointChanged(current, roleDetailFollowBasePointChangedAction.Id, roleDetailFollowBasePointChangedAction.Value);
                case RoleDetailFollowExcludeMainTargetChangedAction roleDetailFollowExcludeMainTargetChangedAction:
                    return ReduceExcludeMainTargetChanged(current, roleDetailFollowExcludeMainTargetChangedAction.Id, roleDetailFollowExcludeMainTargetChangedAction.Value);
                case RoleDetailFollowRelativeOrderChangedAction roleDetailFollowRelativeOrderChangedAction:
                    return ReduceRelativeOrderChanged(current, roleDetailFollowRelativeOrderChangedAction.Id, roleDetailFollowRelativeOrderChangedAction.Value);
                case RoleDetailFollowZoomChangedActions roleDetailFollowZoomChangedActions:
                    return ReduceFollowZoomChanged(current, roleDetailFollowZoomChangedActions.Id, roleDetailFollowZoomChangedActions.Value);
                case RoleDetailFollowTargetSizeChangedActions roleDetailFollowTargetSizeChangedActions:
                    return ReduceFollowTargetSizeChanged(current, roleDetailFollowTargetSizeChangedActions.Id, roleDetailFollowTargetSizeChangedActions.Value);
                case RoleDetailFollowCompositionChangedActions roleDetailFollowCompositionChangedActions:
                    return ReduceFollowCompositionChanged(current, roleDetailFollowCompositionChangedActions.Id, roleDetailFollowCompositionChangedActions.Value);
                case RoleDetailFollowFaceDirectionSensitivityChangedActions roleDetailFollowFaceDirectionSensitivityChangedActions:
                    return ReduceFollowFaceDirectionSensitivityChanged(current, roleDetailFollowFaceDirectionSensitivityChangedActions.Id, roleDetailFollowFaceDirectionSensitivityChangedActions.Value);
                case RoleDetailFollowFaceDirectionStrengthChangedActions roleDetailFollowFaceDirectionStrengthChangedActions:
                    return ReduceFollowFaceDirectionStrengthChanged(current, roleDetailFollowFaceDirectionStrengthChangedActions.Id, roleDetailFollowFaceDirectionStrengthChangedActions.Value);
                case RoleDetailFollowFaceDirectionFrontCompositionChangedActions roleDetailFollowFaceDirectionFrontCompositionChangedActions:
                    return ReduceFollowFaceDirectionFrontCompositionChanged(current, roleDetailFollowFaceDirectionFrontCompositionChangedActions.Id, roleDetailFollowFaceDirectionFrontCompositionChangedActions.Value);
                case RoleDetailFollowHeadHorizontalOffsetChangedActions roleDetailFollowHeadHorizontalOffsetChangedActions:
                    return ReduceFollowHeadHorizontalOffsetChanged(current, roleDetailFollowHeadHorizontalOffsetChangedActions.Id, roleDetailFollowHeadHorizontalOffsetChangedActions.Value);
                case RoleDetailFollowHeadVerticalOffsetChangedActions roleDetailFollowHeadVerticalOffsetChangedActions:
                    return ReduceFollowHeadVerticalOffsetChanged(current, roleDetailFollowHeadVerticalOffsetChangedActions.Id, roleDetailFollowHeadVerticalOffsetChangedActions.Value);
                case RoleDetailFollowTrackingSensitivityChangedActions roleDetailFollowTrackingSensitivityChangedActions:
                    return ReduceFollowTrackingSensitivityChanged(current, roleDetailFollowTrackingSensitivityChangedActions.Id, roleDetailFollowTrackingSensitivityChangedActions.Value);
                case RoleDetailFollowTargetSizeRangeChangedActions roleDetailFollowTargetSizeRangeChangedActions:
                    // MaxValue is passed before MinValue, which matches the (maxValue, minValue)
                    // parameter order of ReduceFollowTargetSizeRangeChanged. Swapping them here
                    // would store the bounds reversed, and the minimum clamp there would then act
                    // on the wrong value.
                    return ReduceFollowTargetSizeRangeChanged(current, roleDetailFollowTargetSizeRangeChangedActions.Id, roleDetailFollowTargetSizeRangeChangedActions.MaxValue, roleDetailFollowTargetSizeRangeChangedActions.MinValue);
                case RoleDetailFollowerCloseUpFollowingChangedActions roleDetailFollowerCloseUpFollowingChangedActions:
                    return ReduceFollowerCloseUpFollowingChanged(current, roleDetailFollowerCloseUpFollowingChangedActions.Id, roleDetailFollowerCloseUpFollowingChangedActions.CloseUpFollowing, roleDetailFollowerCloseUpFollowingChangedActions.TargetSize);
                case RoleDetailTallyLockModeChangedAction roleDetailTallyLockModeChangedAction:
                    return ReduceRoleTallyLockModeChanged(current, roleDetailTallyLockModeChangedAction.Id, roleDetailTallyLockModeChangedAction.Value);
                case RoleDetailFollowGroupTypeChangedAction roleDetailFollowGroupTypeChangedAction:
                    return ReduceGroupTypeChanged(current, roleDetailFollowGroupTypeChangedAction.Id, roleDetailFollowGroupTypeChangedAction.Value);
                case RoleDetailFollowGroupStartBaseChangedAction roleDetailFollowGroupStartBaseChangedAction:
                    return ReduceGroupStartBaseChanged(current, roleDetailFollowGroupStartBaseChangedAction.Id, roleDetailFollowGroupStartBaseChangedAction.Value);
                case RoleDetailFollowGroupStartIndexChangedAction roleDetailFollowGroupStartIndexChangedAction:
                    return ReduceGroupStartIndexChanged(current, roleDetailFollowGroupStartIndexChangedAction.Id, roleDetailFollowGroupStartIndexChangedAction.Value);
                case RoleDetailFollowGroupEndBaseChangedAction roleDetailFollowGroupEndBaseChangedAction:
                    return ReduceGroupEndBaseChanged(current, roleDetailFollowGroupEndBaseChangedAction.Id, roleDetailFollowGroupEndBaseChangedAction.Value);
                case RoleDetailFollowGroupEndIndexChangedAction roleDetailFollowGroupEndIndexChangedAction:
                    return ReduceGroupEndIndexChanged(current, roleDetailFollowGroupEndIndexChangedAction.Id, roleDetailFollowGroupEndIndexChangedAction.Value);
                case PtzSettingUpdatedActions ptzSettingUpdatedActions:
                    return ReducePtzSettingUpdateProc(current, ptzSettingUpdatedActions.Id, ptzSettingUpdatedActions.PanValue, ptzSettingUpdatedActions.TiltValue, ptzSettingUpdatedActions.ZoomValue);
                default:
                    // Actions this reducer does not handle still get a new state object built from
                    // the current one, with nothing changed. So every dispatch returns a fresh
                    // instance, except the early return in ReduceFollowTargetSizeRangeChanged,
                    // which returns current itself.
                    return new RoleSettingState(current);
            }
        }

        /// <summary>
        /// 協調ロール設定の顔向遵守度のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">感度</param>
        /// <returns>変更後のステート</returns>
        private static RoleSettingState ReduceFollowFaceDirectionSensitivityChanged(RoleSettingState current, int id, int value)
        {
            // This is the lookup pattern nearly every handler below repeats. list is the same List
            // instance the state holds, so Add and the property writes change it in place before
            // RoleList is replaced. FirstOrDefault takes the first role with this camera id; if
            // ids were ever repeated, only that first role would be edited.
            var list = current.RoleList;
            var role = list.FirstOrDefault(r => r.Id == id);
            if (role == null)
            {
                // No role exists for this camera yet, so a bare Role with only Id set is built,
                // then the Follower and FaceDirection chain is filled in. The ?? assignments
                // create an object only when the Role or Follower constructor did not already
                // supply one, so defaults those constructors set are kept.
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                var faceDirection = follower.FaceDirection ?? (follower.FaceDirection = new FaceDirection());
                faceDirection.Sensitivity = value;
                list.Add(roleTemp);
                // The new role is appended and the list re-sorted by Id, so cameras stay in id
                // order. For example, adding id 2 to roles [1, 3] yields [1, 2, 3]. OrderBy is
                // stable, so roles with equal ids would keep their relative order.
                current.RoleList = list.OrderBy(r => r.Id).ToList();
            }
            else
            {
                // For an existing role the three branches create only what is missing. A role with
                // no Follower, for example one set up as a fixed or free camera, gets a Follower
                // holding just this FaceDirection, with every other Follower property left at its
                // constructor value.
                if (role.Follower == null)
                {
                    role.Follower = new Follower
                    {
                        FaceDirection = new FaceDirection
                        {
                            Sensitivity = value
                        }
                    };
                }
                else if(role.Follower.FaceDirection == null)
                {
                    role.Follower.FaceDirection = new FaceDirection
                    {
                        Sensitivity = value
                    };
                }
                else
                {
                    role.Follower.FaceDirection.Sensitivity = value;
                }
                // RoleList is replaced by a copy even though only a Role inside it changed. This
                // gives the state a new list reference, so anything comparing lists by reference
                // sees a different list.
                current.RoleList = list.ToList();
            }
            // A new state object is returned, built from current after the edit was applied to it.
            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定の顔向優先度のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">強さ</param>
        /// <returns>変更後のステート</returns>
        private static RoleSettingState ReduceFollowFaceDirectionStrengthChanged(RoleSettingState current, int id, int value)
        {
            // Same find-or-create flow as the sensitivity handler, but it writes
            // FaceDirection.Strength. A FaceDirection created here gets only Strength, so
            // Sensitivity and FrontComposition keep their constructor values until they are
            // edited.
            var list = current.RoleList;
            var role = list.FirstOrDefault(r => r.Id == id);
            if (role == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                var faceDirection = follower.FaceDirection ?? (follower.FaceDirection = new FaceDirection());
                faceDirection.Strength = value;
                list.Add(roleTemp);
                current.RoleList = list.OrderBy(r => r.Id).ToList();
            }
            else
            {
                if (role.Follower == null)
                {
                    role.Follower = new Follower
                    {
                        FaceDirection = new FaceDirection
                        {
                            Strength = value
                        }
                    };
                }
                else if(role.Follower.FaceDirection == null)
                {
                    role.Follower.FaceDirection = new FaceDirection
                    {
                        Strength = value
                    };
                }
                else
                {
                    role.Follower.FaceDirection.Strength = value;
                }
                current.RoleList = list.ToList();
            }
            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定の顔向調整中の構図設定のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">フロントコンポジションの設定値</param>
        /// <returns>変更後のステート</returns>
        private static RoleSettingState ReduceFollowFaceDirectionFrontCompositionChanged(RoleSettingState current, int id, FrontComposition value)
        {
            // Writes FaceDirection.FrontComposition under the same lookup and creation rules. When
            // both Follower and FaceDirection already exist, only this property changes and the
            // sensitivity and strength stay as stored.
            var list = current.RoleList;
            var role = list.FirstOrDefault(r => r.Id == id);
            if (role == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                var faceDirection = follower.FaceDirection ?? (follower.FaceDirection = new FaceDirection());
                faceDirection.FrontComposition = value;
                list.Add(roleTemp);
                current.RoleList = list.OrderBy(r => r.Id).ToList();
            }
            else
            {
                if (role.Follower == null)
                {
                    role.Follower = new Follower
                    {
                        FaceDirection = new FaceDirection
                        {
                            FrontComposition = value
                        }
                    };
                }
                else if(role.Follower.FaceDirection == null)
                {
                    role.Follower.FaceDirection = new FaceDirection
                    {
                        FrontComposition = value
                    };
                }
                else
                {
                    role.Follower.FaceDirection.FrontComposition = value;
                }
                current.RoleList = list.ToList();
            }
            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定の頭-水平のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">水平オフセットの設定値</param>
        /// <returns>変更後のステート</returns>
        private static RoleSettingState ReduceFollowHeadHorizontalOffsetChanged(RoleSettingState current, int id, int value)
        {
            // The horizontal head offset sits directly on Follower, so only one level may need
            // creating. A missing Follower is created holding this offset, and this method sets
            // nothing else on it.
            var list = current.RoleList;
            var role = list.FirstOrDefault(r => r.Id == id);
            if (role == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.HeadHorizontalOffset = value;
                list.Add(roleTemp);
                current.RoleList = list.OrderBy(r => r.Id).ToList();
            }
            else
            {
                if (role.Follower == null)
                {
                    role.Follower = new Follower
                    {
                        HeadHorizontalOffset = value
                    };
                }
                else
                {
                    role.Follower.HeadHorizontalOffset = value;
                }
                current.RoleList = list.ToList();
            }
            return new RoleSettingState(current);
        }

        /// <summary>
        /// フォロワーの設定を初期化する
        /// </summary>
        /// <param name="follower"> 現在のフォロワー設定</param>
        /// <param name="value"> フォロー対象</param>
        private static void InitializeFollowerSettings(Follower follower, FollowTarget value)
        {
            // Resets the settings that depend on the follow target after it changes. Any target
            // other than BasePoint replaces FollowTargetOptions with fresh defaults, which
            // discards an earlier base point, index, exclude flag and group choice. BasePoint
            // keeps the existing options, so a base point already chosen survives the switch.
            if (value != FollowTarget.BasePoint)
            {
                follower.FollowTargetOptions = Follower.GetDefaultValueFollowTargetOptions();
            }

            // All and Group force the zoom mode to ZoomKind.Size, overwriting any zoom chosen
            // before. Every other target leaves Zoom as it was.
            if (value == FollowTarget.All || value == FollowTarget.Group)
            {
                follower.Zoom = ZoomKind.Size;
            }
            
            // Group options exist only while the target is Group: choosing Group installs default
            // group options, and any other target sets Group to null. Traces: BasePoint keeps the
            // options and Zoom and clears Group if options exist. All resets the options, sets
            // Zoom to Size and leaves Group null. Group resets the options, sets Zoom to Size and
            // installs default group options.
            if (value == FollowTarget.Group)
            {
                if (follower.FollowTargetOptions == null)
                {
                    follower.FollowTargetOptions = Follower.GetDefaultValueFollowTargetOptions();
                }
                follower.FollowTargetOptions.Group = Follower.GetDefaultValueGroupOptions();   
            }
            else
            {
                // The null check is needed because BasePoint skips the reset above, so a follower
                // that never had options reaches here with none. Writing Group on it would
                // otherwise throw.
                if (follower.FollowTargetOptions != null)
                {
                    follower.FollowTargetOptions.Group = null;
                }
            }
        }

        /// <summary>
        /// 協調ロール設定のロールセットのステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">ロールセットのID</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceRoleSetChanged(RoleSettingState current, int id)
        {
            // Only RoleSetId changes. RoleList and the editing snapshot are left as they are; the
            // roles themselves are replaced only through ReduceMcoRolesChanged.
            current.RoleSetId = id;

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定のロールセットの各ロール設定を更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="value">ロール設定</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceMcoRolesChanged(RoleSettingState current, List<Role> value)
        {
            // A null list leaves the current roles untouched, while an empty list clears them all.
            // A non-null list is deep copied, so the in-place edits made by the handlers in this
            // class never reach the Role objects the caller passed in.
            if (value != null)
            {
                current.RoleList = DeepCopyRoleList(value);
            }
            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定の編集が開始されたら開始時の情報をステートに登録します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="value">編集中かどうか</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceEditRoleSetSetting(RoleSettingState current, EditState value)
        {
            if (value == EditState.Editing)
            {
                // Entering Editing stores a deep copy of the roles as they are at that moment. The
                // copy is required because every handler here changes Role objects in place; a
                // plain reference would follow the edits and lose the starting values. Other
                // EditState values leave EditingStartSetting unchanged, and entering Editing again
                // overwrites the earlier snapshot.
                current.EditingStartSetting = DeepCopyRoleList(current.RoleList);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定のクリアボタン押下でロール設定を解除した値に更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceRoleDetailClear(RoleSettingState current, int id)
        {
            // Clearing removes the camera's Role object entirely rather than resetting its fields.
            // A later edit for the same id therefore goes through the create-on-miss path and
            // starts from a bare Role. An id with no role changes nothing apart from producing the
            // new state object.
            var list = current.RoleList;
            Role target = list.FirstOrDefault(r => r.Id == id);
            if (target != null)
            {
                // Remove acts on the list the state already holds; the new List is then assigned
                // so RoleList gets a fresh reference.
                list.Remove(target);
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定のロールのステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">ロールの設定</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceRoleDetailRolePostChanged(RoleSettingState current, int id, RolePost value)
        {
            // Switches the camera's post. A camera without a role first gets one carrying this
            // post, so new and existing roles go through the same reset below.
            var list = current.RoleList;
            Role target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                target = new Role
                {
                    Id = id,
                    Post = value
                };
                list.Add(target);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            // All three post settings are cleared first, so a role never keeps settings of a post
            // it no longer has, and the switch then installs defaults only for the chosen post. A
            // post value not listed in the switch leaves all three null. Choosing the same post
            // again still discards its edited settings and reinstalls the defaults.
            target.Free = null;
            target.Fix = null;
            target.Follower = null;

            switch (value)
            {
                case RolePost.Free:
                    target.Free = Free.GetDefaultValue();
                    break;
                case RolePost.Fix:
                    target.Fix = PtzPosition.GetDefaultValue();
                    break;
                case RolePost.Follower:
                    target.Follower = Follower.GetDefaultValue();
                    break;
            }
            // Post is written after the defaults for every role; a role created above already had
            // it set in its initializer.
            target.Post = value;
            current.RoleList = new List<Role>(list);

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 協調ロール設定のロール名のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">ロール名</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceRoleNameChanged(RoleSettingState current, int id, string value)
        {
            // Only Name is written. A camera without a role gets a role holding only its id and
            // name, with no post and no post settings.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                list.Add(new Role
                {
                    Id = id,
                    Name = value
                });
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                target.Name = value;
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// フリーの追従描写速度の調整度合いのステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">調整度合い（null: 「追従に従う」）</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFreeTransferSensitivityChanged(RoleSettingState current, int id, int? value)
        {
            // Degree is nullable, and a null value is stored as given instead of being skipped.
            // Free and TransferSensitivity are created first when missing, so a camera with no
            // Free settings ends up with a Free object holding only this degree.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var free = roleTemp.Free ?? (roleTemp.Free = new Free());
                var sensitivity = free.TransferSensitivity ?? (free.TransferSensitivity = new TransferSensitivity());
                sensitivity.Degree = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Free == null)
                {
                    target.Free = new Free
                    {
                        TransferSensitivity = new TransferSensitivity
                        {
                            Degree = value
                        }
                    };
                }
                else if(target.Free.TransferSensitivity == null)
                {
                    target.Free.TransferSensitivity = new TransferSensitivity
                    {
                        Degree = value
                    };
                }
                else
                {
                    target.Free.TransferSensitivity.Degree = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// フリーの連動先対象サイズの最小値のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">最小値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFreeLinkedTargetSizeRangeMinimumChanged(RoleSettingState current, int id, int value)
        {
            // The minimum is written first, then the maximum is raised if needed, so the range
            // never ends below its start. With Maximum 20, a new minimum of 30 raises Maximum to
            // 30; a new minimum of 10 leaves Maximum at 20.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var free = roleTemp.Free ?? (roleTemp.Free = new Free());
                var range = free.LinkedTargetSizeRange ?? (free.LinkedTargetSizeRange = new Range());
                range.Minimum = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Free == null)
                {
                    // The ?? keeps a range the Free constructor may have made, and creates a Range
                    // only when it did not.
                    target.Free = new Free();
                    var range = target.Free.LinkedTargetSizeRange ?? (target.Free.LinkedTargetSizeRange = new Range());
                    range.Minimum = value;
                }
                else if(target.Free.LinkedTargetSizeRange == null)
                {
                    target.Free.LinkedTargetSizeRange = new Range
                    {
                        Minimum = value
                    };
                }
                else
                {
                    target.Free.LinkedTargetSizeRange.Minimum = value;
                }
                current.RoleList = new List<Role>(list);
            }

            // The clamp runs after both branches, including for a role created by this call, whose
            // Maximum still holds whatever the Range constructor gave it. First cannot fail here,
            // because the role was either found or added above. Free and its range are present on
            // both paths.
            var role = current.RoleList.First(r => r.Id == id);
            var linkedTargetSizeRange = role.Free;
            if (linkedTargetSizeRange.LinkedTargetSizeRange.Maximum < value)
            {
                linkedTargetSizeRange.LinkedTargetSizeRange.Maximum = value;
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// フリーの連動先対象サイズの最大値のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">最大値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFreeLinkedTargetSizeRangeMaximumChanged(RoleSettingState current, int id, int value)
        {
            // Mirrors the minimum handler for the maximum: the maximum is written, then the
            // minimum is lowered when it would exceed it. For example, Minimum 50 with a new
            // maximum of 30 stores Minimum 30.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var free = roleTemp.Free ?? (roleTemp.Free = new Free());
                var range = free.LinkedTargetSizeRange ?? (free.LinkedTargetSizeRange = new Range());
                range.Maximum = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Free == null)
                {
                    target.Free = new Free();
                    var range = target.Free.LinkedTargetSizeRange ?? (target.Free.LinkedTargetSizeRange = new Range());
                    range.Maximum = value;
                }
                else if(target.Free.LinkedTargetSizeRange == null)
                {
                    target.Free.LinkedTargetSizeRange = new Range
                    {
                        Maximum = value
                    };
                }
                else
                {
                    target.Free.LinkedTargetSizeRange.Maximum = value;
                }
                current.RoleList = new List<Role>(list);

                // This adjustment sits inside the branch for an existing role, so a role created
                // by this call keeps the Minimum its Range constructor gave it, whatever the new
                // maximum.
                var linkedTargetSizeRange = current.RoleList.First(r => r.Id == id).Free;
                if (linkedTargetSizeRange.LinkedTargetSizeRange.Minimum > value)
                {
                    linkedTargetSizeRange.LinkedTargetSizeRange.Minimum = value;
                }
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 固定のパンの設定値のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">設定値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFixPanPositionChanged(RoleSettingState current, int id, string value)
        {
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            // The text is parsed as a decimal using the current culture, scaled by 100 and cast to
            // int, which truncates toward zero: "12.345" gives 1234 and "-7.5" gives -750. Null,
            // empty or non-numeric text gives 0. A value whose scaled result lies outside the int
            // range makes the cast throw OverflowException.
            int parsedPanValue = decimal.TryParse(value, out decimal parsed) ? (int)(parsed * 100) : 0;

            // Only Pan is written. On a PtzPosition created here, Tilt and Zoom keep their
            // constructor values, not the ones PtzPosition.GetDefaultValue supplies when the post
            // is switched to Fix.
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var fix = roleTemp.Fix ?? (roleTemp.Fix = new PtzPosition());
                fix.Pan = parsedPanValue;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Fix == null)
                {
                    target.Fix = new PtzPosition
                    {
                        Pan = parsedPanValue
                    };
                }
                else
                {
                    target.Fix.Pan = parsedPanValue;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 固定のチルトの設定値のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">設定値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFixTiltPositionChanged(RoleSettingState current, int id, string value)
        {
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            // Uses the same decimal-times-100 conversion as pan. For example, "0.01" gives 1, and
            // "0.005" gives 0 after truncation.
            int parsedTiltValue = decimal.TryParse(value, out decimal parsed) ? (int)(parsed * 100) : 0;

            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var fix = roleTemp.Fix ?? (roleTemp.Fix = new PtzPosition());
                fix.Tilt = parsedTiltValue;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Fix == null)
                {
                    target.Fix = new PtzPosition
                    {
                        Tilt = parsedTiltValue
                    };
                }
                else
                {
                    target.Fix.Tilt = parsedTiltValue;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 固定のズームの設定値のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">設定値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFixZoomPositionChanged(RoleSettingState current, int id, string value)
        {
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            int parsedZoomValue = decimal.TryParse(value, out decimal parsed) ? (int)(parsed * 100) : 0;

            // Zoom text uses the same conversion, so "3" becomes 300. Each of the three
            // single-axis handlers changes one axis and leaves the other two as stored.
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var fix = roleTemp.Fix ?? (roleTemp.Fix = new PtzPosition());
                fix.Zoom = parsedZoomValue;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Fix == null)
                {
                    target.Fix = new PtzPosition
                    {
                        Zoom = parsedZoomValue
                    };
                }
                else
                {
                    target.Fix.Zoom = parsedZoomValue;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従対象のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">追従対象</param>
        /// <param name="targetSize">ターゲットサイズ</param>
        /// <returns> 変更後のステート</returns>
        private RoleSettingState ReduceFollowTargetChanged(RoleSettingState current, int id, FollowTarget value, int targetSize)
        {
            // The follow target and target size arrive together and are both written before
            // InitializeFollowerSettings runs. That helper reads only the value argument, so it
            // sees the new target whatever the Follower held before. It never touches TargetSize,
            // so the size passed in survives, while Zoom and FollowTargetOptions may be reset by
            // it.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.FollowTarget = value;
                roleTemp.Follower.TargetSize = targetSize;
                InitializeFollowerSettings(roleTemp.Follower, value);
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                // A role without a Follower gets one holding just the target. The same size and
                // reset steps as in the other branches then follow.
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTarget = value
                    };
                    target.Follower.TargetSize = targetSize;
                    InitializeFollowerSettings(target.Follower, value);
                }
                else
                {
                    target.Follower.FollowTarget = value;
                    target.Follower.TargetSize = targetSize;
                    InitializeFollowerSettings(target.Follower, value);
                }

                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従対象基準点のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">基準点</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceBasePointChanged(RoleSettingState current, int id, BasePoint value)
        {
            // The base point lives in FollowTargetOptions, and a missing Follower or options
            // object is created. Unlike a follow-target change, nothing else is reset, so the
            // group options, index and exclude flag stay as they were.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                // Follower is set in the initializer, so the ?? below only decides whether the
                // Follower constructor already supplied an options object.
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                followTargetOptions.BasePoint = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            BasePoint = value
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    followTargetOptions.BasePoint = value;   
                }

                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// メインターゲット以外を追従するかのステートを更新します。
        /// </summary>
        /// <param name="current"> 現在のステート</param>
        /// <param name="id"> カメラID</param>
        /// <param name="value"> メインターゲット以外を追従するか</param>
        /// <returns> 変更後のステート</returns>
        private RoleSettingState ReduceExcludeMainTargetChanged(RoleSettingState current, int id, bool value)
        {
            // Writes FollowTargetOptions.ExcludeMainTarget with the same creation rules as the
            // base point handler. false is stored the same way as true; it does not remove the
            // options object.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                followTargetOptions.ExcludeMainTarget = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            ExcludeMainTarget = value
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    followTargetOptions.ExcludeMainTarget = value;
                }

                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 相対順位のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">相対順位</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceRelativeOrderChanged(RoleSettingState current, int id, int value)
        {
            // The relative order is stored as FollowTargetOptions.Index and written as given, with
            // no range check.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                followTargetOptions.Index = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            Index = value
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    followTargetOptions.Index = value;
                }

                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従ズームのステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">ズーム設定</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFollowZoomChanged(RoleSettingState current, int id, ZoomKind value)
        {
            // Sets the follower's zoom mode directly. A later follow-target change to All or Group
            // overwrites it with ZoomKind.Size, so this choice lasts only until such a change.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.Zoom = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        Zoom = value
                    };
                }
                else
                {
                    target.Follower.Zoom = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従対象サイズのステートを更新します。
        /// </summary>
        /// <param name="current"> 現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">対象サイズのパーセント</param>
        /// <returns> 変更後のステート</returns>
        private RoleSettingState ReduceFollowTargetSizeChanged(RoleSettingState current, int id, int value)
        {
            // Stores the target size percentage as given, with no clamping. Follow-target changes
            // and close-up changes also overwrite this same TargetSize with the size they carry.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.TargetSize = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        TargetSize = value
                    };
                }
                else
                {
                    target.Follower.TargetSize = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従構図比のステートを更新します
        /// </summary>
        /// <param name="current"> 現在のステート</param>
        /// <param name="id"> カメラID</param>
        /// <param name="value"> 構図比</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFollowCompositionChanged(RoleSettingState current, int id, FollowerComposition value)
        {
            // Writes Follower.Composition; a missing Follower is created holding only the
            // composition, with its other settings at constructor values.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.Composition = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        Composition = value
                    };
                }
                else
                {
                    target.Follower.Composition = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従頭-垂直オフセットのステートを更新します
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">頭-垂直オフセットの設定値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFollowHeadVerticalOffsetChanged(RoleSettingState current, int id, HeadVerticalOffset value)
        {
            // The vertical head offset is a value of its own type, unlike the int horizontal
            // offset. It is written straight onto Follower, and a Follower is created first when
            // missing.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.HeadVerticalOffset = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        HeadVerticalOffset = value
                    };
                }
                else
                {
                    target.Follower.HeadVerticalOffset = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従トラッキング感度のステートを更新します
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">感度</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFollowTrackingSensitivityChanged(RoleSettingState current, int id, Sensitivity value)
        {
            // Writes Follower.TrackingSensitivity. This is separate from the face-direction
            // sensitivity, which lives on FaceDirection.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.TrackingSensitivity = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        TrackingSensitivity = value
                    };
                }
                else
                {
                    target.Follower.TrackingSensitivity = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従対象サイズの範囲のステートを更新し、最小値が最大値を超えないよう調整します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="maxValue">最大値</param>
        /// <param name="minValue">最小値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFollowTargetSizeRangeChanged(RoleSettingState current, int id, int maxValue, int minValue)
        {
            // Unlike the other follower handlers, this one never creates anything. If there is no
            // role, no Follower or no TargetSizeRange, or both bounds already equal the requested
            // ones, it returns the incoming state object itself instead of a new one.
            var target = current.RoleList.FirstOrDefault(r => r.Id == id);
            if (target?.Follower?.TargetSizeRange is null ||
                (target.Follower.TargetSizeRange.Maximum == maxValue && target.Follower.TargetSizeRange.Minimum == minValue))
            {
                return current;
            }

            var list = current.RoleList;
            var max = maxValue;
            var min = minValue;
            // Both bounds are written, then the minimum is clamped down to the maximum. Max 40
            // with min 60 stores 40 and 40; max 80 with min 20 stores 80 and 20. The maximum is
            // never adjusted, so it wins any conflict.
            target.Follower.TargetSizeRange.Maximum = max;
            target.Follower.TargetSizeRange.Minimum = min;
            current.RoleList = new List<Role>(list);

            // The role is looked up again in the new list. New List copies references, so this is
            // the same Role object as target, and the clamp changes the stored range.
            var role = current.RoleList.First(r => r.Id == id);
            var followdata = role.Follower;
            if (followdata.TargetSizeRange.Minimum > max)
            {
                followdata.TargetSizeRange.Minimum = max;
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従クローズアップするかのステートを更新します
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id"> カメラID</param>
        /// <param name="value"> クローズアップ有効化フラグ</param>
        /// <param name="targetSize">ターゲットサイズ</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceFollowerCloseUpFollowingChanged(RoleSettingState current, int id, bool value, int targetSize)
        {
            // Close-up toggling also carries a target size, and both are written in every branch,
            // so TargetSize changes even when the enabled flag does not. A missing CloseUp object
            // is created when needed.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var closeUp = follower.CloseUp ?? (follower.CloseUp = new CloseUp());
                closeUp.Enabled = value;
                roleTemp.Follower.TargetSize = targetSize;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        CloseUp = new CloseUp
                        {
                            Enabled = value
                        },
                        TargetSize = targetSize
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var closeUp = follower.CloseUp ?? (follower.CloseUp = new CloseUp());
                    closeUp.Enabled = value;

                    target.Follower.TargetSize = targetSize;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従タリー時のロック挙動選択のステートを更新します
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">タリーロックの挙動選択</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceRoleTallyLockModeChanged(RoleSettingState current, int id, TallyLockMode? value)
        {
            // TallyLockMode is nullable and null is stored as given, so clearing the choice keeps
            // the Follower and only empties this property.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var follower = roleTemp.Follower ?? (roleTemp.Follower = new Follower());
                follower.TallyLockMode = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        TallyLockMode = value
                    };
                }
                else
                {
                    target.Follower.TallyLockMode = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従グループ構図 型のステートを更新します。
        /// </summary>
        /// <param name="current"> 現在のステート</param>
        /// <param name="id"> カメラID</param>
        /// <param name="value"> グループ型</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceGroupTypeChanged(RoleSettingState current, int id, GroupType value)
        {
            // The group type sits three levels down: Follower, FollowTargetOptions, then Group.
            // Each level is created only when absent, so setting the type leaves the existing
            // start and end points alone. InitializeFollowerSettings sets Group to null whenever
            // the follow target becomes anything but Group, which discards values set here.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOption = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                var group = followTargetOption.Group ?? (followTargetOption.Group = new GroupOptions());
                group.Type = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            Group = new GroupOptions
                            {
                                Type = value
                            }
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOption = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    var group = followTargetOption.Group ?? (followTargetOption.Group = new GroupOptions());
                    group.Type = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従グループ構図 起点のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">グループの起点</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceGroupStartBaseChanged(RoleSettingState current, int id, GroupBasePoint value)
        {
            // The start point's base sits four levels down, and any missing level is created. Only
            // Base is written, so an Index already on the start point is kept.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                var startPoint = group.StartPoint ?? (group.StartPoint = new GroupPoint());
                startPoint.Base = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            Group = new GroupOptions
                            {
                                StartPoint = new GroupPoint
                                {
                                    Base = value
                                }
                            }
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                    var startPoint = group.StartPoint ?? (group.StartPoint = new GroupPoint());
                    startPoint.Base = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従グループ構図 起点の相対順位のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">グループの起点の相対順位</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceGroupStartIndexChanged(RoleSettingState current, int id, int value)
        {
            // Writes StartPoint.Index under the same creation chain as the start base. The value
            // is stored as given, and Base is left untouched.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                var startPoint = group.StartPoint ?? (group.StartPoint = new GroupPoint());
                startPoint.Index = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            Group = new GroupOptions
                            {
                                StartPoint = new GroupPoint
                                {
                                    Index = value
                                }
                            }
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                    var startPoint = group.StartPoint ?? (group.StartPoint = new GroupPoint());
                    startPoint.Index = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従グループ構図 終点の起点のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">グループの終点の起点</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceGroupEndBaseChanged(RoleSettingState current, int id, GroupBasePoint value)
        {
            // Mirrors the start handlers on EndPoint. The start and end points are separate
            // GroupPoint objects, so editing one never changes the other.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                var endPoint = group.EndPoint ?? (group.EndPoint = new GroupPoint());
                endPoint.Base = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            Group = new GroupOptions
                            {
                                EndPoint = new GroupPoint
                                {
                                    Base = value
                                }
                            }
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                    var endPoint = group.EndPoint ?? (group.EndPoint = new GroupPoint());
                    endPoint.Base = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 追従グループ構図 終点の相対順位のステートを更新します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="value">グループの終点の相対順位</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReduceGroupEndIndexChanged(RoleSettingState current, int id, int value)
        {
            // Writes EndPoint.Index, creating Follower, options, Group and EndPoint as needed, and
            // leaves EndPoint.Base as stored.
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                var roleTemp = new Role { Id = id, Follower = new Follower() };
                var follower = roleTemp.Follower;
                var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                var endPoint = group.EndPoint ?? (group.EndPoint = new GroupPoint());
                endPoint.Index = value;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if(target.Follower == null)
                {
                    target.Follower = new Follower
                    {
                        FollowTargetOptions = new FollowTargetOptions
                        {
                            Group = new GroupOptions
                            {
                                EndPoint = new GroupPoint
                                {
                                    Index = value
                                }
                            }
                        }
                    };
                }
                else
                {
                    var follower = target.Follower;
                    var followTargetOptions = follower.FollowTargetOptions ?? (follower.FollowTargetOptions = new FollowTargetOptions());
                    var group = followTargetOptions.Group ?? (followTargetOptions.Group = new GroupOptions());
                    var endPoint = group.EndPoint ?? (group.EndPoint = new GroupPoint());
                    endPoint.Index = value;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// 固定のPTZ値設定中スライダー操作時のステート更新処理です。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">カメラID</param>
        /// <param name="panValue">パンの設定値</param>
        /// <param name="tiltValue">チルトの設定値</param>
        /// <param name="zoomValue">ズームの設定値</param>
        /// <returns>変更後のステート</returns>
        private RoleSettingState ReducePtzSettingUpdateProc(RoleSettingState current, int id, string panValue, string tiltValue, string zoomValue)
        {
            var list = current.RoleList;
            var target = list.FirstOrDefault(r => r.Id == id);

            // Each axis is converted on its own with the decimal-times-100 rule, so one unreadable
            // value becomes 0 without affecting the others. For example, "10.5", "-3" and "" give
            // Pan 1050, Tilt -300 and Zoom 0.
            int parsedPanValue = decimal.TryParse(panValue, out decimal parsedPan) ? (int)(parsedPan * 100) : 0;
            int parsedTiltValue = decimal.TryParse(tiltValue, out decimal parsedTilt) ? (int)(parsedTilt * 100) : 0;
            int parsedZoomValue = decimal.TryParse(zoomValue, out decimal parsedZoom) ? (int)(parsedZoom * 100) : 0;

            // All three axes are overwritten together, unlike the single-axis handlers, so a new
            // PtzPosition here has every axis set from the input rather than from its constructor.
            if (target == null)
            {
                var roleTemp = new Role { Id = id };
                var fix = roleTemp.Fix ?? (roleTemp.Fix = new PtzPosition());
                fix.Pan = parsedPanValue;
                fix.Tilt = parsedTiltValue;
                fix.Zoom = parsedZoomValue;
                list.Add(roleTemp);
                current.RoleList = new List<Role>(list.OrderBy(r => r.Id));
            }
            else
            {
                if (target.Fix == null)
                {
                    target.Fix = new PtzPosition
                    {
                        Pan = parsedPanValue,
                        Tilt = parsedTiltValue,
                        Zoom = parsedZoomValue
                    };
                }
                else
                {
                    target.Fix.Pan = parsedPanValue;
                    target.Fix.Tilt = parsedTiltValue;
                    target.Fix.Zoom = parsedZoomValue;
                }
                current.RoleList = new List<Role>(list);
            }

            return new RoleSettingState(current);
        }

        /// <summary>
        /// ロールリストのディープコピー
        /// ロールリストのnullの場合は空のリストを返す
        /// </summary>
        /// <param name="src">コピーするロールリストのソース</param>
        /// <returns>ロールリストのディープコピー</returns>
        private List<Role> DeepCopyRoleList(List<Role> src)
        {
            // The value DeepCopy returns is used unless it is null, in which case a new empty list
            // takes its place. So RoleList and EditingStartSetting never become null through this
            // helper.
            return CopyUtils.DeepCopy(src) ?? new List<Role>();
        }
    }
}
