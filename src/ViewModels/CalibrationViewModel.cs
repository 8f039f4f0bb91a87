/*
 * Keeps the calibration screen's button states in step with the Redux store and turns button
 * clicks into dispatched actions or dialogs. The constructor sets up five DistinctUntilChanged
 * subscriptions; each watches one slice of state and calls one Update method, which sets a
 * bindable property. The register, fetch and pre-check commands use those properties as their
 * CanExecute and re-query them through ObservesProperty. Registering reads the pending stage and
 * no-track-area values from one state snapshot and sends them in two request actions. The
 * pre-check highlight is sticky: pending differences turn it on, and only a pre-check click turns
 * it off.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using RoleSettingApp.ViewModels.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// キャリブレーション設定画面のViewModel
    /// </summary>
    public class CalibrationViewModel : BindableBase
    {
        private readonly IStore<State> _store;
        private readonly IDialogService _dialogService;

        // キャリブレーション設定のタブが操作できるかどうか
        private bool _isTabEnabled = true;

        // 「本体に登録」ボタンコンポーネント制御関連
        private bool _canRegisterMco = true;
        private DelegateCommand? _onRegisterMcoButtonClicked;

        // 「本体から取得」ボタンコンポーネント制御関連
        private bool _canGetLatestSetting = true;
        private DelegateCommand? _onGetLatestSettingButtonClicked;

        // 「事前確認」ボタンコンポーネント制御関連
        private bool _canVerifyPrerequisites = true;
        private DelegateCommand? _onVerifyPrerequisitesButtonClicked;
        private bool _isVerifyPrerequisitesPrimary;

        // 「カメラ計測」ボタンコンポーネント制御関連
        private bool _canCameraMeasurement = true;
        private DelegateCommand? _onCameraMeasurementClicked;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="store">ステート管理</param>
        /// <param name="dialogService">ダイアログ管理</param>
        public CalibrationViewModel(IStore<State> store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;

            // The register check depends on both the pending values and the display unit, because
            // the allowed ranges come from a per-unit profile. The anonymous key compares its
            // members with Equals, so the subscription runs only when one of them actually
            // changes.
            _store.DistinctUntilChanged(state => new
            {
                state.CalibrationSettingState,
                state.McoState.DisplayUnitSettings.DisplayUnit
            }).Subscribe(state =>
            {
                // Fetching from the device is offered only while local values differ from the
                // device, so there is something to overwrite.
                UpdateCanGetLatestSetting(state.CalibrationSettingState.HasDifference);
                UpdateCanRegisterMco(state.CalibrationSettingState, state.McoState.DisplayUnitSettings.DisplayUnit);
            });

            // Keyed on the whole DeviceState, so any device change re-checks the camera lists, not
            // just changes to the lists themselves.
            _store.DistinctUntilChanged(state => new { state.DeviceState }).Subscribe(state =>
            {
                UpdateCanCameraMeasurement(state.DeviceState.Cameras, state.DeviceState.OverheadCameras);
            });

            // Pre-check stays disabled until overhead camera positions are known.
            _store.DistinctUntilChanged(state => new { state.DeviceState.HasOverheadCamerasPosition }).Subscribe(state =>
            {
                UpdateCanVerifyPrerequisites(state.DeviceState.HasOverheadCamerasPosition);
            });

            // Either a pending stage change or a changed overhead camera position can turn on the
            // pre-check highlight.
            _store.DistinctUntilChanged(state => new
            {
                state.CalibrationSettingState.StageHasDifference,
                state.DeviceState.OverheadCamerasPositionHasDifference
            }).Subscribe(state =>
            {
                UpdateIsVerifyPrerequisitesPrimary(state.CalibrationSettingState.StageHasDifference, state.DeviceState.OverheadCamerasPositionHasDifference);
            });

            // The whole tab is locked while a measurement runs, so settings cannot be edited
            // mid-measurement.
            _store.DistinctUntilChanged(state => new { state.ApplicationState.IsMeasuring })
                .Subscribe(state =>
            {
                UpdateIsTabEnabled(state.ApplicationState.IsMeasuring);
            });
        }

        /// <summary>
        /// 本画面全体の有効可否
        /// </summary>
        public bool IsTabEnabled
        {
            get { return _isTabEnabled; }
            set { SetProperty(ref _isTabEnabled, value); }
        }

        /// <summary>
        /// 「本体に登録」ボタンの有効可否
        /// </summary>
        public bool CanRegisterMco
        {
            get { return _canRegisterMco; }
            set { SetProperty(ref _canRegisterMco, value); }
        }

        /// <summary>
        /// 「本体に登録」ボタンの押下イベント
        /// </summary>
        public DelegateCommand OnRegisterMcoButtonClicked => _onRegisterMcoButtonClicked ??= new DelegateCommand(RegisterMcoButtonClicked, () => CanRegisterMco).ObservesProperty(() => CanRegisterMco);

        /// <summary>
        /// 「本体から取得」ボタンの有効可否
        /// </summary>
        public bool CanGetLatestSetting
        {
            get { return _canGetLatestSetting; }
            set { SetProperty(ref _canGetLatestSetting, value); }
        }

        /// <summary>
        /// 「本体から取得」ボタンの押下イベント
        /// </summary>
        public DelegateCommand OnGetLatestSettingButtonClicked => _onGetLatestSettingButtonClicked ??= new DelegateCommand(GetLatestSettingButtonClicked, () => CanGetLatestSetting).ObservesProperty(() => CanGetLatestSetting);

        /// <summary>
        /// 「事前確認」ボタンの有効可否
        /// </summary>
        public bool CanVerifyPrerequisites
        {
            get { return _canVerifyPrerequisites; }
            set { SetProperty(ref _canVerifyPrerequisites, value); }
        }

        /// <summary>
        /// 事前確認ボタンをアクティブで表示するかどうか
        /// </summary>
        public bool IsVerifyPrerequisitesPrimary
        {
            get { return _isVerifyPrerequisitesPrimary; }
            set { SetProperty(ref _isVerifyPrerequisitesPrimary, value); }
        }

        /// <summary>
        /// 「事前確認」ボタンの押下イベント
        /// </summary>
        public DelegateCommand OnVerifyPrerequisitesButtonClicked => _onVerifyPrerequisitesButtonClicked ??= new DelegateCommand(VerifyPrerequisitesButtonClicked, () => CanVerifyPrerequisites).ObservesProperty(() => CanVerifyPrerequisites);

        /// <summary>
        /// カメラ計測ボタン有効可否
        /// </summary>
        public bool CanCameraMeasurement
        {
            get { return _canCameraMeasurement; }
            set { SetProperty(ref _canCameraMeasurement, value); }
        }

        /// <summary>
        /// 「カメラ計測」ボタンの押下イベント
        /// </summary>
        public DelegateCommand OnCameraMeasurementClicked => _onCameraMeasurementClicked ??= new DelegateCommand(() => OpenCameraMeasurementDialog());

        /// <summary>
        /// 設定可能値として妥当性を示します
        /// </summary>
        /// <param name="width">幅 単位はｍ</param>
        /// <param name="height">高さ 単位はｍ</param>
        /// <param name="offsetX">横オフセット 単位はｍ</param>
        /// <param name="offsetY">縦オフセット 単位はｍ</param>
        /// <param name="profile">表示単位系のプロファイル</param>
        private static bool IsCalibrationSettingValid(double width, double height, double offsetX, double offsetY, CalibrationParameterProfile profile)
        {
            // All eight bounds are inclusive, and every one must hold. For example, with WidthMin
            // 1 and WidthMax 20, a width of 20 passes and 20.01 fails. A NaN value fails every
            // comparison, so it is rejected.
            return width >= profile.WidthMin &&
                   width <= profile.WidthMax &&
                   height >= profile.HeightMin &&
                   height <= profile.HeightMax &&
                   offsetX >= profile.HorizontalOffsetMin &&
                   offsetX <= profile.HorizontalOffsetMax &&
                   offsetY >= profile.VerticalOffsetMin &&
                   offsetY <= profile.VerticalOffsetMax;
        }

        /// <summary>
        /// 「本体に登録」ボタンの押下イベント
        /// </summary>
        private void RegisterMcoButtonClicked()
        {
            // Both dispatches read this one snapshot, so the second action still carries values
            // from before the first dispatch changed the store.
            var calibrationSettingState = _store.GetState().CalibrationSettingState; // 設定の保留を操作中の状態を保存

            // The stage request is dispatched first and the no-track-area request second; each
            // carries only the pending values, not the device values.
            _store.Dispatch(new UpdateStageSettingsRequestedAction() // Stage を登録
            {
                Modify = calibrationSettingState.ModStage
            });
            _store.Dispatch(new UpdateNoTrackAreasRequestedAction() // NoTrackAreas を登録
            {
                ModifyList = calibrationSettingState.ModNoTrackAreas
            });
        }

        /// <summary>
        /// 「本体から取得」ボタンの押下イベント
        /// </summary>
        private void GetLatestSettingButtonClicked()
        {
            // Only announces the click; reducers or middleware decide how the device settings are
            // fetched.
            _store.Dispatch(new ClickedGetLastCalibrationSettingButtonAction());
        }

        /// <summary>
        /// 「事前確認」ボタンの押下イベント
        /// </summary>
        private void VerifyPrerequisitesButtonClicked()
        {
            // ShowDialog returns only after the dialog closes, so the highlight is cleared once
            // the pre-check dialog has ended.
            OpenVerifyPrerequisitesDialog();
            IsVerifyPrerequisitesPrimary = false;
        }

        /// <summary>
        /// 現在の値から「本体から取得」ボタンの状態を更新します
        /// </summary>
        /// <param name="hasDiff">デバイス値が保留中かどうか</param>
        private void UpdateCanGetLatestSetting(bool hasDiff)
        {
            // A direct copy of the pending-difference flag.
            CanGetLatestSetting = hasDiff;
        }

        /// <summary>
        /// 現在の値から「本体に登録」ボタンの状態を更新します
        /// </summary>
        /// <param name="state">キャリブレーション情報</param>
        /// <param name="displayUnit">表示単位系</param>
        private void UpdateCanRegisterMco(CalibrationSettingState state, DisplayUnit displayUnit)
        {
            // The profile supplies the min and max ranges for the current display unit.
            var profile = CalibrationParameterResolver.Resolve(displayUnit);

            // Each stage value goes through CmToM before it is checked against the profile.
            var stageValid = IsCalibrationSettingValid(state.ModStage.Width.CmToM(), state.ModStage.Height.CmToM(), state.ModStage.HorizontalOffset.CmToM(), state.ModStage.VerticalOffset.CmToM(), profile);
            // Areas whose shape is None are skipped. An empty list, or one with only None shapes,
            // makes All return true.
            var noTrakcAreasValid = state.ModNoTrackAreas.Where(a => a.Shape != Shape.None).All(a => IsCalibrationSettingValid(a.Width.CmToM(), a.Height.CmToM(), a.HorizontalOffset.CmToM(), a.VerticalOffset.CmToM(), profile));
            // Valid values alone are not enough; with no pending difference there is nothing to
            // register, so the button stays off.
            CanRegisterMco = state.HasDifference && stageValid && noTrakcAreasValid;
        }

        /// <summary>
        /// 現在の値から「カメラ計測表示」ボタンの状態を更新します
        /// </summary>
        /// <param name="cameras">直近リストアップされたカメラ一覧</param>
        /// <param name="overheadCameras">直近リストアップされた上方カメラ一覧</param>
        private void UpdateCanCameraMeasurement(List<Camera> cameras, List<Camera> overheadCameras)
        {
            // One camera in either list is enough; both lists empty disables the button.
            CanCameraMeasurement = cameras.Count > 0 || overheadCameras.Count > 0;
        }

        /// <summary>
        /// カメラ計測画面を表示する
        /// </summary>
        private void OpenCameraMeasurementDialog()
        {
            // Opened by registered name, with no parameters and no close callback.
            _dialogService.ShowDialog("CameraMeasurementDialog", null, null);
        }

        /// <summary>
        /// The tab is the exact inverse of the measuring flag.
        /// </summary>
        private void UpdateIsTabEnabled(bool isMeasuring)
        {
            IsTabEnabled = !isMeasuring;
        }

        /// <summary>
        /// 「事前確認」ボタンの表示状態を更新
        /// </summary>
        /// <param name="hasStageDiff"> Stage が保留中かどうか</param>
        /// <param name="hasDeviceDiff">デバイス値が保留中かどうか</param>
        private void UpdateIsVerifyPrerequisitesPrimary(bool hasStageDiff, bool hasDeviceDiff)
        {
            // OR-assignment only ever sets the flag. If a difference turns it true and both flags
            // later become false, it stays true until the pre-check click resets it.
            IsVerifyPrerequisitesPrimary |= hasStageDiff || hasDeviceDiff;
        }

        /// <summary>
        /// 現在の値から「事前確認」ボタンの有効可否を更新
        /// </summary>
        /// <param name="hasDevicePos">カメラ配置情報取得済みかどうか</param>
        private void UpdateCanVerifyPrerequisites(bool hasDevicePos)
        {
            // A direct copy of whether camera positions have been obtained.
            CanVerifyPrerequisites = hasDevicePos;
        }

        /// <summary>
        /// 事前確認ダイアログを表示
        /// </summary>
        private void OpenVerifyPrerequisitesDialog()
        {
            // Dispatched before the dialog opens, so the dialog starts in the fetching state.
            _store.Dispatch(new VerificationFetchingAction()); // 結果表示モードをフェッチ
            _dialogService.ShowDialog("VerifyPrerequisitesDialog", null, null);
        }
    }
}
