/*
 * Keeps six virtual-camera rows in step with a Redux store and turns button clicks into dispatched
 * actions. The constructor builds the rows, each with a 51-entry role list, then subscribes to the
 * store several times. Each subscription compares an anonymous-type key of state fields and runs
 * its update method only when that key changes. The update methods mostly write to rows and
 * bindable properties only when the value differs, and the commands read the role set id from the
 * store at click time. Edit state decides which controls and commands are usable.
 */
using Prism.Commands;
using Prism.Mvvm;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using Redux;
using System;
using System.Windows;
using System.Reactive.Linq;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace RoleSettingApp.ViewModels
{
    public class VirtualCameraSettingsViewModel : BindableBase
    {
        /// <summary>
        /// Single source of state: every subscription reads from it and every command dispatches
        /// into it, so the view model never edits state lists directly.
        /// </summary>
        private readonly IStore<State> _store;
        private bool _canStart;
        private bool _canSelect = true;
        private bool _canDetailChange = true;
        /// <summary>
        /// Built once in the constructor with six rows; later updates change row properties in
        /// place rather than replacing rows, so bindings and SelectedVirtualCamera keep pointing at
        /// the same objects.
        /// </summary>
        private ObservableCollection<ObservableVirtualCamera> _virtualCameraList = new ObservableCollection<ObservableVirtualCamera>();
        private string _virtualCameraCount;
        private string _roleSetName;
        private ObservableVirtualCamera _selectedVirtualCamera;
        private DelegateCommand _onStartButtonClicked;
        private DelegateCommand _onCleartButtonClicked;
        private DelegateCommand<RoutedEventArgs> _onRoleSetNameChanged;

        public VirtualCameraSettingsViewModel(IStore<State> store)
        {
            _store = store;

            // 仮想カメラリストの作成
            for (int virtualCameraId = 1; virtualCameraId <= 6; virtualCameraId++)
            {
                // Role ids 0 through 50 inclusive (Range(0, 51) gives 51 entries); names and posts
                // start null and are filled in by UpdateRoleComboList once a role list arrives.
                var roleList = new ObservableCollection<ObservableRelationshipDiagram>(
                    Enumerable.Range(0, 51).Select(i =>
                        new ObservableRelationshipDiagram() {
                            Value = i,
                            VirtualCameraId = virtualCameraId
                        }));

                // Value and CameraId are both the loop index, so row n has id n for n from 1 to 6,
                // and lookups by CameraId against store lists rely on that numbering.
                VirtualCameraList.Add(
                    new ObservableVirtualCamera(_store) {
                        Value = virtualCameraId,
                        CameraId = virtualCameraId,
                        RoleList = roleList
                    });
            }
            // Counts rows whose CameraName is non-empty against the row count, for example "(2/6)"
            // when two of six rows are named; later updates recompute it from the store list
            // instead.
            VirtualCameraCount = $"({VirtualCameraList.Where(vc => !string.IsNullOrEmpty(vc.CameraName)).Count()}/{VirtualCameraList.Count})";

            // ストアの変更を購読
            _store
                .DistinctUntilChanged(state => new { state.RoleSetSettingState.EditState })
                .Subscribe(state =>
                {
                    EditModeChanged(state.RoleSetSettingState.EditState);
                });

            // Anonymous-type keys compare member by member with Equals, so list members only count
            // as changed when the store holds a new list instance; changing an existing list in
            // place would not trigger this refresh.
            _store
                .DistinctUntilChanged(state =>
                    new {
                        state.RoleSettingState.RoleList,
                        state.VirtualCameraSettingState.RoleSetId,
                        state.RoleSetSettingState.RoleSetList,
                        state.VirtualCameraSettingState.VirtualCameraList,
                        state.DeviceState.Cameras,
                        state.ApplicationState.SystemConnection.Address,
                        state.McoState.Status }
                ).Subscribe(state =>
                {
                    UpdateVirtualCameraList(
                        state.RoleSettingState.RoleList,
                        state.RoleSetSettingState.RoleSetList,
                        state.VirtualCameraSettingState.RoleSetId,
                        state.VirtualCameraSettingState.VirtualCameraList,
                        state.DeviceState.Cameras,
                        state.RoleSetSettingState.EditState,
                        state.ApplicationState.SystemConnection,
                        state.McoState.Status);
                });

            _store
                .DistinctUntilChanged(state => new { state.VirtualCameraSettingState.ChangedCameraName })
                .Subscribe(state =>
                {
                    // Item1 is matched against CameraId and Item2 is the new name; when no row has
                    // that id, SingleOrDefault yields null and UpdateCameraName does nothing.
                    UpdateCameraName(VirtualCameraList.SingleOrDefault(vc => vc.CameraId == state.VirtualCameraSettingState.ChangedCameraName.Item1), state.VirtualCameraSettingState.ChangedCameraName.Item2);
                });

            _store
                .DistinctUntilChanged(state => new { state.RoleSettingState.RoleList })
                .Subscribe(state =>
                {
                    UpdateAllRoleComboList(state.RoleSettingState.RoleList, state.VirtualCameraSettingState.RoleSetId, state.RoleSetSettingState.RoleSetList);
                });

            // Reacts to the role set id held in VirtualCameraSettingState, while the commands and
            // the role set name use the id in RoleSettingState.
            _store
                .DistinctUntilChanged(state => new { state.VirtualCameraSettingState.RoleSetId })
                .Subscribe(state =>
                {
                    UpdateAllCurrentRoleId(state.VirtualCameraSettingState.RoleSetId, state.RoleSetSettingState.RoleSetList);
                });

            // EditState is part of the key, so a change of edit state alone also re-evaluates
            // CanStart, even though only Status decides its value.
            _store
                .DistinctUntilChanged(state => new { state.McoState.Status, state.RoleSetSettingState.EditState })
                .Subscribe(state =>
                {
                    UpdateStartButtonEnabled(state.McoState.Status);
                });

            _store
                .DistinctUntilChanged(state => new { state.RoleSetSettingState.EditState })
                .Subscribe(state =>
                {
                    UpdateClearButtonEnabled(state.RoleSetSettingState.EditState);
                });

            // An unknown id or a missing name gives an empty RoleSetName, as handled in
            // UpdateRoleSetName.
            _store
                .DistinctUntilChanged(state => new { state.RoleSettingState.RoleSetId, state.RoleSetSettingState.RoleSetList })
                .Subscribe(state =>
                {
                    UpdateRoleSetName(state.RoleSetSettingState.RoleSetList, state.RoleSettingState.RoleSetId);
                });
        }

        /// <summary>
        /// 仮想カメラ選択可/不可
        /// </summary>
        public bool CanSelect
        {
            get => _canSelect;
            set => SetProperty(ref _canSelect, value);
        }

        /// <summary>
        /// 開始ボタン
        /// </summary>
        public bool CanStart
        {
            get => _canStart;
            set => SetProperty(ref _canStart, value);
        }

        /// <summary>
        /// 編集可否
        /// </summary>
        public bool CanDetailChange
        {
            get => _canDetailChange;
            set => SetProperty(ref _canDetailChange, value);
        }

        /// <summary>
        /// 仮想カメラ数
        /// </summary>
        public string VirtualCameraCount
        {
            get => _virtualCameraCount;
            set => SetProperty(ref _virtualCameraCount, value);
        }

        /// <summary>
        /// RoleSet名
        /// </summary>
        public string RoleSetName
        {
            get => _roleSetName;
            set => SetProperty(ref _roleSetName, value);
        }

        /// <summary>
        /// 仮想カメラリスト
        /// </summary>
        public ObservableCollection<ObservableVirtualCamera> VirtualCameraList
        {
            get => _virtualCameraList;
            set => SetProperty(ref _virtualCameraList, value);
        }

        /// <summary>
        /// 選択中の仮想カメラ
        /// </summary>
        public ObservableVirtualCamera SelectedVirtualCamera
        {
            get => _selectedVirtualCamera;
            set => SetProperty(ref _selectedVirtualCamera, value);
        }

        /// <summary>
        /// 開始ボタンが押されたときのコマンド
        /// </summary>
        public DelegateCommand OnStartButtonClicked
            => _onStartButtonClicked ?? (_onStartButtonClicked = new DelegateCommand(StartButtonClicked, () => CanStart)
                .ObservesProperty(() => CanStart));

        /// <summary>
        /// クリアボタンが押されたときのコマンド
        /// </summary>
        public DelegateCommand OnClearButtonClicked
            => _onCleartButtonClicked ?? (_onCleartButtonClicked = new DelegateCommand(() =>
            {
                // Prism only runs this while CanDetailChange is true; ObservesProperty raises
                // CanExecuteChanged whenever that property changes, so the button follows the edit
                // state.
                ClearDetailSetting();
            }, () => CanDetailChange)
                .ObservesProperty(() => CanDetailChange));

        /// <summary>
        /// RoleSet名が変更されたときのコマンド
        /// </summary>
        public DelegateCommand<RoutedEventArgs> OnRoleSetNameChanged
            => _onRoleSetNameChanged ?? (_onRoleSetNameChanged = new DelegateCommand<RoutedEventArgs>((RoutedEventArgs _) =>
            {
                // The event args are ignored; the name sent is whatever RoleSetName holds when the
                // event fires, which is the two-way bound text.
                ChangeRoleSetName();
            }, (RoutedEventArgs _) => CanDetailChange)
                .ObservesProperty(() => CanDetailChange));

        /// <summary>
        /// 開始ボタンが押された時
        /// </summary>
        private void StartButtonClicked()
        {
            // The id is read from the store at click time rather than cached, so the action always
            // carries the role set that is current at that moment.
            var id = _store.GetState().RoleSettingState.RoleSetId;
            _store.Dispatch(new McoStartRequestedAction()
            {
                ActiveRoleSet = new ActiveRoleSet
                {
                    Id = id
                }
            });
        }

        /// <summary>
        /// クリアボタンが押された時
        /// </summary>
        private void ClearDetailSetting()
        {
            // Dispatches one action per row with a non-null Value; since all six rows get a Value
            // in the constructor, a click normally sends six actions that share the same
            // RoleSetId.
            var id = _store.GetState().RoleSettingState.RoleSetId;
            foreach (var vc in VirtualCameraList)
            {
                if (vc.Value != null)
                {
                    _store.Dispatch(new VirtualCameraDetailClearButtonClickedAction()
                    {
                        Id = vc.Value ?? 0,
                        RoleSetId = id
                    });
                }
            }
        }

        /// <summary>
        /// RoleSet名変更時
        /// </summary>
        private void ChangeRoleSetName()
        {
            // RoleSetName is also written by UpdateRoleSetName from the store, so after the
            // reducer runs the name shown comes back from the store.
            var id = _store.GetState().RoleSettingState.RoleSetId;
            _store.Dispatch(new RoleSetNameChangedAction
            {
                RoleSetId = id,
                RoleSetName = RoleSetName
            });
        }

        /// <summary>
        /// 編集モード変更時
        /// </summary>
        /// <param name="state"></param>
        private void EditModeChanged(EditState state)
        {
            // Editing turns on both role selection and name editing for every row; any other state
            // turns both off.
            VirtualCameraList.ToList().ForEach(vc =>
            {
                vc.CanSelectRole = state == EditState.Editing;
            });

            VirtualCameraList.ToList().ForEach(vc =>
            {
                vc.CanChangeCameraName = state == EditState.Editing;
            });
        }

        /// <summary>
        /// CameraNameの更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateCameraName(ObservableVirtualCamera virtualCamera, string value)
        {
            if (virtualCamera != null)
            {
                // A null name is stored as empty text, and the setter only runs when the text
                // differs, which avoids extra change notifications.
                var cameraName = value ?? string.Empty;
                if (virtualCamera.CameraName != cameraName)
                {
                    virtualCamera.CameraName = cameraName;
                }
            }
        }

        /// <summary>
        /// 仮想カメラのコンボボックスリストの更新
        /// </summary>
        /// <param name="virtualCamera"></param>
        /// <param name="roleList"></param>
        /// <param name="currentRoleSetId"></param>
        /// <param name="currentRoleSetList"></param>
        private void UpdateRoleComboList(ObservableVirtualCamera virtualCamera, List<Role> roleList, int currentRoleSetId, List<RoleSet> currentRoleSetList)
        {
            // Scans the row's 51 entries and rebuilds the whole list if any entry's name or post
            // differs from the role with the same id. For example, renaming role 3 makes entry 3
            // mismatch, so the loop stops and the list is recreated. SingleOrDefault throws when
            // roleList holds two roles with the same id.
            bool isRoleChanged = false;

            // RoleListのRole名をチェック
            foreach (var r in virtualCamera.RoleList)
            {
                var currentName = roleList.SingleOrDefault(role => role.Id == r.Value)?.Name;
                var currentPost = roleList.SingleOrDefault(role => role.Id == r.Value)?.Post;
                if (r.RoleName == currentName &&
                    r.RolePost == currentPost)
                    continue;

                isRoleChanged = true;
                break;
            }

            // Ids with no matching role get a null name and post, which equals the initial null
            // values, so a role list without ids from 0 to 50 never causes a rebuild.
            if (isRoleChanged)
            {
                // ロールリストを再作成し、ロール名・ポスト名を反映
                virtualCamera.RoleList = new ObservableCollection<ObservableRelationshipDiagram>(
                Enumerable.Range(0, 51).Select(i => new ObservableRelationshipDiagram()
                {
                    Value = i,
                    RoleName = roleList.SingleOrDefault(role => role.Id == i)?.Name,
                    RolePost = roleList.SingleOrDefault(role => role.Id == i)?.Post,
                    VirtualCameraId = virtualCamera.CameraId
                }));

                // SelectedItemを再トリガーする
                var id = GetCurrentRoleId(virtualCamera.CameraId, currentRoleSetId, currentRoleSetList);
                // Passing through -1 first means the property holds a different value before it
                // gets id back, so a binding can see a change and reselect in the new list even
                // when id is the same as before.
                virtualCamera.CurrentRoleId = -1;
                virtualCamera.CurrentRoleId = id;
            }
        }

        private void UpdateAllRoleComboList(List<Role> roleList, int currentRoleSetId, List<RoleSet> currentRoleSetList)
        {
            // Both lists must be present; until the store has loaded them, the role list keeps its
            // previous entries.
            if (roleList != null &&
                currentRoleSetList != null)
            {
                foreach (var virtualCamera in VirtualCameraList)
                {
                    UpdateRoleComboList(virtualCamera, roleList, currentRoleSetId, currentRoleSetList);
                }
            }
        }

        private void UpdateAllCurrentRoleId(int roleSetId, List<RoleSet> roleSetList)
        {
            if (roleSetList != null)
            {
                foreach (var virtualCamera in VirtualCameraList)
                {
                    UpdateCurrentRoleId(virtualCamera, roleSetId, roleSetList);
                }
            }
        }

        private void UpdateCurrentRoleId(ObservableVirtualCamera virtualCamera, int roleSetId, List<RoleSet> roleSetList)
        {
            // The role set id is pushed to the row before the current role id, and the role id is
            // written only on difference.
            virtualCamera.RoleSetId = roleSetId;
            var id = GetCurrentRoleId(virtualCamera.CameraId, roleSetId, roleSetList);
            if (virtualCamera.CurrentRoleId != id)
            {
                virtualCamera.CurrentRoleId = id;
            }
        }

        private void UpdateConnection(ObservableVirtualCamera virtualCamera, List<Camera> cameraList, SystemConnection conn, MachineStatus machineState)
        {
            // Finds the device camera mapped to this virtual camera id; a missing camera or
            // missing connection information gives null, which is then treated as the enum's zero
            // value.
            var status = GetDeviceCamera(virtualCamera.CameraId, cameraList)?.CameraConnectionInformation?.ConnectionState;
            // The per-camera status text is used only while the system counts as connected;
            // otherwise every row shows the not-connected-system text, whatever its own camera
            // state is.
            var text = IsConnectedEdgeBox(conn, machineState) ? GetConnectionStatus(status ?? 0) : Properties.Resources.notConnectedSystem;
            if (virtualCamera.ConnectionStatus != text)
            {
                virtualCamera.ConnectionStatus = text;
            }

            // Independent of the system check: a row is marked connected only when its own camera
            // reports Connected.
            var isConnectedCamera = (status ?? 0) == CameraConnectionState.Connected;
            if (virtualCamera.IsConnectedCamera != isConnectedCamera)
            {
                virtualCamera.IsConnectedCamera = isConnectedCamera;
            }
        }

        /// <summary>
        /// 仮想カメラリストを更新
        /// </summary>
        private void UpdateVirtualCameraList(List<Role> roleList, List<RoleSet> roleSetList, int roleSetId, List<VirtualCamera> virtualCameraList, List<Camera> cameraList, EditState state, SystemConnection conn, MachineStatus machineState)
        {
            // Any missing list skips the whole refresh, leaving every row as it was.
            if (roleList == null ||
                roleSetList == null ||
                virtualCameraList == null ||
                cameraList == null)
            {
                return;
            }

            // The order matters: the role combo list is rebuilt before UpdateCurrentRoleId, so the
            // selected id is set against the new entries.
            foreach (var vc in VirtualCameraList)
            {
                UpdateCameraName(vc, virtualCameraList.SingleOrDefault(v => v.Id == vc.CameraId)?.CameraName);
                UpdateRoleComboList(vc, roleList, roleSetId, roleSetList);

                vc.IsVisibleRoleListWarning = IsRoleWarn(vc.CameraId, roleSetId, roleSetList, virtualCameraList, roleList);
                UpdateCurrentRoleId(vc, roleSetId, roleSetList);
                UpdateConnection(vc, cameraList, conn, machineState);
            }

            // Only the final row gets IsLastItem true; with six rows that is index 5.
            for (int index = 0; index < VirtualCameraList.Count; index++)
            {
                VirtualCameraList[index].IsLastItem = index == VirtualCameraList.Count - 1;
            }

            // 仮想カメラ名が入っているものをカウント
            var namedCameraCount = virtualCameraList.Count(vc => !string.IsNullOrEmpty(vc.CameraName));

            // Counts named cameras in the store's list, not in the rows, and the denominator is
            // the fixed 6; for example, three named store entries give "(3/6)".
            VirtualCameraCount = $"({namedCameraCount}/{6})";
        }

        /// <summary>
        /// RoleSet名の更新
        /// </summary>
        private void UpdateRoleSetName(List<RoleSet> roleSetList, int roleSetId)
        {
            if (roleSetList == null)
                return;

            // Takes the first role set with a matching id, so duplicate ids resolve to the
            // earliest one.
            var roleSetName = roleSetList.FirstOrDefault(rs => rs.Id == roleSetId)?.Name ?? string.Empty;
            if (RoleSetName != roleSetName)
            {
                RoleSetName = roleSetName;
            }
        }

        /// <summary>
        /// Startボタンの有効/無効切り替え
        /// </summary>
        private void UpdateStartButtonEnabled(MachineStatus status)
        {
            // Every status except Unconfigured enables Start, including Disconnecting and
            // Connecting.
            CanStart = status != MachineStatus.Unconfigured;
        }

        /// <summary>
        /// Clearボタンの有効/無効切り替え
        /// </summary>
        private void UpdateClearButtonEnabled(EditState state)
        {
            // CanDetailChange gates both the Clear command and the rename command through their
            // ObservesProperty hooks.
            CanDetailChange = state == EditState.Editing;
        }

        private int GetCurrentRoleId(int virtualCameraId, int roleSetId, List<RoleSet> roleSetList)
        {
            // Looks up the role set, then its diagram entry for this camera; a missing role set or
            // entry gives 0, which is still one of the 0 to 50 role list entries.
            return roleSetList.FirstOrDefault(rs => rs.Id == roleSetId)?.RelationshipsDiagram.FirstOrDefault(rd => rd.VirtualCameraId == virtualCameraId)?.RoleId ?? 0;
        }

        /// <summary>
        /// 接続されているデバイスカメラを取得
        /// </summary>
        /// <param name="virtualCameraId"></param>
        /// <returns></returns>
        private Camera GetDeviceCamera(int virtualCameraId, List<Camera> cameraList)
        {
            // Takes the first camera mapped to the virtual camera id, so when several device
            // cameras share one id, only the earliest one is used.
            return cameraList.FirstOrDefault(dc => virtualCameraId == dc.VirtualCameraId);
        }

        /// <summary>
        /// カメラの接続状態を文字列に変換
        /// </summary>
        /// <param name="status">カメラの接続状態</param>
        /// <returns>確認用文字列</returns>
        private string GetConnectionStatus(CameraConnectionState status)
        {
            string result;
            // Any value not listed, including the zero value passed for a missing camera if it is
            // none of these members, maps to the unregistered text.
            switch (status)
            {
                case CameraConnectionState.Connected:
                    result = Properties.Resources.connected;
                    break;

                case CameraConnectionState.Disconnected:
                    result = Properties.Resources.unconnectable;
                    break;

                case CameraConnectionState.Standby:
                    result = Properties.Resources.standby;
                    break;

                case CameraConnectionState.Unauthorized:
                    result = Properties.Resources.requiredAuthentication;
                    break;

                default:
                    result = Properties.Resources.unregistered;
                    break;
            }
            return result;
        }

        /// <summary>
        /// システム接続の判定
        /// </summary>
        private bool IsConnectedEdgeBox(SystemConnection conn, MachineStatus state)
        {
            // Needs a non-empty IPv4 address, a positive port and one of three active statuses. A
            // null connection makes the lifted `PortNo > 0` comparison false, so the result is
            // false.
            return !string.IsNullOrEmpty(conn?.Address?.V4) &&
                conn?.PortNo > 0 &&
                (state == MachineStatus.Disconnecting ||
                 state == MachineStatus.Connecting ||
                 state == MachineStatus.Connected);
        }

        /// <summary>
        /// 位置指定可/不可
        /// </summary>
        /// <param name="id">仮想カメラID</param>
        /// <returns>位置指定可/不可</returns>
        private bool CanSelectRole(int id, List<VirtualCamera> virtualCameraList, EditState state)
        {
            return virtualCameraList.Any(vc => (state == EditState.Editing && vc.Id == id));
        }

        private bool IsRoleWarn(int cameraId, int currentRoleSetId, List<RoleSet> currentRoleSetList, List<VirtualCamera> virtualCameraList, List<Role> roleList)
        {
            return false;
        }
    }
}
