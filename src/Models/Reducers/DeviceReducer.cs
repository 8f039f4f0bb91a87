/*
 * Folds incoming device actions into a DeviceState for the ordinary and overhead camera groups.
 * ReduceDeviceState matches the action's type and passes it to one private handler, which edits
 * the camera lists, PTZ lists and position flags. Camera objects are cloned before they are
 * changed, but list properties and flags are reassigned on the current object itself, so the
 * incoming state is altered as well as returned. Camera lists from settings go through
 * UpdateCameraWhenRegisteringOrChanging and then get PTZ entries rebuilt by camera Id. Later
 * connection, standby, running, tally and crop actions find cameras by Id or by
 * MacAddressFromDevice.
 */
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// デバイス情報の状態データを一元管理するReducer
    /// </summary>
    public class DeviceReducer
    {
        /// <summary>
        /// 外部からインスタンス化させないためのprivate宣言
        /// </summary>
        private DeviceReducer() { }

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static DeviceReducer Instance { get; } = new DeviceReducer();

        /// <summary>
        /// donetanのReducer構文。デバイス情報の画面状態管理
        /// </summary>
        /// <param name="current">現在のステートデータ</param>
        /// <param name="action">状態変化を促したアクション</param>
        /// <returns>現在の状態</returns>
        public DeviceState ReduceDeviceState(DeviceState current, IAction action) =>
            action switch
            {
                SettingInformationFetchedAction a => ReduceSettingInformation(current, a.Cameras, a.OverheadCameras),
                SetCommandExecutedAction a => ReduceSetCommandResult(current, a.PostResult, a.DeleteResults, a.SetCommandType),
                DeviceCameraSettingSaveButtonClickedAction a => ReduceDeviceSettingResult(current, a.Value, null),
                OverheadCameraSettingSaveButtonClickedAction a => ReduceDeviceSettingResult(current, null, a.Value),
                DeviceSettingLoadFinishedAction setting => ReduceDeviceSettingResult(current, setting.CameraList, setting.OverheadCameraList),
                IUpdateInfoAction a => ReduceUpdateInfo(current, a),
                CameraConnectionCompletedAction connected => ReduceDeviceConnectingResult(current, connected.Id, connected.MacAddress, connected.StandbyStatus, connected.IsOverheadCamea),
                CameraListConnectInitializedAction update => ReduceDevicesState(current, update.Ids, CameraState.Connecting, update.IsOverheadCam),
                StateBecameIndefiniteAction a => ReduceDevicesStateUnconnectableByMacAddresses(current, a),
                UpdateRunningStateAction a => ReduceRunninngState(current, a),
                UpdateRunningStateByIdAction a => ReduceRunninngStateById(current, a),
                IPollingFailedAction a => UpdateToUnconnected(current, a.MacAddress),
                CameraConnectFailedAction a => UpdateToUnconnected(current, a.MacAddress),
                CameraConnectFailedFromCameraIdAction a => UpdateToUnconnectedFromCameraId(current, a.Id, a.IsOverheadCam),
                StandbyUpdatedAction a => UpdateStandbyState(current, a),
                TallyLampUpdatedAction a => ReduceTallyLampState(current, a),
                TallyLampModeUpdatedAction a => ReduceTallyLampModeState(current, a),
                CropUpdatedAction a => ReduceCropState(current, a),
                ResumePollingAfterRecoveryAction a => ReduceDevicesState(current, a.MacAddress, CameraState.Connectable),
                EdgeBoxDisconnectedAction actionValue => EdgeBoxDisconnectedActionProc(current),
                PollingStopSucceededAction pcc => ReduceDeviceBeforeImport(current, pcc),
                PoseDeviceFetchedAction a => ReducePoseInformation(current, a.Pose),
                _ => current
            };

        /// <summary>
        /// 2台以上のカメラがあり、全カメラの位置情報(X,Y,Z)が設定されていることを確認
        /// </summary>
        /// <returns>true/false</returns>
        private static bool AreAllPositionsSet(List<Camera> list)
        {
            // A null list or one with fewer than two cameras counts as unset, so a single fully
            // placed overhead camera still gives false.
            if (list == null || list.Count < 2)
            {
                return false;
            }

            foreach (var camera in list)
            {
                // A null camera, a missing Position or any missing X, Y or Z ends the check with
                // false. The null-conditional chain turns a missing object into null instead of
                // throwing.
                if (camera?.Position?.X is null || camera?.Position?.Y is null || camera?.Position?.Z is null)
                {
                    return false;
                }
            }

            // Example: two cameras at (0,0,1) and (2,0,1) give true, and three cameras where one
            // lacks Z give false.
            return true;
        }

        /// <summary>
        /// 2組のOverheadCameraリスト内で、同一Idカメラの位置情報が異なるかどうかを判定する
        /// </summary>
        private static bool AreOverheadCamerasPositionsDifferent(List<Camera> oldList, List<Camera> newList)
        {
            // A null on either side reports no difference, so the caller's difference flag stays
            // false until both lists exist.
            if (oldList == null || newList == null)
            {
                return false;
            }

            // 数が違う時点で違う
            if (oldList.Count != newList.Count)
                return true;

            // idで対応するカメラを検索する
            foreach (var newCam in newList)
            {
                // Cameras are paired by Id only, and list order does not matter. An Id in the new
                // list that has no partner in the old list counts as a difference.
                Camera? oldCam = oldList.FirstOrDefault(c => c.Id == newCam.Id);
                if (oldCam is null)
                {
                    return true;
                }

                // カメラの位置情報を比較
                var posOld = oldCam.Position;
                var posNew = newCam.Position;
                // Coordinates are compared one by one. Two missing Positions compare equal because
                // both sides give null. Example: old (1,2,3) against new (1,2,4) returns true.
                if (posOld?.X == posNew?.X && posOld?.Y == posNew?.Y && posOld?.Z == posNew?.Z) { }
                else
                {
                    return true;
                }
            }

            // Reached only when every new camera found an old camera with the same Id and the same
            // three coordinates.
            return false;
        }

        /// <summary>
        /// インポートされるとき除去する
        /// </summary>
        private DeviceState ReduceDeviceBeforeImport(
            DeviceState current,
            PollingStopSucceededAction pcc)
        {
            // Only an action that imports device settings clears anything. Otherwise the state is
            // rewrapped with its contents unchanged.
            if (pcc.DoesImportDeviceSetting)
            {
                // Clear empties the existing list objects in place, so any other holder of these
                // same list references also sees them empty.
                current.Cameras.Clear();
                current.OverheadCameras.Clear();
                current.HasOverheadCamerasPosition = false;
                // With both lists empty, the all-positions flag drops to false, as
                // AreAllPositionsSet would also give, and the difference flag is forced to true.
                current.OverheadCamerasPositionHasDifference = true;
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// 姿勢値が取れてきたときの処理
        /// </summary>
        private DeviceState ReducePoseInformation(DeviceState current, Pose pose)
        {
            // 取得値がなければ初期値のPoseを作成
            List<Pose> poses = new List<Pose>();
            // Poses always ends up with exactly one entry. Any earlier list is replaced rather
            // than appended to, and a null pose becomes a default Pose.
            poses.Add(pose ?? new Pose());
            current.Poses = poses;

            return new DeviceState(current);
        }

        /// <summary>
        /// 取得したカメラ情報データからCameraStateを更新する
        /// </summary>
        private DeviceState ReduceSettingInformation(DeviceState current, List<Camera>? cameras, List<Camera>? overheadCameras)
        {
            // 事前の状態を確保（位置の継承用）
            List<Camera> prevPrimary = current.Cameras;            // 普通カメラ（Cameras）
            // All four previous lists are captured before either group is replaced. The PTZ
            // rebuild for one group may inherit from a camera that was in the other group at the
            // same IPv4 address.
            List<PtzInfo> prevPrimaryPtz = current.PtzInfos;    // 普通カメラのPTZ
            List<Camera> prevSecondary = current.OverheadCameras;  // オーバーヘッド（OverheadCameras）
            List<PtzInfo> prevSecondaryPtz = current.OverheadPtzInfos;

            // A null list leaves that group and its PTZ list untouched. An empty list replaces the
            // group with no cameras and no PTZ entries.
            if (cameras != null)
            {
                // ① 受信値を加工（UpdateCameraWhenRegisteringOrChanging は src を汚さないこと）
                var updatedCameras = cameras
                    .Select(d => UpdateCameraWhenRegisteringOrChanging(current.Cameras, d))
                    .ToList();

                // ② updated 側マスタで PTZ リストを作る（Id 付け替え）
                List<PtzInfo> updatedPtz = BuildPtzListForUpdatedCameras(
                    updatedCameras, prevPrimary, prevPrimaryPtz, prevSecondary, prevSecondaryPtz);

                // ③ 置き換え
                current.Cameras = updatedCameras;
                // Cameras and PtzInfos are replaced together, so each camera has one PTZ entry
                // with its Id, in the same order as the cameras.
                current.PtzInfos = updatedPtz;
            }

            if (overheadCameras != null)
            {
                // The overhead pass still sees the ordinary list from before replacement through
                // prevPrimary. Reassigning current.Cameras above does not change the captured
                // local.
                var updatedOverhead = overheadCameras
                    .Select(d => UpdateCameraWhenRegisteringOrChanging(current.OverheadCameras, d))
                    .ToList();

                // The arguments are swapped compared with the ordinary call. The overhead lists
                // are searched by Id and address first, and the ordinary lists only by address.
                List<PtzInfo> updatedOverheadPtz = BuildPtzListForUpdatedCameras(
                    updatedOverhead, prevSecondary, prevSecondaryPtz, prevPrimary, prevPrimaryPtz);

                current.HasOverheadCamerasPosition = AreAllPositionsSet(updatedOverhead);
                // This must run before current.OverheadCameras is reassigned on the next line.
                // Otherwise it would compare the new list with itself and always report no
                // difference.
                current.OverheadCamerasPositionHasDifference = AreOverheadCamerasPositionsDifferent(current.OverheadCameras, updatedOverhead);
                current.OverheadCameras = updatedOverhead;
                current.OverheadPtzInfos = updatedOverheadPtz;
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// 指定されたカメラリストに対応するPTZ情報を構築し、
        /// 各カメラに対して前回のPTZデータがあれば継承、なければ初期化を行う。
        /// </summary>
        private List<PtzInfo> BuildPtzListForUpdatedCameras(
            List<Camera> newCameras,
            List<Camera> primaryPreviousCameras,
            List<PtzInfo> primaryPreviousPtzInfos,
            List<Camera> secondaryPreviousCameras,
            List<PtzInfo> secondaryPreviousPtzInfos)
        {
            // Builds one PTZ entry per new camera, in the same order, so the result's count always
            // equals newCameras.Count whatever the previous lists held.
            List<PtzInfo> updatedPtzInfos = new List<PtzInfo>();

            foreach (var newCam in newCameras)
            {
                // 前回状態を探索（Id 一致優先 → アドレス一致）
                var (prevCam, fromSecondary) = FindPreviousCameraByIdOrAddress(newCam, primaryPreviousCameras, secondaryPreviousCameras);
                // No earlier camera matched by Id or by address, so the new camera starts with
                // every PTZ string empty.
                if (prevCam == null)
                {
                    // カメラ情報がない → PTZ情報もない
                    updatedPtzInfos.Add(CreateEmptyPtzForCamera(newCam.Id));
                    continue;
                }

                // The PTZ entry is read from the previous PTZ list of whichever group the match
                // came from. It is keyed by the previous camera's Id, which can differ from the
                // new Id when the match was by address.
                var prevPtz = (fromSecondary ? secondaryPreviousPtzInfos : primaryPreviousPtzInfos)
                              .FirstOrDefault(p => p.CameraId == prevCam.Id);

                if (prevPtz == null)
                {
                    // PTZ情報が未登録 → 初期化して登録
                    updatedPtzInfos.Add(CreateEmptyPtzForCamera(newCam.Id));
                    continue;
                }

                // 継承：Id だけ新カメラに付け替える
                var inherited = prevPtz.DeepCopy();
                // Example: a camera that moved from Id 3 to Id 5 at the same address gets a copy
                // of the Id 3 readings relabelled as Id 5. The deep copy leaves the previous entry
                // unchanged.
                inherited.CameraId = newCam.Id;
                updatedPtzInfos.Add(inherited);
            }

            return updatedPtzInfos;
        }

        /// <summary>
        /// 指定したカメラの前回情報を、カメラID一致またはアドレス一致で検索する。
        /// </summary>
        private (Camera?, bool) FindPreviousCameraByIdOrAddress(
            Camera newCamera,
            List<Camera> primaryPreviousCameras,
            List<Camera> secondaryPreviousCameras)
        {
            // The search order is: the same Id with the same IPv4 address in the primary list,
            // then any primary camera with that address, then any secondary camera with that
            // address.
            var newAddress = newCamera.CameraConnectionInformation?.Address?.V4;

            var prevById = primaryPreviousCameras.FirstOrDefault(c => c.Id == newCamera.Id);
            // With no camera of this Id and no address on the new camera, both sides are null.
            // This branch then returns a null camera, and the caller creates an empty PTZ entry.
            if (prevById?.CameraConnectionInformation?.Address?.V4 == newAddress)
            {
                return (prevById, false);
            }

            // A missing or empty address skips the address search, so such a camera can only
            // inherit through a matching Id and address pair.
            if (!string.IsNullOrEmpty(newAddress))
            {
                var prevInPrimary = primaryPreviousCameras.FirstOrDefault(c => c.CameraConnectionInformation?.Address?.V4 == newAddress);
                if (prevInPrimary != null)
                {
                    return (prevInPrimary, false);
                }

                var prevInSecondary = secondaryPreviousCameras.FirstOrDefault(c => c.CameraConnectionInformation?.Address?.V4 == newAddress);
                if (prevInSecondary != null)
                {
                    // The true flag tells the caller to read PTZ data from the secondary group's
                    // PTZ list instead of the primary one.
                    return (prevInSecondary, true);
                }
            }

            return (null, false);
        }

        /// <summary>
        /// 指定したカメラIDに対応する空のPTZ情報を作成する。
        /// </summary>
        private PtzInfo CreateEmptyPtzForCamera(int cameraId)
        {
            // Readings, limits and speeds all start as empty strings rather than null.
            // ApplyPtzActionToPtzInfo later fills them one field per action.
            return new PtzInfo
            {
                CameraId = cameraId,
                Pan = string.Empty,
                Tilt = string.Empty,
                Zoom = string.Empty,
                MinimumPan = string.Empty,
                MinimumTilt = string.Empty,
                MinimumZoom = string.Empty,
                MaximumPan = string.Empty,
                MaximumTilt = string.Empty,
                MaximumZoom = string.Empty,
                MaximumPanSpeed = string.Empty,
                MaximumTiltSpeed = string.Empty,
                MaximumZoomSpeed = string.Empty,
            };
        }

        /// <summary>
        /// 通常カメラへのPostリクエストを送ったときに戻ってきた結果を処理する
        /// </summary>
        private DeviceState ReduceSetCommandResult(DeviceState current, ControlResult postResult, List<ControlResult> deleteResults, SetCommandType setCommandType)
        {
            // Results for any other SetCommandType are ignored, but the state is still rewrapped.
            if (setCommandType == SetCommandType.Cameras)
            {
                // The results are written into the existing CamerasResult object rather than into
                // a new one.
                current.CamerasResult.PostResult = postResult;
                current.CamerasResult.DeleteResults = deleteResults;
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// 置き換えたカメラリストに対して、切り替えに必要な情報を反映させる
        /// </summary>
        private DeviceState ReduceDeviceSettingResult(DeviceState current, List<Camera>? cameraList, List<Camera>? overheadCameraList)
        {
            // A null list means this action did not carry that group. Saving ordinary cameras
            // passes null for the overhead group, and the other way round.
            if (cameraList != null)
            {
                // Snapshots connection state, sub-device state, MAC address and model name for
                // current cameras whose incoming partner with the same Id has the same type, IPv4
                // address, user name, password, guest flag and port. The query is deferred, but
                // its source list is fixed here, so later enumerations still read the previous
                // cameras. Duplicate incoming Ids make SingleOrDefault throw.
                var currentCameraStateList = current.Cameras
                    .Where(c => IsSameConnectionInfo(c, cameraList.SingleOrDefault(cc => c.Id == cc.Id)))
                    .Select(c => (
                        c.Id,
                        c.CameraConnectionInformation?.ConnectionState ?? default,
                        c.SubDeviceConnectionInformation?.ConnectionState ?? default,
                        c.CameraConnectionInformation?.MacAddress ?? string.Empty,
                        c.CameraConnectionInformation?.ModelName ?? string.Empty
                    ));
                // Each incoming camera is merged with its current entry, and the list then passes
                // through CopyUtils.DeepCopy. A null result falls back to an empty list.
                List<Camera> previousCameras = current.Cameras;
                current.Cameras = CopyUtils.DeepCopy(cameraList.Select(d => UpdateCameraWhenRegisteringOrChanging(current.Cameras, d)).ToList()) ?? new List<Camera>();

                // Only cameras whose connection details were unchanged get their snapshot values
                // restored. After an address or credential edit, the merged values from the
                // incoming camera stay in place.
                foreach (var camera in current.Cameras.Where(c => currentCameraStateList.Any(cs => cs.Id == c.Id)))
                {
                    if (camera.CameraConnectionInformation != null)
                    {
                        // In the snapshot tuple, Item2, Item4 and Item5 are the camera connection
                        // state, MAC address and model name, and Item3 is the sub-device
                        // connection state.
                        var currentConns = currentCameraStateList.Single(cs => cs.Id == camera.Id);
                        camera.CameraConnectionInformation.ConnectionState = currentConns.Item2;
                        camera.CameraConnectionInformation.MacAddress = currentConns.Item4;
                        camera.CameraConnectionInformation.ModelName = currentConns.Item5;
                    }

                    if (camera.SubDeviceConnectionInformation != null)
                    {
                        var currentConns = currentCameraStateList.Single(cs => cs.Id == camera.Id);
                        camera.SubDeviceConnectionInformation.ConnectionState = currentConns.Item3;
                    }
                }

                // Rebuilds the PTZ list in camera order. Each camera gets a copy of the existing
                // entry with its Id, or an empty entry when none exists.
                List<PtzInfo> ptzInfos = new List<PtzInfo>();
                foreach (var cam in current.Cameras)
                {
                    Camera? matchingCamera = previousCameras.FirstOrDefault(c => c.Id == cam.Id);
                    if (matchingCamera == null || matchingCamera.CameraConnectionInformation?.Address?.V4 != cam.CameraConnectionInformation?.Address?.V4)
                    {
                        ptzInfos.Add(CreateEmptyPtzForCamera(cam.Id));
                        continue;
                    }

                    PtzInfo? pInfo = current.PtzInfos.FirstOrDefault(p => p.CameraId == cam.Id);
                    if (pInfo != null)
                    {
                        // The copy keeps the new PTZ list from holding the same PtzInfo objects as
                        // the previous list.
                        ptzInfos.Add(pInfo.DeepCopy());
                    }
                    else
                    {
                        ptzInfos.Add(CreateEmptyPtzForCamera(cam.Id));
                    }

                }

                current.PtzInfos = ptzInfos;
            }

            if (overheadCameraList != null)
            {
                var currentCameraStateList = current.OverheadCameras
                    .Where(c => IsSameConnectionInfo(c, overheadCameraList.SingleOrDefault(cc => c.Id == cc.Id)))
                    .Select(c => (
                        c.Id,
                        c.CameraConnectionInformation?.ConnectionState ?? default,
                        c.SubDeviceConnectionInformation?.ConnectionState ?? default,
                        c.CameraConnectionInformation?.MacAddress ?? string.Empty,
                        c.CameraConnectionInformation?.ModelName ?? string.Empty
                    ));
                // Both position flags are computed from the incoming list, and before
                // OverheadCameras is replaced. The difference check therefore compares old
                // placements with incoming ones.
                current.HasOverheadCamerasPosition = AreAllPositionsSet(overheadCameraList);
                current.OverheadCamerasPositionHasDifference = AreOverheadCamerasPositionsDifferent(current.OverheadCameras, overheadCameraList);
                List<Camera> previousOverheadCameras = current.OverheadCameras;
                current.OverheadCameras = CopyUtils.DeepCopy(overheadCameraList.Select(d => UpdateCameraWhenRegisteringOrChanging(current.OverheadCameras, d)).ToList()) ?? new List<Camera>();
                // This is the same restore of live connection values as for ordinary cameras,
                // using the overhead snapshot.
                foreach (var camera in current.OverheadCameras.Where(c => currentCameraStateList.Any(cs => cs.Id == c.Id)))
                {
                    if (camera.CameraConnectionInformation != null)
                    {
                        var currentConns = currentCameraStateList.Single(cs => cs.Id == camera.Id);
                        camera.CameraConnectionInformation.ConnectionState = currentConns.Item2;
                        camera.CameraConnectionInformation.MacAddress = currentConns.Item4;
                        camera.CameraConnectionInformation.ModelName = currentConns.Item5;
                    }

                    if (camera.SubDeviceConnectionInformation != null)
                    {
                        var currentConns = currentCameraStateList.Single(cs => cs.Id == camera.Id);
                        camera.SubDeviceConnectionInformation.ConnectionState = currentConns.Item3;
                    }
                }

                List<PtzInfo> ptzInfos = new List<PtzInfo>();
                foreach (var cam in current.OverheadCameras)
                {
                    Camera? matchingCamera = previousOverheadCameras.FirstOrDefault(c => c.Id == cam.Id);
                    if (matchingCamera == null || matchingCamera.CameraConnectionInformation?.Address?.V4 != cam.CameraConnectionInformation?.Address?.V4)
                    {
                        ptzInfos.Add(CreateEmptyPtzForCamera(cam.Id));
                        continue;
                    }

                    // Overhead entries come only from OverheadPtzInfos, so this path never
                    // inherits PTZ data across groups by address, unlike ReduceSettingInformation.
                    PtzInfo? pInfo = current.OverheadPtzInfos.FirstOrDefault(p => p.CameraId == cam.Id);
                    if (pInfo != null)
                    {
                        ptzInfos.Add(pInfo.DeepCopy());
                    }
                    else
                    {
                        ptzInfos.Add(CreateEmptyPtzForCamera(cam.Id));
                    }

                }

                current.OverheadPtzInfos = ptzInfos;
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// 置き換える対象と現在持つデータが同じかどうか
        /// </summary>
        private bool IsSameConnectionInfo(Camera? current, Camera? update)
        {
            // 対象が読み込まれていなかったら
            if (update is null)
            {
                // A camera with no incoming partner counts as changed, so its live connection
                // values are not carried over.
                return false;
            }

            // Any difference in device type or in one of these connection fields counts as a
            // change. Null on both sides compares equal.
            if (current.DeviceType?.Type == update.DeviceType?.Type
                && current.CameraConnectionInformation?.Address?.V4 == update.CameraConnectionInformation?.Address?.V4
                && current.CameraConnectionInformation?.UserName == update.CameraConnectionInformation?.UserName
                && current.CameraConnectionInformation?.Password == update.CameraConnectionInformation?.Password
                && current.CameraConnectionInformation?.IsGuest == update.CameraConnectionInformation?.IsGuest
                && current.CameraConnectionInformation?.PortNo == update.CameraConnectionInformation?.PortNo)

            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// パン・チルト・ズームの値を更新する
        /// </summary>
        private DeviceState ReduceUpdateInfo(DeviceState current, IAction action)
        {
            // Both groups are searched by the device MAC, so a camera present in both groups gets
            // the same reading in each.
            if (action is not IUpdateInfoAction updateAction)
            {
                return current;
            }

            bool stateUpdated = false;

            // Cameras から探す
            var ptzList = current.PtzInfos.Select(p => p.DeepCopy()).ToList();
            // Only the first camera in each group whose MacAddressFromDevice equals the action's
            // MAC is updated.
            Camera? cam = current.Cameras.FirstOrDefault(c => c.MacAddressFromDevice == updateAction.MacAddress);
            if (cam != null)
            {
                int index = ptzList.FindIndex(p => p.CameraId == cam.Id);
                // A matched camera without a PTZ entry gets a new empty entry with only this field
                // set, appended to the end of the list.
                if (index == -1)
                {
                    PtzInfo newPtz = CreateEmptyPtzForCamera(cam.Id);
                    newPtz = ApplyPtzActionToPtzInfo(newPtz, updateAction);
                    ptzList.Add(newPtz);
                }
                else
                {
                    PtzInfo updatePtz = ptzList[index].DeepCopy();
                    updatePtz = ApplyPtzActionToPtzInfo(updatePtz, updateAction);
                    ptzList[index] = updatePtz;
                }

                // The PTZ list is replaced with a list of copies, so entries held by the previous
                // list are not edited.
                current.PtzInfos = ptzList;
                stateUpdated = true;
            }

            // OverheadCameras からも探す
            var ovPtzList = current.OverheadPtzInfos.Select(p => p.DeepCopy()).ToList();
            Camera? overCam = current.OverheadCameras.FirstOrDefault(c => c.MacAddressFromDevice == updateAction.MacAddress);
            if (overCam != null)
            {
                int index = ovPtzList.FindIndex(p => p.CameraId == overCam.Id);
                if (index == -1)
                {
                    PtzInfo newPtz = CreateEmptyPtzForCamera(overCam.Id);
                    newPtz = ApplyPtzActionToPtzInfo(newPtz, updateAction);
                    ovPtzList.Add(newPtz);
                }
                else
                {
                    PtzInfo updatePtz = ovPtzList[index].DeepCopy();
                    updatePtz = ApplyPtzActionToPtzInfo(updatePtz, updateAction);
                    ovPtzList[index] = updatePtz;
                }

                current.OverheadPtzInfos = ovPtzList;
                stateUpdated = true;
            }

            // When neither group has a matching camera, the same state object comes back
            // untouched. Otherwise a new DeviceState wraps current.
            return stateUpdated ? new DeviceState(current) : current;
        }

        /// <summary>
        /// Works on a copy and returns it, so the passed entry stays unchanged. The switch's result
        /// value is not used; each arm's assignment is the effect.
        /// </summary>
        private PtzInfo ApplyPtzActionToPtzInfo(PtzInfo ptzInfo, IUpdateInfoAction action)
        {
            var info = ptzInfo.DeepCopy();
            // An IUpdateInfoAction type not listed here throws ArgumentException. Nothing in this
            // class catches it, so it leaves the reducer.
            var updatedValue = action switch
            {
                PanUpdatedAction a => info.Pan = a.Pan,
                PanMaxUpdatedAction a => info.MaximumPan = a.MaximumPan,
                PanMinUpdatedAction a => info.MinimumPan = a.MinimumPan,
                PanMaxSpeedUpdatedAction a => info.MaximumPanSpeed = a.MaximumPanSpeed,
                TiltUpdatedAction a => info.Tilt = a.Tilt,
                TiltMaxUpdatedAction a => info.MaximumTilt = a.MaximumTilt,
                TiltMinUpdatedAction a => info.MinimumTilt = a.MinimumTilt,
                TiltMaxSpeedUpdatedAction a => info.MaximumTiltSpeed = a.MaximumTiltSpeed,
                ZoomUpdatedAction a => info.Zoom = a.Zoom,
                ZoomMaxUpdatedAction a => info.MaximumZoom = a.MaximumZoom,
                ZoomMinUpdatedAction a => info.MinimumZoom = a.MinimumZoom,
                ZoomMaxSpeedUpdatedAction a => info.MaximumZoomSpeed = a.MaximumZoomSpeed,
                _ => throw new ArgumentException("Invalid action type", nameof(action))
            };

            return info;
        }


        /// <summary>
        /// 取得済み接続状態を接続中に変更する
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="id">更新対象のId</param>
        /// <param name="macAddress">更新対象のMacアドレス</param>
        /// <param name="standbyState">スタンバイ状態の値</param>
        /// <param name="isOverheadCamera">true：オーバーヘッド cam：カットメインカメラ</param>
        /// <returns>接続状態を更新した後の情報データ</returns>
        private DeviceState ReduceDeviceConnectingResult(DeviceState current, int id, string macAddress, Standby.Status standbyState, bool isOverheadCamera)
        {
            // The flag picks which group is searched by Id. The other group is left alone even if
            // it holds a camera with the same Id.
            if (isOverheadCamera)
            {
                current.OverheadCameras = current.OverheadCameras.Select(d => UpdateIfMatch(d.Id == id, macAddress, standbyState, d)).ToList();
            }
            else
            {
                current.Cameras = current.Cameras.Select(d => UpdateIfMatch(d.Id == id, macAddress, standbyState, d)).ToList();
            }

            return new DeviceState(current);

            Camera UpdateIfMatch(bool isMatch, string macAddress, Standby.Status state, Camera src)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    // State follows the reported standby status, for example Idle gives
                    // Connectable. The device MAC is stored so that later MAC-keyed actions can
                    // find this camera.
                    camera.State = StandbyStatusToCameraState(standbyState);
                    camera.MacAddressFromDevice = macAddress;
                    return camera;
                }

                // Cameras that do not match are returned as the same objects, so only the matched
                // camera is a new instance in the new list.
                return src ?? new Camera();
            }
        }

        /// <summary>
        /// 取得済み接続状態を編集中に変更する
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="ids">更新対象のIdリスト</param>
        /// <param name="state">変更するカメラの機能ステート</param>
        /// <param name="isOverheadCamera">true：オーバーヘッド cam：カットメインカメラ</param>
        /// <returns>接続状態を更新した後の情報データ</returns>
        private DeviceState ReduceDevicesState(DeviceState current, List<int>? ids, CameraState state, bool isOverheadCamera)
        {
            // A null Id list changes nothing, but a new DeviceState is still returned.
            if (ids != null)
            {
                if (isOverheadCamera)
                {
                    // Example: ids {1, 3} with Connecting marks cameras 1 and 3 of the chosen
                    // group as Connecting and leaves the rest as they were.
                    current.OverheadCameras = current.OverheadCameras.Select(d => UpdateIfMatch(ids.Contains(d.Id), d, state)).ToList();
                }
                else
                {
                    current.Cameras = current.Cameras.Select(d => UpdateIfMatch(ids.Contains(d.Id), d, state)).ToList();
                }
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// 取得済み接続状態を編集中に変更する
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="macAddress">更新対象のMac Address</param>
        /// <param name="state">変更するカメラの機能ステート</param>
        /// <returns>接続状態を更新した後の情報データ</returns>
        private DeviceState ReduceDevicesState(DeviceState current, string macAddress, CameraState state)
        {
            // This action carries only a MAC and no group flag, so both groups are searched.
            current.Cameras = current.Cameras.Select(d => UpdateIfMatch(d.MacAddressFromDevice == macAddress, d, state)).ToList();
            current.OverheadCameras = current.OverheadCameras.Select(d => UpdateIfMatch(d.MacAddressFromDevice == macAddress, d, state)).ToList();

            return new DeviceState(current);
        }

        /// <summary>
        /// Cameras are matched by the Ids in IdList, within the group chosen by IsOverheadCam, and
        /// are set to Unconnectable.
        /// </summary>
        private DeviceState ReduceDevicesStateUnconnectableByMacAddresses(DeviceState current, StateBecameIndefiniteAction action)
        {
            if (action.IsOverheadCam)
            {
                current.OverheadCameras = current.OverheadCameras.Select(c => UpdateIfMatch(action.IdList.Contains(c.Id), c)).ToList();
            }
            else
            {
                current.Cameras = current.Cameras.Select(c => UpdateIfMatch(action.IdList.Contains(c.Id), c)).ToList();
            }

            return new DeviceState(current);

            Camera UpdateIfMatch(bool isMatch, Camera src)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src.Clone();
                    camera.State = CameraState.Unconnectable;
                    // Tally is turned off and the mode reset to Preview, but the device MAC is
                    // kept. MAC-keyed actions such as ResumePollingAfterRecoveryAction can
                    // therefore still reach the camera.
                    InitializeElementsAvailableFromInfo(camera, true);
                    return camera;
                }

                return src ?? new Camera();
            }
        }

        /// <summary>
        /// 動作状態を更新する
        /// </summary>
        private DeviceState ReduceRunninngState(DeviceState current, UpdateRunningStateAction action)
        {
            // カメラ情報の更新
            current.Cameras = current.Cameras.Select(c => UpdateIfMatch(c.MacAddressFromDevice == action.MacAddress, c, action.State)).ToList();
            current.OverheadCameras = current.OverheadCameras.Select(c => UpdateIfMatch(c.MacAddressFromDevice == action.MacAddress, c, action.State)).ToList();

            // Returns the same DeviceState instance it was given, with its two camera lists
            // replaced.
            return current;

            Camera UpdateIfMatch(bool isMatch, Camera src, FunctionRunningState state)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    camera.RunningState = state;
                    return camera;
                }

                return src ?? new Camera();
            }
        }

        /// <summary>
        /// 動作状態を更新する
        /// </summary>
        private DeviceState ReduceRunninngStateById(DeviceState current, UpdateRunningStateByIdAction action)
        {
            // カメラ情報の更新
            if (action.IsOverheadCamea)
            {
                // The flag selects the group, and the match is by Id rather than by device MAC.
                current.OverheadCameras = current.OverheadCameras.Select(c => UpdateIfMatch(c.Id == action.Id, c, action.State)).ToList();
            }
            else
            {
                current.Cameras = current.Cameras.Select(c => UpdateIfMatch(c.Id == action.Id, c, action.State)).ToList();
            }

            return current;

            Camera UpdateIfMatch(bool isMatch, Camera src, FunctionRunningState state)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    camera.RunningState = state;
                    return camera;
                }

                return src ?? new Camera();
            }
        }


        /// <summary>
        /// タリーランプ状態を更新する
        /// </summary>
        /// <param name="current">現在のDeviceState</param>
        /// <param name="action">タリーランプ状態更新アクション</param>
        /// <returns>更新されたDeviceState</returns>
        private DeviceState ReduceTallyLampState(DeviceState current, TallyLampUpdatedAction action)
        {
            // Only the ordinary group is searched, so overhead cameras never take tally lamp state
            // from this action.
            current.Cameras = current.Cameras.Select(c => UpdateIfMatch(c.MacAddressFromDevice == action.MacAddress, c, action.TallyLampState)).ToList();

            return current;

            Camera UpdateIfMatch(bool isMatch, Camera src, bool state)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    camera.TallyLamp = state;
                    return camera;
                }

                return src ?? new Camera();
            }
        }

        /// <summary>
        /// タリーランプモード状態を更新する
        /// </summary>
        /// <param name="current">現在のDeviceState</param>
        /// <param name="action">タリーランプモード状態更新アクション</param>
        /// <returns>更新されたDeviceState</returns>
        private DeviceState ReduceTallyLampModeState(DeviceState current, TallyLampModeUpdatedAction action)
        {
            // Again only the ordinary group is searched. Unlike the tally lamp handler, this one
            // returns a new DeviceState.
            current.Cameras = current.Cameras.Select(c => UpdateIfMatch(c.MacAddressFromDevice == action.MacAddress, c, action.TallyLampModeState)).ToList();

            return new DeviceState(current);

            Camera UpdateIfMatch(bool isMatch, Camera src, TallyLampState state)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    camera.TallyLampMode = state;
                    return camera;
                }

                return src ?? new Camera();
            }
        }

        /// <summary>
        /// クロップ状態を更新する
        /// </summary>
        /// <param name="current">現在のDeviceState</param>
        /// <param name="action">クロップ状態更新アクション</param>
        /// <returns>更新されたDeviceState</returns>
        private DeviceState ReduceCropState(DeviceState current, CropUpdatedAction action)
        {
            // Crop state is applied only to ordinary cameras matched by device MAC.
            current.Cameras = current.Cameras.Select(c => UpdateIfMatch(c.MacAddressFromDevice == action.MacAddress, c, action.CropState)).ToList();

            return current;

            Camera UpdateIfMatch(bool isMatch, Camera src, bool state)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    camera.Crop = state;
                    return camera;
                }

                return src ?? new Camera();
            }
        }

        /// <summary>
        /// 未接続に戻す
        /// </summary>
        /// <param name="current">現在のステートデータ</param>
        /// <param name="macAddress">更新対象のmacaddress</param>
        /// <returns>未接続にした後の状態</returns>
        private DeviceState UpdateToUnconnected(DeviceState current, string macAddress)
        {
            // A polling or connect failure marks every camera with this MAC in both groups as
            // Unconnectable. It also clears tally state and the device MAC, so MAC-keyed actions
            // no longer reach the camera until a connection completes again.
            current.Cameras = current.Cameras.Select(c => UpdateIfMatchCameraChangeVal(c.MacAddressFromDevice == macAddress, c)).ToList();
            current.OverheadCameras = current.OverheadCameras.Select(c => UpdateIfMatchCameraChangeVal(c.MacAddressFromDevice == macAddress, c)).ToList();

            return new DeviceState(current);
        }


        /// <summary>
        /// 未接続に戻す
        /// </summary>
        /// <param name="current">現在のステートデータ</param>
        /// <param name="id">更新対象のID</param>
        /// <returns>未接続にした後の状態</returns>
        private DeviceState UpdateToUnconnectedFromCameraId(DeviceState current, int id, bool isOverheadCamera)
        {
            // The flag picks the group searched by Id. The reset is the same as for the MAC-keyed
            // failure, including clearing the device MAC.
            if (isOverheadCamera)
            {
                current.OverheadCameras = current.OverheadCameras.Select(c => UpdateIfMatchCameraChangeVal(c.Id == id, c)).ToList();
            }
            else
            {
                current.Cameras = current.Cameras.Select(c => UpdateIfMatchCameraChangeVal(c.Id == id, c)).ToList();
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// スタンバイ状態を更新する
        /// </summary>
        private DeviceState UpdateStandbyState(DeviceState current, StandbyUpdatedAction action)
        {
            // The new State comes from StandbyStatusToCameraState, so a status not listed there
            // makes the camera Unconnectable.
            current.Cameras = current.Cameras.Select(d => UpdateIfMatch(d.MacAddressFromDevice == action.MacAddress, d, action)).ToList();
            current.OverheadCameras = current.OverheadCameras.Select(d => UpdateIfMatch(d.MacAddressFromDevice == action.MacAddress, d, action)).ToList();

            return current;

            Camera UpdateIfMatch(bool isMatch, Camera src, StandbyUpdatedAction action)
            {
                // fix warning
                if (isMatch && src != null)
                {
                    var camera = src!.Clone();
                    camera.State = StandbyStatusToCameraState(action.StandbyStatus);
                    return camera;
                }

                return src ?? new Camera();
            }
        }

        /// <summary>
        /// 渡されたカメラインスタンスを未接続モードに変える
        /// </summary>
        /// <param name="isMatch">mac address が一致したらの条件</param>
        /// <param name="src">更新を試みるカメラ</param>
        /// <returns>カメラ情報</returns>
        private Camera UpdateIfMatchCameraChangeVal(bool isMatch, Camera src, Camera? updateCamera = null)
        {
            // fix warning
            if (src != null)
            {
                // The returned camera is always a Clone of src, whether or not it matched, and
                // only the clone is changed.
                var camera = src!.Clone();

                if (isMatch)
                {
                    camera.State = CameraState.Unconnectable;
                    // A match resets the camera to Unconnectable and clears its tally state and
                    // device MAC.
                    camera = InitializeElementsAvailableFromInfo(camera, false);
                }

                // When updateCamera is given, the configured fields come from it, while State and
                // MAC stay from src unless the reset above cleared them.
                if (updateCamera != null)
                {
                    camera.DeviceType = updateCamera.DeviceType;
                    camera.CameraConnectionInformation = updateCamera.CameraConnectionInformation;
                    camera.SubDeviceConnectionInformation = updateCamera.SubDeviceConnectionInformation;
                    camera.Position = updateCamera.Position;
                    camera.Orientation = updateCamera.Orientation;
                    camera.VirtualCameraId = updateCamera.VirtualCameraId;
                }

                return camera;
            }

            return src ?? new Camera();
        }

        /// <summary>
        /// 情報から必ず要求する情報セットを初期値にする
        /// </summary>
        private Camera InitializeElementsAvailableFromInfo(Camera camera, bool keepMacAddress)
        {
            // A null input returns a new default Camera.
            if (camera == null)
            {
                return camera ?? new Camera();
            }

            // The camera is changed in place and returned, and every caller passes a fresh clone.
            camera.TallyLamp = false;
            camera.TallyLampMode = TallyLampState.Preview;
            // With keepMacAddress false, the device MAC becomes an empty string, and MAC-keyed
            // updates stop matching the camera.
            camera.MacAddressFromDevice = keepMacAddress ? camera.MacAddressFromDevice : string.Empty;

            return camera;
        }

        /// <summary>
        /// 通常カメラの情報一覧に登録時、または設定値の変更時IDが同じだったらカメラの状態を未接続にして返す
        /// IPアドレス不一致だったら状態を更新せず、必要値を初期化して返す
        /// </summary>
        /// <param name="cameras">更新対象カメラ一覧</param>
        /// <param name="updateCamera">今回新たに追加、変更対象とするカメラ</param>
        private Camera UpdateCameraWhenRegisteringOrChanging(List<Camera> cameras, Camera updateCamera)
        {
            // Example: a new Id is reset to Unconnectable with tally and MAC cleared. An existing
            // Id at the same IPv4 address keeps State and MAC and takes the incoming
            // configuration. An existing Id at a new address takes the configuration and is reset.
            var current = cameras.FirstOrDefault(c => c.Id == updateCamera.Id);
            if (current == null)
            {
                // The incoming camera itself is cloned and reset, because no current camera exists
                // to supply live values.
                return UpdateIfMatchCameraChangeVal(true, updateCamera);
            }
            else
            {
                // The current camera is the base, so its State and MAC survive when the address is
                // unchanged. The incoming camera supplies only the configured fields.
                return UpdateIfMatchCameraChangeVal(current.CameraConnectionInformation?.Address?.V4 != updateCamera.CameraConnectionInformation?.Address?.V4, current, updateCamera);
            }
        }

        /// <summary>
        /// 渡されたカメラインスタンスの変更する
        /// </summary>
        /// <param name="isMatch">mac address が一致したらの条件</param>
        /// <param name="src">更新を試みるカメラ</param>
        /// <param name="state">変更するカメラの機能ステート</param>
        /// <returns>カメラ情報</returns>
        private Camera UpdateIfMatch(bool isMatch, Camera src, CameraState state)
        {
            // fix warning
            if (isMatch && src != null)
            {
                // Only State changes on the clone, and other fields are kept as they were.
                var camera = src!.Clone();
                camera.State = state;
                return camera;
            }

            return src ?? new Camera();
        }

        /// <summary>
        /// EdgeBox Disconnectedアクションの処理
        /// </summary>
        private DeviceState EdgeBoxDisconnectedActionProc(DeviceState current)
        {
            // Camerasに登録されているカメラのConnectionStateをNoneに
            var copyCameras = CopyUtils.DeepCopy(current.Cameras);
            // The list is replaced by the copy from CopyUtils.DeepCopy before editing. When the
            // copy is null, the group is left as it was.
            if (copyCameras != null)
            {
                current.Cameras = copyCameras;
                foreach (var camera in current.Cameras!)
                {
                    // Both the camera connection and the sub-device connection are set to None.
                    // Camera State, the device MAC and the PTZ entries are not changed here.
                    if (camera.CameraConnectionInformation != null)
                        camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                    if (camera.SubDeviceConnectionInformation != null)
                        camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                }
            }

            // OverheadCamerasに登録されているカメラのConnectionStateをNoneに
            var copyOverheadCameras = CopyUtils.DeepCopy(current.OverheadCameras);
            // The overhead group gets the same treatment as the ordinary group, independently, so
            // one null copy does not stop the other group from updating.
            if (copyOverheadCameras != null)
            {
                current.OverheadCameras = copyOverheadCameras;
                foreach (var camera in current.OverheadCameras!)
                {
                    if (camera.CameraConnectionInformation != null)
                        camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                    if (camera.SubDeviceConnectionInformation != null)
                        camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                }
            }

            return new DeviceState(current);
        }

        /// <summary>
        /// スタンバイステータスを取り込みカメラステートに変換する
        /// </summary>
        /// <param name="s">変換対象ステータス</param>
        /// <returns>対象カメラステート</returns>
        private static CameraState StandbyStatusToCameraState(Standby.Status s)
        {
            // Idle maps to Connectable, and the other three listed statuses map to the camera
            // state of the same name. Any other value maps to Unconnectable.
            return s switch
            {
                Standby.Status.Idle => CameraState.Connectable,
                Standby.Status.Standby => CameraState.Standby,
                Standby.Status.SwitchStandby => CameraState.SwitchStandby,
                Standby.Status.SwitchIdle => CameraState.SwitchIdle,
                _ => CameraState.Unconnectable
            };
        }
    }
}
