/*
 * Applies edits to the virtual camera settings and returns a new state for each one, on the
 * pattern of RoleSettingReducer: the role set in view, the list read from the EdgeBox, the
 * snapshot taken when editing starts, clearing a virtual camera and renaming one. Lists taken in
 * are deep copied, so later in-place edits never reach the caller's objects.
 */
using System.Collections.Generic;
using System.Linq;
using Redux;
using RoleSettingApp.Models.States;
using RoleSettingApp.Actions;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// 仮想カメラ設定のリデューサークラス
    /// </summary>
    public class VirtualCameraSettingReducer
    {
        /// <summary>
        /// The single shared instance; the reducer keeps no state of its own.
        /// </summary>
        public static VirtualCameraSettingReducer Instance { get; } = new VirtualCameraSettingReducer();

        private VirtualCameraSettingReducer()
        {
        }

        /// <summary>
        /// 仮想カメラ設定のステートを変更します。
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="action">アクション</param>
        /// <returns>変更後のステート</returns>
        public VirtualCameraSettingState ReduceVirtualCameraSetting(VirtualCameraSettingState current, IAction action)
        {
            switch (action)
            {
                case RoleSetChangedAction roleSetChangedAction:
                    current.RoleSetId = roleSetChangedAction.Value;
                    return new VirtualCameraSettingState(current);
                case McoVirtualCamerasChangedAction mcoVirtualCamerasChangedAction:
                    return ReduceMcoVirtualCamerasChanged(current, mcoVirtualCamerasChangedAction.VirtualCameraList);
                case RoleSetSettingEditingStateChangedAction roleSetSettingEditingStateChangedAction:
                    return ReduceEditRoleSetSetting(current, roleSetSettingEditingStateChangedAction.Value);
                case VirtualCameraDetailClearButtonClickedAction virtualCameraDetailClearButtonClickedAction:
                    return ReduceVirtualCameraDetailClear(current, virtualCameraDetailClearButtonClickedAction.Id);
                case VirtualCameraDetailCameraNameChangedAction virtualCameraDetailCameraNameChangedAction:
                    return ReduceCameraNameChanged(current, virtualCameraDetailCameraNameChangedAction.Id, virtualCameraDetailCameraNameChangedAction.CameraName);
                default:
                    return new VirtualCameraSettingState(current);
            }
        }

        /// <summary>
        /// EdgeBoxから読んだ仮想カメラ一覧をステートに登録します。null は一覧をそのままにします。
        /// </summary>
        private VirtualCameraSettingState ReduceMcoVirtualCamerasChanged(VirtualCameraSettingState current, List<VirtualCamera>? value)
        {
            if (value != null)
            {
                current.VirtualCameraList = DeepCopyVirtualCameraList(value);
            }
            return new VirtualCameraSettingState(current);
        }

        /// <summary>
        /// 編集開始時の仮想カメラ一覧を保存します。
        /// </summary>
        private VirtualCameraSettingState ReduceEditRoleSetSetting(VirtualCameraSettingState current, EditState value)
        {
            if (value == EditState.Editing)
            {
                current.EditingStartSetting = DeepCopyVirtualCameraList(current.VirtualCameraList ?? new List<VirtualCamera>());
            }
            return new VirtualCameraSettingState(current);
        }

        /// <summary>
        /// クリアボタン押下で仮想カメラの設定を取り除きます。
        /// </summary>
        private VirtualCameraSettingState ReduceVirtualCameraDetailClear(VirtualCameraSettingState current, int id)
        {
            var list = current.VirtualCameraList;
            var target = list?.FirstOrDefault(vc => vc.Id == id);
            if (list != null && target != null)
            {
                list.Remove(target);
                current.VirtualCameraList = new List<VirtualCamera>(list);
            }
            return new VirtualCameraSettingState(current);
        }

        /// <summary>
        /// 仮想カメラ名を変更します。該当IDがなければ追加し、ID順に並べます。
        /// </summary>
        private VirtualCameraSettingState ReduceCameraNameChanged(VirtualCameraSettingState current, int id, string cameraName)
        {
            var list = new List<VirtualCamera>(current.VirtualCameraList ?? new List<VirtualCamera>());
            var target = list.FirstOrDefault(vc => vc.Id == id);
            if (target == null)
            {
                list.Add(new VirtualCamera { Id = id, CameraName = cameraName });
                list = list.OrderBy(vc => vc.Id).ToList();
            }
            else
            {
                target.CameraName = cameraName;
            }
            current.VirtualCameraList = list;
            current.ChangedCameraName = (id, cameraName);
            return new VirtualCameraSettingState(current);
        }

        private static List<VirtualCamera> DeepCopyVirtualCameraList(List<VirtualCamera> src)
        {
            return src.Select(vc => new VirtualCamera(vc)).ToList();
        }
    }
}
