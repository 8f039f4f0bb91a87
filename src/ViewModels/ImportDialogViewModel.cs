/*
 * Prism dialog for choosing which setting groups of the loaded import file to apply. It opens once
 * the chosen file has been read (ImportConfig.Status Loaded); the groups the file holds are
 * offered and checked. Import dispatches ImportButtonClickedAction, which stops the polling; when
 * the store reports Ready the dialog dispatches ImportConfigReadyAction with the checked groups.
 * Done restarts the status polling and closes the dialog with OK; Error restarts the polling and
 * shows the failure, leaving the dialog open. The store subscription lives from construction
 * until OnDialogClosed.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    public class ImportDialogViewModel : BindableBase, IDialogAware
    {
        #region private
        private readonly IStore<State> _store;
        /// <summary>
        /// Handle for the store subscription, disposed when the dialog closes.
        /// </summary>
        private readonly IDisposable _unsubscriber;
        private bool _existSystemInformation;
        private bool _existDeviceSetting;
        private bool _existCalibrationSetting;
        private bool _existRoleSetting;
        private bool _existStageAndNoTrackAreaSetting;
        private bool _doesImportSystemInformation;
        private bool _doesImportDeviceSetting;
        private bool _doesImportCalibrationSetting;
        private bool _doesImportRoleSetting;
        private bool _doesImportStageAndNoTrackAreaSetting;
        private bool _canImportClick;
        private bool _isImporting;
        private string _resultMessage = string.Empty;
        private DelegateCommand _onImportButtonClicked;
        private DelegateCommand _onCancelButtonClicked;
        private DelegateCommand _isCheckChanged;
        #endregion

        #region コンストラクタ
        public ImportDialogViewModel(IStore<State> store)
        {
            _store = store;
            _unsubscriber = _store.DistinctUntilChanged(state => new
            {
                state.ApplicationState.ImportConfig.Status
            })
                .Subscribe(state => ImportStatusChanged(state.ApplicationState.ImportConfig.Status));
        }
        public event Action<IDialogResult> RequestClose;

        #endregion

        #region public
        /// <summary>
        /// 読み込んだファイルにシステム情報があるか
        /// </summary>
        public bool ExistSystemInformation { get => _existSystemInformation; set { SetProperty(ref _existSystemInformation, value); } }
        /// <summary>
        /// 読み込んだファイルにデバイス情報があるか
        /// </summary>
        public bool ExistDeviceSetting { get => _existDeviceSetting; set { SetProperty(ref _existDeviceSetting, value); } }
        /// <summary>
        /// 読み込んだファイルに位置較正があるか
        /// </summary>
        public bool ExistCalibrationSetting { get => _existCalibrationSetting; set { SetProperty(ref _existCalibrationSetting, value); } }
        /// <summary>
        /// 読み込んだファイルにロール配置があるか
        /// </summary>
        public bool ExistRoleSetting { get => _existRoleSetting; set { SetProperty(ref _existRoleSetting, value); } }
        /// <summary>
        /// 読み込んだファイルにステージ・追従禁止区域があるか
        /// </summary>
        public bool ExistStageAndNoTrackAreaSetting { get => _existStageAndNoTrackAreaSetting; set { SetProperty(ref _existStageAndNoTrackAreaSetting, value); } }
        /// <summary>
        /// システム情報を取り込むかどうかを表す値（true:取り込む/false:取り込まない）
        /// </summary>
        public bool DoesImportSystemInformation { get => _doesImportSystemInformation; set { SetProperty(ref _doesImportSystemInformation, value); } }
        /// <summary>
        /// デバイス情報を取り込むかどうかを表す値（true:取り込む/false:取り込まない）
        /// </summary>
        public bool DoesImportDeviceSetting
        {
            get => _doesImportDeviceSetting;
            set
            {
                // Calibration is written with the device settings only, so unchecking the device
                // settings unchecks it too.
                if (SetProperty(ref _doesImportDeviceSetting, value) && value == false)
                {
                    DoesImportCalibrationSetting = false;
                }
            }
        }
        /// <summary>
        /// 位置較正を取り込むかどうかを表す値（true:取り込む/false:取り込まない）
        /// </summary>
        public bool DoesImportCalibrationSetting { get => _doesImportCalibrationSetting; set { SetProperty(ref _doesImportCalibrationSetting, value); } }
        /// <summary>
        /// ロール配置を取り込むかどうかを表す値（true:取り込む/false:取り込まない）
        /// </summary>
        public bool DoesImportRoleSetting { get => _doesImportRoleSetting; set { SetProperty(ref _doesImportRoleSetting, value); } }
        /// <summary>
        /// ステージ・追従禁止区域を取り込むかどうかを表す値（true:取り込む/false:取り込まない）
        /// </summary>
        public bool DoesImportStageAndNoTrackAreaSetting { get => _doesImportStageAndNoTrackAreaSetting; set { SetProperty(ref _doesImportStageAndNoTrackAreaSetting, value); } }
        /// <summary>
        /// Bound to the import command's can-execute through ObservesProperty.
        /// </summary>
        public bool CanImportClick { get => _canImportClick; set { SetProperty(ref _canImportClick, value); } }
        /// <summary>
        /// True from the import click until the store reports Done or Error.
        /// </summary>
        public bool IsImporting { get => _isImporting; set { SetProperty(ref _isImporting, value); } }
        /// <summary>
        /// 取り込み結果の表示文字列（失敗時のみ）
        /// </summary>
        public string ResultMessage { get => _resultMessage; set { SetProperty(ref _resultMessage, value); } }
        #endregion

        #region DelegateCommand
        public DelegateCommand OnImportButtonClicked
        {
            get => _onImportButtonClicked ?? (_onImportButtonClicked = new DelegateCommand(DispatchImportButtonClickedAction, () => CanImportClick).ObservesProperty(() => CanImportClick));
        }
        public DelegateCommand IsCheckChanged
        {
            get => _isCheckChanged ?? (_isCheckChanged = new DelegateCommand(() => UpdateCanImportClick()));
        }
        public DelegateCommand OnCancelButtonClicked
        {
            get => _onCancelButtonClicked ?? (_onCancelButtonClicked = new DelegateCommand(() => CloseDialog(false), () => !IsImporting).ObservesProperty(() => IsImporting));
        }
        #endregion

        #region IDialogAware
        public string Title => Resources.import;
        /// <summary>
        /// The dialog stays open while an import runs, since it dispatches the import's next step.
        /// </summary>
        public bool CanCloseDialog()
        {
            return !IsImporting;
        }
        public void OnDialogClosed()
        {
            _unsubscriber.Dispose();
        }
        /// <summary>
        /// Offers and checks every group the loaded file holds.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            ImportConfig importConfig = _store.GetState().ApplicationState.ImportConfig;
            ExistSystemInformation = DoesImportSystemInformation = importConfig.ExistSystemInformation;
            ExistDeviceSetting = DoesImportDeviceSetting = importConfig.ExistDeviceSetting;
            ExistCalibrationSetting = DoesImportCalibrationSetting = importConfig.ExistDeviceSetting && importConfig.ExistCaibrationSetting;
            ExistRoleSetting = DoesImportRoleSetting = importConfig.ExistRoleSetting;
            ExistStageAndNoTrackAreaSetting = DoesImportStageAndNoTrackAreaSetting = importConfig.ExistStageNoTrackAreaSetting;
            UpdateCanImportClick();
        }
        #endregion

        private void DispatchImportButtonClickedAction()
        {
            IsImporting = true;
            ResultMessage = string.Empty;
            UpdateCanImportClick();
            _store.Dispatch(new ImportButtonClickedAction
            {
                DoesImportDeviceSetting = DoesImportDeviceSetting,
            });
        }
        /// <summary>
        /// Follows the import through the statuses the reducers set; statuses reached without an
        /// import click from this dialog are ignored.
        /// </summary>
        private void ImportStatusChanged(ImportStatus? status)
        {
            if (!IsImporting)
            {
                return;
            }
            switch (status)
            {
                case ImportStatus.Ready:
                    // Dispatched after the current state notification has reached every
                    // subscriber, since the import writes files and dispatches the reloads.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _store.Dispatch(new ImportConfigReadyAction
                        {
                            DoesImportSystemInformation = DoesImportSystemInformation,
                            DoesImportDeviceSetting = DoesImportDeviceSetting,
                            DoesImportCalibrationSetting = DoesImportCalibrationSetting,
                            DoesImportRoleSetting = DoesImportRoleSetting,
                            DoesImportStageAndNoTrackAreaSetting = DoesImportStageAndNoTrackAreaSetting,
                        });
                    }), DispatcherPriority.ContextIdle);
                    break;
                case ImportStatus.Done:
                    // The import stopped the status polling; it is started again whatever the
                    // outcome.
                    IsImporting = false;
                    _store.Dispatch(new StartStatusRequestedAction());
                    CloseDialog();
                    break;
                case ImportStatus.Error:
                    IsImporting = false;
                    ResultMessage = Resources.failed;
                    UpdateCanImportClick();
                    _store.Dispatch(new StartStatusRequestedAction());
                    break;
            }
        }
        private void UpdateCanImportClick()
        {
            // As in the export dialog, calibration alone is not enough to import.
            CanImportClick = !IsImporting &&
                             (DoesImportSystemInformation ||
                              DoesImportDeviceSetting ||
                              DoesImportRoleSetting ||
                              DoesImportStageAndNoTrackAreaSetting);
        }
        private void CloseDialog(bool isOK = true)
        {
            RequestClose?.Invoke(new DialogResult(isOK ? ButtonResult.OK : ButtonResult.None));
        }
    }
}
