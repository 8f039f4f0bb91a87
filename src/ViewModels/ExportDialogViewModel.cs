/*
 * Prism dialog for choosing which setting groups to export. OnDialogOpened seeds the check flags
 * from the dialog parameters, and the IsCheckChanged command recomputes CanExportClick, which
 * gates the export command. Export opens the save dialog and, on confirm, dispatches an action
 * with the path and flags. The dialog then waits for the store to report DoesExportSuccess, closes
 * with OK, and dispatches ExportFinishedAction. The store subscription lives from construction
 * until OnDialogClosed.
 */
using System;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    public class ExportDialogViewModel : BindableBase, IDialogAware
    {
        #region private
        private readonly IStore<State> _store;
        private readonly ICommonFileDialogService _commonFileDialogService;
        /// <summary>
        /// One settings object is reused, and its FileName is read after ShowDialog returns true.
        /// </summary>
        private readonly SaveFileDialogSettings _saveFileDialogSettings
            = new SaveFileDialogSettings
            {
                Filter = Resources.fileFilterJson,
                Title = Resources.selectExportConfigurationFile,
            };
        /// <summary>
        /// Handle for the store subscription, disposed when the dialog closes.
        /// </summary>
        private readonly IDisposable _unsubscriber;
        private bool _doesExportSystemInformation = true;
        private bool _doesExportDeviceSetting = true;
        private bool _doesExportPositionSetting = true;
        private bool _doesExportRoleSetting = true;
        private bool _doesExportCalibrationSetting = true;
        private bool _canExportClick;
        private DelegateCommand _onExportButtonClicked;
        private DelegateCommand _onCancelButtonClicked;
        private DelegateCommand _isCheckChanged;
        #endregion

        #region コンストラクタ
        public ExportDialogViewModel(IStore<State> store, ICommonFileDialogService commonFileDialogService)
        {
            _store = store;
            _commonFileDialogService = commonFileDialogService;
            _unsubscriber = _store.DistinctUntilChanged(state => new
            {
                state.ApplicationState.DoesExportSuccess
            })
                .Subscribe(state => DoesExportSuccessStateChanged(state.ApplicationState.DoesExportSuccess));
            // Gives the initial enable state from the field defaults; all are true, so export
            // starts enabled.
            UpdateCanExportClick();
        }
        public event Action<IDialogResult> RequestClose;

        #endregion

        #region public
        /// <summary>
        /// システム情報を含めるかどうかを表す値（true:含める/false:含めない）
        /// </summary>
        public bool DoesExportSystemInformation { get => _doesExportSystemInformation; set { SetProperty(ref _doesExportSystemInformation, value); } }
        /// <summary>
        /// デバイス情報を含めるかどうかを表す値（true:含める/false:含めない）
        /// </summary>
        public bool DoesExportDeviceSetting
        {
            get => _doesExportDeviceSetting;
            set
            {
                // Unchecking device settings also unchecks position settings; checking device
                // settings again does not check position again.
                if (SetProperty(ref _doesExportDeviceSetting, value)
                    && value == false
                    && DoesExportPositionSetting == true)
                {
                    DoesExportPositionSetting = false;
                }
            }
        }
        /// <summary>
        /// 位置較正を含めるかどうかを表す値（true:含める/false:含めない）
        /// </summary>
        public bool DoesExportPositionSetting { get => _doesExportPositionSetting; set { SetProperty(ref _doesExportPositionSetting, value); } }
        /// <summary>
        /// ロール配置を含めるかどうかを表す値（true:含める/false:含めない）
        /// </summary>
        public bool DoesExportRoleSetting { get => _doesExportRoleSetting; set { SetProperty(ref _doesExportRoleSetting, value); } }
        /// <summary>
        /// ステージ・追従禁止区域を含めるかどうかを表す値（true:含める/false:含めない）
        /// </summary>
        public bool DoesExportStageAndNoTrackAreaSetting { get => _doesExportCalibrationSetting; set { SetProperty(ref _doesExportCalibrationSetting, value); } }
        /// <summary>
        /// Bound to the export command's can-execute through ObservesProperty.
        /// </summary>
        public bool CanExportClick { get => _canExportClick; set { SetProperty(ref _canExportClick, value); } }
        #endregion

        #region DelegateCommand
        public DelegateCommand OnExportButtonClicked
        {
            // ObservesProperty raises CanExecuteChanged whenever CanExportClick changes, so the
            // button enables or disables with it.
            get => _onExportButtonClicked ?? (_onExportButtonClicked = new DelegateCommand(ShowSaveFileDialog, () => CanExportClick).ObservesProperty(() => CanExportClick));
        }
        public DelegateCommand IsCheckChanged
        {
            // The flag setters don't recompute CanExportClick; only this command and the
            // constructor do.
            get => _isCheckChanged ?? (_isCheckChanged = new DelegateCommand(() => UpdateCanExportClick()));
        }
        public DelegateCommand OnCancelButtonClicked
        {
            get => _onCancelButtonClicked ?? (_onCancelButtonClicked = new DelegateCommand(() => CloseDialog(false)));
        }
        #endregion

        #region IDialogAware
        public string Title => Resources.export;
        public bool CanCloseDialog()
        {
            return true;
        }
        public void OnDialogClosed()
        {
            // Ends the store subscription so this dialog no longer reacts to export success.
            _unsubscriber.Dispose();
        }
        public void OnDialogOpened(IDialogParameters parameters)
        {
            DoesExportSystemInformation = parameters.GetValue<bool>(nameof(DoesExportSystemInformation));
            // Device is assigned before Position, so the Position parameter is applied last and
            // its value stands even when Device is false.
            DoesExportDeviceSetting = parameters.GetValue<bool>(nameof(DoesExportDeviceSetting));
            DoesExportPositionSetting = parameters.GetValue<bool>(nameof(DoesExportPositionSetting));
            DoesExportRoleSetting = parameters.GetValue<bool>(nameof(DoesExportRoleSetting));
            DoesExportStageAndNoTrackAreaSetting = parameters.GetValue<bool>(nameof(DoesExportStageAndNoTrackAreaSetting));
        }
        #endregion

        private void ShowSaveFileDialog()
        {
            // Returns true only when the user confirms a file.
            if (_commonFileDialogService.ShowDialog(_saveFileDialogSettings))
            {
                DispatchExportButtonClickedAction(_saveFileDialogSettings.FileName);
            }
            else
            {
                // OK以外の戻り値はキャンセル動作とする
                CloseDialog(false);
            }
        }
        private void DispatchExportButtonClickedAction(string filePath)
        {
            // The position flag is sent in the action's DoesExportCalibrationSetting field.
            _store.Dispatch(new ExportButtonClickedAction
            {
                FilePath = filePath,
                DoesSaveSystemInformation = DoesExportSystemInformation,
                DoesSaveDeviceSetting = DoesExportDeviceSetting,
                DoesExportCalibrationSetting = DoesExportPositionSetting,
                DoesSaveRoleSetting = DoesExportRoleSetting,
                DoesSaveStageAndNoTrackAreaSetting = DoesExportStageAndNoTrackAreaSetting,
            });
        }
        private void UpdateCanExportClick()
        {
            // Position settings are not part of this check. For example, with only position
            // checked, CanExportClick is false and export stays disabled.
            CanExportClick = DoesExportSystemInformation ||
                             DoesExportDeviceSetting ||
                             DoesExportRoleSetting ||
                             DoesExportStageAndNoTrackAreaSetting;
        }
        private void CloseDialog(bool isOK = true)
        {
            // true gives OK and false gives None; if nothing is listening to RequestClose, nothing
            // happens.
            RequestClose?.Invoke(new DialogResult(isOK ? ButtonResult.OK : ButtonResult.None));
        }
        private void DoesExportSuccessStateChanged(bool doesExportSuccess)
        {
            // A false value does nothing; on true the dialog closes with OK before
            // ExportFinishedAction is dispatched.
            if (doesExportSuccess)
            {
                CloseDialog();
                _store.Dispatch(new ExportFinishedAction());
            }
        }
    }
}
