/*
 * Turns each incoming action into a new role-set settings state. A single shared instance matches
 * on the action's type and hands the current state to one private reduce method. Each reduce
 * method edits the role sets held by the current state in place, usually assigns a new list
 * instance, and returns a new state built from the current one. Relationship and role-diagram
 * edits create a role set when its ID is missing and remove it once both of its diagrams are
 * empty. Switching to the editing state keeps a copy of the list as it stood when editing began.
 */
using System.Collections.Generic;
using System.Linq;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.ViewModels;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// ロールセット設定画面用リデューサ。
    /// </summary>
    public class RoleSetSettingReducer
    {
        /// <summary>
        /// シングルトンインスタンス。
        /// </summary>
        public static RoleSetSettingReducer Instance { get; } = new RoleSetSettingReducer();

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        private RoleSetSettingReducer() { }

        /// <summary>
        /// ロールセット設定画面用リデューサメソッド。
        /// </summary>
        /// <param name="current">変更前のステート。</param>
        /// <param name="action">アクション。</param>
        /// <returns>変更後のステート。</returns>
        public RoleSetSettingState ReduceRoleSetSetting(RoleSetSettingState current, IAction action)
        {
            // The first matching action type wins; any other action still produces a new state
            // object built from the current one, with no data changed.
            return action switch
            {
                ApplyRoleSetSettingRequestedAction => ReduceApplyRoleSetSettingRequest(current),
                McoRoleSetsChangedAction mcoRoleSetsChanged => ReduceMcoRoleSetsChanged(current, mcoRoleSetsChanged.RoleSetList),
                RoleSetSettingEditingStateChangedAction editingStateChanged => ReduceEditRoleSetSetting(current, editingStateChanged.Value),
                RelationshipDiagramChangedAction relationshipDiagramChanged => ReduceRelationshipDiagramChanged(current, relationshipDiagramChanged.RoleSetId, relationshipDiagramChanged.VirtualCameraId, relationshipDiagramChanged.RoleId),
                RoleDiagramChangedActions roleDiagramChanged => ReduceRoleDiagramChanged(current, roleDiagramChanged.RoleSetId, roleDiagramChanged.Leader, roleDiagramChanged.Follower),
                VirtualCameraDetailClearButtonClickedAction virtualCameraDetailClearClicked => ReduceVirtualCameraDetailClear(current, virtualCameraDetailClearClicked.Id, virtualCameraDetailClearClicked.RoleSetId),
                RoleDetailClearClickedAction roleDetailClearClicked => ReduceRoleDetailClear(current, roleDetailClearClicked.Id),
                RoleDetailRolePostChangedActions roleDetailRoleChanged => ReduceRolePost(current, roleDetailRoleChanged.Id, roleDetailRoleChanged.Leader),
                RoleSetNameChangedAction roleSetNameChanged => ReduceRoleSetNameChanged(current, roleSetNameChanged.RoleSetId, roleSetNameChanged.RoleSetName),
                _ => new RoleSetSettingState(current)
            };
        }

        /// <summary>
        /// ロールセット設定の適用リクエストをリデュースします。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceApplyRoleSetSettingRequest(RoleSetSettingState current)
        {
            // The counter rises on every apply request, so each request gives a different value.
            // At int.MaxValue it wraps to 1 instead of overflowing, so 2147483647 becomes 1 and
            // the value never returns to 0.
            current.ApplyRequest = current.ApplyRequest >= int.MaxValue ? 1 : current.ApplyRequest + 1;
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// MCOロールセットが変更された時のリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="value">新しいロールセットのリスト。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceMcoRoleSetsChanged(RoleSetSettingState current, List<RoleSet>? value)
        {
            // A null list from the action leaves the state's list as it was; only the state object
            // is renewed.
            if (value != null)
            {
                current.RoleSetList = DeepCopyRoleSetList(value);
            }
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// ロールセット設定の編集状態が変更された時のリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="value">新しい編集状態。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceEditRoleSetSetting(RoleSetSettingState current, EditState value)
        {
            // Only the switch into Editing takes a snapshot; any other edit state keeps the
            // earlier EditingStartSetting.
            current.EditState = value;
            if (value == EditState.Editing)
            {
                current.EditingStartSetting = DeepCopyRoleSetList(current.RoleSetList);
            }
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// リレーション図が変更された時のリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="roleSetId">ロールセットID。</param>
        /// <param name="virtualCameraId">仮想カメラID。</param>
        /// <param name="roleId">ロールID</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceRelationshipDiagramChanged(RoleSetSettingState current, int roleSetId, int virtualCameraId, int roleId)
        {
            // The role set found below is edited in place through this list; a new list is
            // assigned to the state only at the end.
            var list = current.RoleSetList;
            var roleSet = list.FirstOrDefault(rs => rs.Id == roleSetId);
            // When no role set has this ID, one is created only if both the camera and role IDs
            // are positive, so a clearing edit with a 0 ID changes nothing.
            if (roleSet == null)
            {
                if (virtualCameraId > 0 && roleId > 0)
                {
                    // roleSetがnullの場合、リスト内にroleSetIdのデータが存在しない。
                    // リスト末尾にroleSetIdのデータを追加する。
                    list ??= []; // リストがnullであれば空リストを生成して代入。
                    // New role sets are appended with an empty name and a single camera-to-role
                    // link.
                    list.Add(new RoleSet
                    {
                        Id = roleSetId,
                        Name = string.Empty,
                        RelationshipsDiagram = { new Relationship { VirtualCameraId = virtualCameraId, RoleId = roleId } }
                    });
                }
            }
            else if (roleSet != null)
            {
                // RelationshipsDiagramの更新
                var relationshipsDiagram = roleSet.RelationshipsDiagram;
                // Every existing link for this camera takes the new role ID, including 0, which
                // marks the link for removal below.
                foreach (var relation in relationshipsDiagram)
                {
                    if (relation.VirtualCameraId == virtualCameraId)
                    {
                        relation.RoleId = roleId;
                    }
                }

                // A camera with no link yet gets one only for a positive role ID. For example,
                // camera 3 with role 2 appends {3, 2} when no link for camera 3 exists.
                if (!relationshipsDiagram.Any(rd => rd.VirtualCameraId == virtualCameraId) && roleId > 0)
                {  // 全てのRelationshipのVirtualCameraIdがvirtualCameraIdと一致しない（=紐付けしているVirtualCameraが無い）
                    relationshipsDiagram.Add(new Relationship { VirtualCameraId = virtualCameraId, RoleId = roleId });
                }

                // VirtualCameraId順にOrderBy。かつ、VirtualCameraIdまたはRoleIdが0のデータを削除する
                roleSet.RelationshipsDiagram =
                    relationshipsDiagram.OrderBy(rd => rd.VirtualCameraId).ToList();
                // After sorting by camera ID, links with a 0 camera or role ID are dropped. The
                // query is materialised with ToList first, so the list is not changed while it is
                // being enumerated.
                roleSet.RelationshipsDiagram.Where(rd => rd.VirtualCameraId == 0 | rd.RoleId == 0)
                    .ToList()
                    .ForEach(rd => roleSet.RelationshipsDiagram.Remove(rd));

                // RelationshipsDiagramとRoleDiagramが両方対応していない場合は、膨張するので削除
                if (roleSet.RelationshipsDiagram.Count == 0 && roleSet.RoleDiagram.Count == 0)
                {
                    // A role set left with no links and no role groups is removed from the list
                    // entirely, so clearing its last entry drops the whole set.
                    list.Remove(roleSet);
                }
            }

            // Assigning a new list instance changes the state's list reference, even though the
            // role sets inside are the same objects edited above.
            current.RoleSetList = new List<RoleSet>(list);  // Stateに代入
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// ロールの割り当て図が変更されたリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="roleSetId">ロールセットID。</param>
        /// <param name="leader">リーダーのID。</param>
        /// <param name="follower">フォロワーのID。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceRoleDiagramChanged(RoleSetSettingState current, int roleSetId, int leader, int follower)
        {
            var list = current.RoleSetList;
            // A null list is accepted here and treated as having no matching role set.
            var roleSet = list?.FirstOrDefault(rs => rs.Id == roleSetId);
            if (roleSet == null)
            {
                // As with relationships, a missing set is created only when both leader and
                // follower are positive.
                if (leader > 0 && follower > 0)
                {
                    // roleSetがnullの場合、リスト内にroleSetIdのデータが存在しない。
                    // リスト末尾にroleSetIdのデータを追加する。
                    list ??= new List<RoleSet>();
                    list.Add(new RoleSet
                    {
                        Id = roleSetId,
                        Name = string.Empty,
                        RoleDiagram = { new RoleGroup { Leader = leader, Follower = { follower } } }
                    });
                }
            }
            else
            {
                // RoleDiagramの更新
                var roleDiagram = roleSet.RoleDiagram;
                // Each group first loses this follower, then the group whose leader matches gains
                // it, so the follower moves between leaders. A non-positive leader only removes it
                // everywhere. Example: groups {1:[4]} and {2:[5]} with leader 2 and follower 4
                // become {1:[]} and {2:[4,5]}.
                foreach (var rel in roleDiagram)
                {
                    // 入れ替えせずに編集したケースを判定
                    if (rel.Follower?.Contains(follower) ?? false)
                    {
                        // The follower is removed from every group that holds it, including the
                        // target group, so the add below never leaves a duplicate.
                        rel.Follower.Remove(follower); // 編集経路が入れ替えでない場合は、Followerを削除
                    }
                    if (rel.Leader == leader && leader > 0)
                    {
                        (rel.Follower ?? (rel.Follower = [])).Add(follower); // リスト追加
                    }

                    // Followers are kept in ascending order in every group, whether or not that
                    // group changed.
                    rel.Follower?.Sort(); // いずれの場合もソートする
                }

                // If no group has this leader yet, a new group holding only this follower is
                // appended; the loop above has already removed the follower from any other group.
                if (!roleDiagram.Any(rd => rd.Leader == leader) && leader > 0)
                {  // 全てのLeaderがleaderと一致しない（=該当するRoleGroupが無い）
                    roleDiagram.Add(new RoleGroup { Leader = leader, Follower = { follower } });
                }

                // Leader順にOrderBy
                roleSet.RoleDiagram = roleDiagram.OrderBy(rd => rd.Leader).ToList();
                // Followerが空のRoleGroupはroleDiagramから削除する
                roleSet.RoleDiagram.Where(rd => rd.Follower.Count == 0)
                    .ToList()
                    .ForEach(rd => roleSet.RoleDiagram.Remove(rd));
                // RelationshipsDiagramとRoleDiagramが両方対応していない場合は、膨張するので削除
                if (roleSet.RelationshipsDiagram.Count == 0 && roleSet.RoleDiagram.Count == 0)
                {
                    // Groups emptied by the move are dropped, so group 1 in the example
                    // disappears. A set left with neither groups nor links is then removed from
                    // the list.
                    list.Remove(roleSet);
                }
            }

            // A new list instance marks the change, as in the relationship path.
            current.RoleSetList = new List<RoleSet>(list);  // Stateに代入
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// 仮想カメラ詳細消去ボタンクリック時のリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="id">仮想カメラのID。</param>
        /// <param name="roleSetId">ロールセットID。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceVirtualCameraDetailClear(RoleSetSettingState current, int id, int roleSetId)
        {
            // Only the role set with the given ID is touched; if no set has that ID, the state is
            // renewed with the list unchanged.
            var list = current.RoleSetList;
            var roleSet = list.FirstOrDefault(rs => rs.Id == roleSetId);
            if (roleSet != null)
            {
                // The new list is assigned before the removal, but it holds the same RoleSet
                // objects, so the removal below still shows through it.
                current.RoleSetList = new List<RoleSet>(list);  // Stateに代入
                // The matching links are copied with ToList before removal, so every link for this
                // camera goes, not only the first.
                foreach (var rel in roleSet.RelationshipsDiagram.Where(rd => rd.VirtualCameraId == id).ToList())
                {
                    roleSet.RelationshipsDiagram.Remove(rel);
                }
            }
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// ロール詳細消去ボタンクリック時のリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="id">消去するロールのID。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceRoleDetailClear(RoleSetSettingState current, int id)
        {
            // Clearing a role sweeps every role set. It removes links that use the role, groups
            // the role leads, and the role's place in any follower list.
            var list = current.RoleSetList;

            // 消去対象のロールが、存在する仮想カメラの役割を持つRoleSetのリストを生成
            var targetRelationshipsDiagrams = list.Where(rs => rs.RelationshipsDiagram != null && rs.RelationshipsDiagram.Any(rd => rd.RoleId == id)).ToList();
            // Each removal step materialises its matches with ToList before removing; the Count
            // checks only skip the work when nothing matches.
            if (targetRelationshipsDiagrams.Count > 0)
            {
                // RoleIdが一致する仮想カメラのid（=消去されるロールのid）が存在するRelationshipsDiagramをすべて消去
                targetRelationshipsDiagrams.ForEach(rs => rs.RelationshipsDiagram.Where(rd => rd.RoleId == id).ToList().ForEach(rd => rs.RelationshipsDiagram.Remove(rd)));
            }

            // 消去対象のロールが、リーダーの役割を持つRoleSetのリストを生成
            var targetRoleDiagramsAsLeader = list.Where(rs => rs.RoleDiagram != null && rs.RoleDiagram.Any(rd => rd.Leader == id)).ToList();
            if (targetRoleDiagramsAsLeader.Count > 0)
            {
                // Leaderが一致するロールのid（=消去されるロールのid）が存在するRoleDiagramをすべて消去
                targetRoleDiagramsAsLeader.ForEach(rs => rs.RoleDiagram.Where(rd => rd.Leader == id).ToList().ForEach(rd => rs.RoleDiagram.Remove(rd)));
            }

            // 消去対象のロールが、フォロワーの役割を持つRoleSetのリストを生成
            var targetRoleDiagramsAsFollower = list.Where(rs => rs.RoleDiagram != null && rs.RoleDiagram.Any(rd => rd.Follower.Contains(id))).ToList();
            // The ID is removed from every follower list of a matching set. Groups that end with
            // no followers, and sets with nothing left, stay in the list on this path.
            if (targetRoleDiagramsAsFollower.Count > 0)
            {
                // RoleDiagramのFollowerからid（=消去されるロールのid）を削除
                targetRoleDiagramsAsFollower.ForEach(rs => rs.RoleDiagram.ForEach(rd => rd.Follower.Remove(id)));
            }

            current.RoleSetList = new List<RoleSet>(list); //Stateに代入
            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// ロールポスト（役割の割り当て）が変更された時のリデュース処理。
        /// </summary>
        /// <param name="current">現在のステート。</param>
        /// <param name="roleId">ロールID。</param>
        /// <param name="leader">リーダーのID。</param>
        /// <returns>変更後のステート。</returns>
        private RoleSetSettingState ReduceRolePost(RoleSetSettingState current, int roleId, int leader)
        {
            // RoleConflict Active時に、post操作を完了、取り消しできない問題
            // リーダーが指定されている場合のみ処理
            if (leader > 0)
            {
                // リーダー変更
                // 50個分ループ
                foreach (var roleSetId in Enumerable.Range(1, 50))
                {
                    // roleSetIdでリーダーのintを取得
                    if (RoleUtils.GetLeader(roleId, current.RoleSetList, roleSetId) < 1)
                    {
                        // リーダーが未設定ならRoleDiagramChangedで設定する
                        ReduceRoleDiagramChanged(current, roleSetId, leader, roleId);
                    }
                }
            }
            // When the leader is positive, role set IDs 1 to 50 are scanned. For each set where
            // RoleUtils.GetLeader returns below 1 for this role, ReduceRoleDiagramChanged is
            // called; its returned state is discarded, but its edits land in current.RoleSetList.
            // A leader of 0 or below skips the scan.
            return new RoleSetSettingState(current);
        }


        /// <summary>
        /// ロールセット名変更のリデュース処理
        /// - IDが一致するロールセットが存在する場合、Nameを更新する。
        /// - 存在しない場合、新たにロールセットを追加する。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="roleSetId">ロールセットID</param>
        /// <param name="roleSetName">新しいロールセット名</param>
        /// <returns>処理後のステート</returns>
        private RoleSetSettingState ReduceRoleSetNameChanged(RoleSetSettingState current, int roleSetId, string roleSetName)
        {
            // 無効IDは何もしない
            if (roleSetId <= 0)
            {
                return new RoleSetSettingState(current);
            }

            // A null list is replaced by a new empty one, so the add below always has a list to
            // work on.
            var list = current.RoleSetList ?? new List<RoleSet>();

            var roleSet = list.FirstOrDefault(rs => rs.Id == roleSetId);
            if (roleSet == null)
            {
                // 存在しない場合は新規追加
                var newRoleSet = new RoleSet
                {
                    Id = roleSetId,
                    Name = roleSetName
                };
                // A new set gets only its ID and name, with no links or role groups yet.
                list.Add(newRoleSet);
                // After an add the list is re-sorted by ID, so adding ID 2 to [1, 3] gives [1, 2,
                // 3]. The diagram edits append without sorting.
                current.RoleSetList = new List<RoleSet>(list.OrderBy(rs => rs.Id));
            }
            else
            {
                // An unchanged name returns early without assigning a new list, so the list
                // reference stays the same.
                if (roleSet.Name == roleSetName)
                {
                    return new RoleSetSettingState(current);
                }
                roleSet.Name = roleSetName;
                // The rename is made on the RoleSet in place, and the new list instance marks the
                // change.
                current.RoleSetList = new List<RoleSet>(list);
            }

            return new RoleSetSettingState(current);
        }

        /// <summary>
        /// ロールセットのディープコピーを生成する。
        /// </summary>
        /// <param name="src">コピー元のロールセットリスト。</param>
        /// <returns>コピーされたロールセットリスト。</returns>
        private List<RoleSet> DeepCopyRoleSetList(List<RoleSet> src)
        {
            // A null result from CopyUtils.DeepCopy is replaced by an empty list, so callers never
            // receive null.
            return CopyUtils.DeepCopy(src) ?? [];
        }
    }
}
