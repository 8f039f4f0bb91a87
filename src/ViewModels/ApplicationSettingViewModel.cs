/*
 * Backs the application settings page: the version text, settings import and export, and the two
 * retarget policy switches. Import takes two steps: the file dialog dispatches the chosen path,
 * and the import dialog opens only when the store later reports ImportConfig.Status as Loaded. The
 * switch properties mirror McoState.Settings.RetargetPolicy. Toggling one dispatches a request
 * that carries both values, taking the other from its mirrored property, and the property follows
 * once the store changes.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels;

public class ApplicationSettingViewModel : BindableBase
{
    private readonly IStore<State>? _store;
    private readonly IDialogService _dialogService;
    private readonly ICommonFileDialogService? _commonFileDialogService;

    private string? _applicationVersion;
    private DelegateCommand? _onExportDialogExecutionClicked;
    private DelegateCommand? _onImportDialogExecutionClicked;
    private DelegateCommand<bool?>? _onRetargetPolicySubjectOrderChangeChanged;
    private DelegateCommand<bool?>? _onRetargetPolicyStageEntryChanged;

    private bool _isRetargetPolicySubjectOrderChangeOn;
    private bool _isRetargetPolicyStageEntryOn;

    public ApplicationSettingViewModel(IStore<State>? store, IDialogService dialogService,
        ICommonFileDialogService? commonFileDialogService)
    {
        _store = store;
        _dialogService = dialogService;
        _commonFileDialogService = commonFileDialogService;

        // StateChanged runs only when ImportConfig differs from the previous one by its own
        // equality, so one load opens the import dialog once and not on every dispatch.
        _store.DistinctUntilChanged(state => new { state.ApplicationState.ImportConfig }).Subscribe(state =>
        {
            StateChanged(state.ApplicationState.ImportConfig);
        });

        _store.DistinctUntilChanged(state => new { state.McoState.Settings.RetargetPolicy.SubjectOrderChange })
            .Subscribe(state => { IsRetargetPolicySubjectOrderChangeOn = state.McoState.Settings.RetargetPolicy.SubjectOrderChange; });
        
        _store.DistinctUntilChanged(state => new { state.McoState.Settings.RetargetPolicy.StageEntry })
            .Subscribe(state => { IsRetargetPolicyStageEntryOn = state.McoState.Settings.RetargetPolicy.StageEntry; });

        ApplicationVersion = Resources.version + Assembly.GetExecutingAssembly().GetName().Version;
    }

    public string? ApplicationVersion
    {
        get => _applicationVersion;
        set => SetProperty(ref _applicationVersion, value);
    }

    public bool IsRetargetPolicySubjectOrderChangeOn
    {
        get => _isRetargetPolicySubjectOrderChangeOn;
        set => SetProperty(ref _isRetargetPolicySubjectOrderChangeOn, value);
    }
    
    public bool IsRetargetPolicyStageEntryOn
    {
        get => _isRetargetPolicyStageEntryOn;
        set => SetProperty(ref _isRetargetPolicyStageEntryOn, value);
    }

    public DelegateCommand OnImportDialogExecutionClicked
    {
        get { return _onImportDialogExecutionClicked ??= new DelegateCommand(ShowOpenFileDialog); }
    }

    public DelegateCommand OnExportDialogExecutionClicked
    {
        get { return _onExportDialogExecutionClicked ??= new DelegateCommand(OpenExportDialog); }
    }

    public DelegateCommand<bool?> OnRetargetPolicySubjectOrderChangeChanged
    {
        get
        {
            // A null checkbox value is treated as off.
            return _onRetargetPolicySubjectOrderChangeChanged ??=
                new DelegateCommand<bool?>(value => RetargetPolicySubjectOrderChangeChanged(value ?? false));
        }
    }
    
    public DelegateCommand<bool?> OnRetargetPolicyStageEntryChanged
    {
        get
        {
            return _onRetargetPolicyStageEntryChanged ??=
                new DelegateCommand<bool?>(value => RetargetPolicyStageEntryChanged(value ?? false));
        }
    }

    private void OpenExportDialog()
    {
        // Every export section starts selected, and the callback ignores the dialog result.
        DialogParameters dlgParameters = new()
        {
            { "DoesExportSystemInformation", true },
            { "DoesExportDeviceSetting", true },
            { "DoesExportPositionSetting", true },
            { "DoesExportRoleSetting", true },
            { "DoesExportStageAndNoTrackAreaSetting", true }
        };
        
        _dialogService.ShowDialog("ExportDialog", dlgParameters, _ => { });
    }

    private void ShowOpenFileDialog()
    {
        OpenFileDialogSettings dialogSettings = new()
        {
            Filter = Resources.fileFilterJson,
            Title = Resources.selectImportConfigurationFile
        };

        // The dispatch happens only when the dialog returns true, and FileName is read from the
        // same settings object the dialog was given.
        if (_commonFileDialogService!.ShowDialog(dialogSettings))
        {
            _store!.Dispatch(new ImportFileSelectedAction()
            {
                SelectedFilePath = dialogSettings.FileName
            });
        }
    }

    private void OpenImportDialog()
    {
        // BeginInvoke returns at once and queues the dialog at ContextIdle, so it opens after the
        // dispatcher's pending higher-priority work and not inside the store subscription
        // callback.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            _dialogService.ShowDialog("ImportDialog", null, _ => { });
        }), DispatcherPriority.ContextIdle);
    }

    private void RetargetPolicySubjectOrderChangeChanged(bool onOff)
    {
        // Sending both fields keeps the other policy at its last mirrored value; this switch
        // itself changes only when the store's RetargetPolicy changes.
        _store!.Dispatch(new UpdateMcoSettingsRetargetPolicyRequestedAction()
        {
            ModifyPolicy = new RetargetPolicy()
            {
                SubjectOrderChange = onOff,
                StageEntry = IsRetargetPolicyStageEntryOn
            }
        });
    }
    
    private void RetargetPolicyStageEntryChanged(bool onOff)
    {
        _store!.Dispatch(new UpdateMcoSettingsRetargetPolicyRequestedAction()
        {
            ModifyPolicy = new RetargetPolicy()
            {
                SubjectOrderChange = IsRetargetPolicySubjectOrderChangeOn,
                StageEntry = onOff
            }
        });
    }
    
    private void StateChanged(ImportConfig importConfig)
    {
        // Any other import status does nothing here.
        if (importConfig.Status == ImportStatus.Loaded)
        {
            OpenImportDialog();
        }
    }
}
