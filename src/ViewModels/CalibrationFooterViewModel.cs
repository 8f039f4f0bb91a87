/*
 * Keeps the footer's run button and the calibration result dialog in step with the Redux store.
 * Four store subscriptions each watch their own slice of state: machine status, the calibration
 * and camera lists, the last completion time, and the display unit. The button is enabled only
 * while every registered camera, normal and overhead, has a calibration entry with exactly five
 * points. Pressing it marks measuring as on and dispatches the calibration request. A later status
 * or completion change then shows one result dialog and turns measuring off.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// フッター 常駐エリアの ViewModel
    /// </summary>
    public class CalibrationFooterViewModel : BindableBase
    {
        /// <summary>
        /// ストア
        /// </summary>
        private readonly IStore<State> _store;

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        private readonly IDialogService _dialogService;

        /// <summary>
        /// 実行ボタン活性化フラグ
        /// </summary>
        private bool _canExecute;
        /// <summary>
        /// Bound to the run button; every set also re-evaluates the command through
        /// ObservesProperty.
        /// </summary>
        public bool CanExecute
        {
            get => _canExecute;
            set => SetProperty(ref _canExecute, value);
        }

        /// <summary>
        /// 表示単位
        /// </summary>
        private DisplayUnit _displayUnit;
        public DisplayUnit DisplayUnit
        {
            get => _displayUnit;
            set => SetProperty(ref _displayUnit, value);
        }

        /// <summary>
        /// 実行ボタンクリック時コマンド
        /// </summary>
        private DelegateCommand _onExecutekButtonClicked;
        /// <summary>
        /// Created on first access; ObservesProperty raises CanExecuteChanged whenever CanExecute
        /// changes, so the button's enabled state follows the validation result.
        /// </summary>
        public DelegateCommand OnExecuteButtonClicked =>
            _onExecutekButtonClicked ??= new DelegateCommand(ExecuteButtonClicked, () => CanExecute)
                                            .ObservesProperty(() => CanExecute);


        // ============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store"></param>
        /// <param name="dialogService"></param>
        public CalibrationFooterViewModel(IStore<State> store, IDialogService dialogService)
        {
            // The subscriptions below are attached once and never disposed, so they live as long
            // as the store does.
            _store = store;
            _dialogService = dialogService;

            // ------ ステート変化ごとに分けて登録する ------

            // ① McoState.Status だけが変わったとき
            _store
                .DistinctUntilChanged(s => new { s.McoState.Status })
                .Subscribe(state =>
                {
                    // The result check reads IsMeasuring from the store after McoStateChanged, so a
                    // flag cleared there is already seen as off.
                    McoStateChanged(state.McoState.Status);
                    OnCompletedDialogOpened(_store.GetState().ApplicationState.IsMeasuring, state.CalibrationSettingState.Calibration.CalibrationResult?.Status, state.McoState.Status, state.ApplicationState.IsCameraMeasurementDialogOpened);
                });

            // ② Calibration/Cameras/OverheadCameras のいずれかが変わったとき
            _store
                .DistinctUntilChanged(s => new
                {
                    s.CalibrationSettingState.Calibration,
                    s.DeviceState.Cameras,
                    s.DeviceState.OverheadCameras
                })
                .Subscribe(state =>
                {
                    // Anonymous-type equality compares these members with their own Equals, so
                    // only a replaced list or Calibration instance triggers revalidation; changing
                    // an existing list in place does not.
                    UpdateCanExecute(state.CalibrationSettingState.Calibration, state.DeviceState);
                });

            // ③ CalibrationResult.LastCompletedTime だけが変わったとき
            _store
                .DistinctUntilChanged(s => new { s.CalibrationSettingState.Calibration.CalibrationResult?.LastCompletedTime })
                .Subscribe(state =>
                {
                    // Runs when a calibration completes, so the result dialog can appear even if
                    // the machine status does not change.
                    OnCompletedDialogOpened(state.ApplicationState.IsMeasuring, state.CalibrationSettingState.Calibration.CalibrationResult?.Status, state.McoState.Status, state.ApplicationState.IsCameraMeasurementDialogOpened);
                });

            // ④ DisplayUnit だけが変わったとき
            _store
                .DistinctUntilChanged(s => s.McoState.DisplayUnitSettings.DisplayUnit)
                .Subscribe(state =>
                {
                    UpdateDisplayUnit(state.McoState.DisplayUnitSettings.DisplayUnit);
                });
        }

        // ============================================================
        /// <summary>
        /// 実行ボタンクリックハンドラ
        /// </summary>
        private void ExecuteButtonClicked()
        {
            // 計測にて使用する各種値を取得する
            var calibration = _store.GetState().CalibrationSettingState.Calibration;

            // 計測中フラグ 更新
            _store.Dispatch(new UpdateIsMeasuringAction() { IsMeasuring = true });

            // キャリブレーションのアクションを MiddleLayer に送信する
            _store.Dispatch(new ExecuteCalibrationAction()
            {
                Distance = calibration.BaselineDistance,
                FloorMarkerId = calibration.FloorMarkerId,
                FlipMode = FlipMode.Invert
            });
        }

        /// <summary>
        /// カメラ登録状態の変更を検知
        /// </summary>
        /// <param name="calibration"></param>
        /// <param name="deviceState"></param>
        private void UpdateCanExecute(Calibration calibration, DeviceState deviceState)
        {
            // For example, two overhead cameras with Ids 1 and 2, where Id 2 has only four points,
            // give false and disable the button.
            CanExecute = IsValid(deviceState, calibration);
        }

        /// <summary>
        /// MCO ステータスの変更を検知
        /// </summary>
        /// <param name="status"></param>
        private void McoStateChanged(MachineStatus status)
        {
            // 初期状態 or 起動中ステータスの場合 計測中フラグ OFF
            if (status == MachineStatus.Initialized || status == MachineStatus.Booting)
            {
                // Clears a measuring flag that could otherwise stay on after the machine restarts
                // or resets mid-run.
                _store.Dispatch(new UpdateIsMeasuringAction() { IsMeasuring = false });
            }
        }

        /// <summary>
        /// 表示単位の変更を検知
        /// </summary>
        /// <param name="unit"></param>
        private void UpdateDisplayUnit(DisplayUnit unit)
        {
            this.DisplayUnit = unit;
        }

        /// <summary>
        /// キャリブレーション結果変更を検知した場合
        /// </summary>
        /// <param name="isMeasuring"></param>
        /// <param name="calibrationStatus"></param>
        /// <param name="machineStatus"></param>
        /// <param name="isCameraMeasurementDialogOpened"></param>
        private void OnCompletedDialogOpened(bool isMeasuring, CalibrationStatus? calibrationStatus, MachineStatus machineStatus, bool isCameraMeasurementDialogOpened)
        {
            // Shows nothing unless a run started here is still in progress, the machine is no
            // longer Busy, and the camera measurement dialog is closed.
            if (!isMeasuring || machineStatus == MachineStatus.Busy || isCameraMeasurementDialogOpened)
            {
                return;
            }

            // キャリブレーションステータスが範囲外の場合：Failure
            var message = calibrationStatus switch
            {
                CalibrationStatus.Success        => Resources.msg_calibrationSuccess,
                CalibrationStatus.InvalidParam   => Resources.msg_calibrationInvalidParam,
                CalibrationStatus.NotOptimized    => Resources.msg_calibrationNotOptimized,
                CalibrationStatus.Failure         => Resources.msg_calibrationFailure,
                _                                => Resources.msg_calibrationFailure
            };

            // ダイアログを表示する
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Queued at ContextIdle rather than shown at once, so the modal dialog opens after
                // the current state notification has finished.
                _dialogService.ShowDialog("MessageDialog", new DialogParameters
                {
                    { "message", message },
                    { "message-type", MessageType.Confirm },
                    { "button-type", MessageButtonType.Ok }
                }, res =>
                {
                });
            }), DispatcherPriority.ContextIdle);

            // Dispatched right away, before the queued dialog opens, so a second trigger from the
            // same completion sees IsMeasuring false and shows no duplicate dialog.
            _store.Dispatch(new UpdateIsMeasuringAction() { IsMeasuring = false });
        }

        /// <summary>
        /// 実行ボタン活性、非活性の条件をチェックする
        /// </summary>
        /// <returns></returns>
        private bool IsValid(DeviceState device, Calibration calib)
        {
            // A missing state part counts as invalid, which keeps the button disabled.
            if (device == null || calib == null) { return false; }

            // カメラ登録数分のチェック
            bool camOk  = ValidateCameraGroup(device.Cameras, calib.Cameras);
            // Overhead cameras go through the same rules as normal cameras; both groups must pass.
            bool ovrOk  = ValidateCameraGroup(device.OverheadCameras, calib.OverheadCameras);

            // If both device groups are empty, both checks return true and the button is enabled.
            return camOk && ovrOk;
        }

        /// <summary>
        /// Each camera in deviceCams must be found by Id in calibCams. Extra calibration entries
        /// with no matching device are ignored. A duplicate Id in calibCams makes ToDictionary
        /// throw.
        /// </summary>
        private bool ValidateCameraGroup(
            List<Camera> deviceCams,
            List<CalibrationCamera> calibCams)
        {
            // デバイス登録カメラがゼロならスキップ（OK）
            if (deviceCams == null || deviceCams.Count == 0) return true;

            // 計測対象が空ならスキップ（NG）
            if (calibCams == null || calibCams.Count == 0) return false;

            // calibCams を Id→CalibrationCamera の辞書に変換
            var calibMap = calibCams.ToDictionary(c => c.Id);

            // For example, device Ids 1 and 2 with calibration points of 5 and 5 pass, while 5 and
            // 6 fail because exactly five are required.
            foreach (var dc in deviceCams)
            {
                // 1) calibCams に対応するカメラがなければ NG
                if (!calibMap.TryGetValue(dc.Id, out var cc))
                    return false;

                // 2) Points が nullかつ 5本のマーカー点が揃っていなければ NG
                if (cc.Points == null || cc.Points.Count != 5)
                    return false;
            }
            // 全チェック通過
            return true;
        }
    }
}
