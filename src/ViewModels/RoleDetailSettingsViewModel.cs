/*
 * Presents and edits the settings of the selected camera row held in a Redux store, as a Prism
 * view model bound to a WPF panel. Data moves one way: store subscriptions copy the selected role,
 * the edit state, the role list and the machine status into bindable properties. User edits go
 * back only as actions dispatched from commands. While UpdateSelectedRow copies a row in, the
 * shared _isSelecting flag is raised, so commands fired by controls reacting to those programmatic
 * changes dispatch nothing. Command availability hangs on CanDetailChange, IsPtzEnable and
 * CanFaceDirectionParams, each re-queried through ObservesProperty, and pan, tilt and zoom can
 * also be set through a dialog whose result goes out as one action.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using RoleSettingApp.Models;
using System.Windows;
using Prism.Services.Dialogs;

namespace RoleSettingApp.ViewModels
{
  /// <summary>
  /// Holds no authoritative copy of the role: every property is a display mirror of the store,
  /// overwritten whenever the selected row changes, and edits take effect only through the
  /// dispatched actions.
  /// </summary>
  public class RoleDetailSettingsViewModel : BindableBase
  {
    /// <summary>
    /// Read only through the four subscriptions made in the constructor and written only through
    /// Dispatch; the view model never changes state objects directly.
    /// </summary>
    private readonly IStore<State> _store;

    /// <summary>
    /// Used only by CameraSettingButtonClicked to open the pan, tilt and zoom dialog.
    /// </summary>
    private readonly IDialogService _dialogService;

    /// <summary>
    /// 選択中フラグ
    /// Value値が変化した時、メッセージを送信しない
    /// </summary>
    private bool _isSelecting = false;

    /// <summary>
    /// カメラID
    /// </summary>
    private int _currentRoleId;

    /// <summary>
    /// カメラIDの変更 可か
    /// </summary>
    private bool _canDetailChange;

    /// <summary>
    /// FreeのGridの表示
    /// </summary>
    private bool _isFreeVisible;

    /// <summary>
    /// FixのGridの表示
    /// </summary>
    private bool _isFixVisible;

    /// <summary>
    /// FollowのGridの表示
    /// </summary>
    private bool _isFollowVisible;

    /// <summary>
    /// PTZ操作 可か
    /// </summary>
    private bool _isPtzEnable;

    /// <summary>
    /// 役割
    /// </summary>
    private RolePost? _currentRolePost;

    /// <summary>
    /// カメラ名称
    /// </summary>
    private string? _roleName;

    /// <summary>
    /// PAN位置
    /// </summary>
    private string? _panPosition;

    /// <summary>
    /// TILT位置
    /// </summary>
    private string? _tiltPosition;

    /// <summary>
    /// ZOOM位置
    /// </summary>
    private string? _zoomPosition;

    /// <summary>
    /// Follow構図
    /// </summary>
    private FollowerComposition? _currentFollowComposition;

    /// <summary>
    /// Follow構図を変更可
    /// グループ化状態で構図種類リストの配置変更を禁止とする
    /// </summary>
    private bool _cannFollowComposition = true;

    /// <summary>
    /// Followの顔向きのパラメータを変更 可か
    /// グループ化状態で構図種類リストの配置変更を禁止とする
    /// </summary>
    private bool _canFaceDirectionParams;

    /// <summary>
    /// Followの任意構図のパラメータを変更 可か
    /// グループ化状態で構図種類リストの配置変更を禁止とする
    /// </summary>
    private bool _canManualCompositionParams;

    /// <summary>
    /// Follow顔向き感度
    /// </summary>
    private double _currentFollowFaceDirectionSensitivity;

    /// <summary>
    /// 現在のFollow顔向き感度の表示文字列
    /// </summary>
    private string? _displayCurrentFollowFaceDirectionSensitivity;

    /// <summary>
    /// Follow顔向き感度 最大値
    /// </summary>
    private double _followFaceDirectionSensitivityMaxValue;

    /// <summary>
    /// Follow顔向き感度 最小値
    /// </summary>
    private double _followFaceDirectionSensitivityMinValue;

    /// <summary>
    /// Follow顔向き感度 値の刻み幅
    /// </summary>
    private double _followFaceDirectionSensitivityTickFrequency;

    /// <summary>
    /// Follow顔向き感度 値の目盛り
    /// </summary>
    private double _followFaceDirectionSensitivityTicksValue;

    /// <summary>
    /// Follow顔向き強さ
    /// </summary>
    private double _currentFollowFaceDirectionStrength;

    /// <summary>
    /// 現在のFollow顔向き強さの表示文字列
    /// </summary>
    private string? _displayCurrentFollowFaceDirectionStrength;

    /// <summary>
    /// Follow顔向き強さ 最大値
    /// </summary>
    private double _followFaceDirectionStrengthMaxValue;

    /// <summary>
    /// Follow顔向き強さ 最小値
    /// </summary>
    private double _followFaceDirectionStrengthMinValue;

    /// <summary>
    /// Follow顔向き強さ 値の刻み幅
    /// </summary>
    private double _followFaceDirectionStrengthTickFrequency;

    /// <summary>
    /// Follow顔向き強さ 値の目盛り
    /// </summary>
    private double _followFaceDirectionStrengthTicksValue;

    /// <summary>
    /// Follow顔向きの画角指定
    /// </summary>
    private FrontComposition? _currentFollowFaceDirectionFrontComposition;

    /// <summary>
    /// Followタゲロスト感度
    /// </summary>
    private Sensitivity? _currentFollowTrackingSensitivity;

    /// <summary>
    /// 役割の変更
    /// </summary>
    private DelegateCommand<RolePost?>? _onRolePostChanged;

    /// <summary>
    /// カメラ名称の変更
    /// </summary>
    private DelegateCommand<RoutedEventArgs>? _onRoleNameChanged;

    /// <summary>
    /// PAN位置の変更
    /// </summary>
    private DelegateCommand<string>? _onPanPositionChanged;

    /// <summary>
    /// TILT位置の変更
    /// </summary>
    private DelegateCommand<string>? _onTiltPositionChanged;

    /// <summary>
    /// ZOOM位置の変更
    /// </summary>
    private DelegateCommand<string>? _onZoomPositionChanged;

    /// <summary>
    /// Follow構図の変更
    /// </summary>
    private DelegateCommand<FollowerComposition?>? _onFollowCompositionChanged;

    /// <summary>
    /// 顔向き感度の変更
    /// </summary>
    private DelegateCommand? _onFollowFaceDirectionSensitivityValueChanged;
    /// <summary>
    /// The Changing command runs while a slider is being dragged and only refreshes the label text,
    /// while the Changed command dispatches once when the value is settled. Both are gated by
    /// CanFaceDirectionParams, which UpdateSelectedRow computes from the row's follower settings
    /// alone, without the edit state that gates the other commands.
    /// </summary>
    private DelegateCommand? _onFollowFaceDirectionSensitivityValueChanging;

    /// <summary>
    /// 顔向き強さの変更
    /// </summary>
    private DelegateCommand? _onFollowFaceDirectionStrengthValueChanged;
    /// <summary>
    /// Same Changing and Changed split as for sensitivity: the label follows the drag, and only the
    /// Changed command sends the strength to the store.
    /// </summary>
    private DelegateCommand? _onFollowFaceDirectionStrengthValueChanging;

    /// <summary>
    /// 顔向きの画角指定の変更
    /// </summary>
    private DelegateCommand<FrontComposition?>? _onFollowFaceDirectionFrontCompositionChanged;

    /// <summary>
    /// Followタゲロスト感度の変更
    /// </summary>
    private DelegateCommand<Sensitivity?>? _onFollowTrackingSensitivityChanged;

    /// <summary>
    /// PTZ設定ボタン押下
    /// </summary>
    private DelegateCommand? _onCameraSettingButtonClicked;

    /// <summary>
    /// Subscriptions are wired first, then the fixed option lists and slider ranges are filled;
    /// none of those later values depend on the store.
    /// </summary>
    public RoleDetailSettingsViewModel(IStore<State> store, IDialogService dialogService)
    {
      _store = store;
      _dialogService = dialogService;

#pragma warning disable CS8974 // グループを匿名メソッドに変換しました。メソッド グループは型指定されていません
      // The key is an anonymous object, and anonymous types compare member by member with each
      // member's Equals. So UpdateSelectedRow reruns only when one of these six members of the
      // selected row changes, and a dispatch that touches only, say, McoState does not overwrite
      // what the panel shows.
      _store.DistinctUntilChanged(state => new
      {
        Id = state.RoleDetailSettingState.RoleRowSelected.Id,
        Post = state.RoleDetailSettingState.RoleRowSelected.Post,
        Name = state.RoleDetailSettingState.RoleRowSelected.Name,
        Free = state.RoleDetailSettingState.RoleRowSelected.Free,
        Follower = state.RoleDetailSettingState.RoleRowSelected.Follower,
        Fix = state.RoleDetailSettingState.RoleRowSelected.Fix,
      }).Subscribe(
        state => UpdateSelectedRow(state.RoleDetailSettingState.RoleRowSelected));

      // Both parts of the key use null-conditional access, so the handler may receive a null edit
      // state or id; UpdateCanDetailChange then leaves the current permission unchanged.
      _store.DistinctUntilChanged(state => new
      {
        EditState = state.RoleSetSettingState?.EditState,
        Id = state.RoleDetailSettingState.RoleRowSelected?.Id,
      }).Subscribe(
        state => UpdateCanDetailChange(state.RoleSetSettingState.EditState, state.RoleDetailSettingState.RoleRowSelected?.Id));

      // Keyed on the list reference, so the cache is refreshed whenever the store hands over a new
      // list object, even one with equal contents.
      _store.DistinctUntilChanged(state => state.RoleSettingState.RoleList).Subscribe(
        state => RoleList = state.RoleSettingState.RoleList);

      // Only the machine status is watched here; it drives IsPtzEnable and through it the camera
      // setting command.
      _store.DistinctUntilChanged(state => new
      {
        Status = state.McoState.Status,
      })
        .Subscribe(
        state => UpdatePtzEnableChange(state.McoState.Status));
#pragma warning restore CS8974 // グループを匿名メソッドに変換しました。メソッド グループは型指定されていません

      // The four option lists are built once from the enum definitions and never change
      // afterwards, so adding an enum member adds a choice without any other change here.
      RolePostList = GetRolePostList();
      FollowCompositionList = GetFollowCompositionList();
      FollowFrontCompositionList = GetFrontCompositionList();
      FollowTrackingSensitivityList = GetSensitivityList();

      // スライダの最大,最小,刻みの値を設定
      FollowFaceDirectionSensitivityMaxValue = 3;
      // The sensitivity slider runs from 1 to 3 in steps of 1, and the default of 2 that
      // UpdateSelectedRow uses for a missing face-direction setting falls in the middle of this
      // range.
      FollowFaceDirectionSensitivityMinValue = 1;
      FollowFaceDirectionSensitivityTickFrequency = 1;
      FollowFaceDirectionSensitivityTicksValue = 1;

      // The strength slider uses the same 1 to 3 range with steps of 1, and the same default of 2
      // when the row has no face-direction data.
      FollowFaceDirectionStrengthMaxValue = 3;
      FollowFaceDirectionStrengthMinValue = 1;
      FollowFaceDirectionStrengthTickFrequency = 1;
      FollowFaceDirectionStrengthTicksValue = 1;
    }

    /// <summary>
    /// 役割
    /// </summary>
    public ObservableCollection<ObservableRoleDetailRolePost> RolePostList
    {
      get => _rolePostList;
      set => SetProperty(ref _rolePostList, value);
    }

    private ObservableCollection<ObservableRoleDetailRolePost> _rolePostList = [];

    /// <summary>
    /// Follow構図
    /// </summary>
    public ObservableCollection<ObservableRoleDetailFollowerComposition> FollowCompositionList
    {
      get => _followCompositionList;
      set => SetProperty(ref _followCompositionList, value);
    }
    private ObservableCollection<ObservableRoleDetailFollowerComposition> _followCompositionList = [];

    /// <summary>
    /// Follow顔向きの画角指定
    /// </summary>
    public ObservableCollection<ObservableRoleDetailFrontComposition> FollowFrontCompositionList
    {
      get => _followFaceDirectionFrontCompositionList;
      set => SetProperty(ref _followFaceDirectionFrontCompositionList, value);
    }
    private ObservableCollection<ObservableRoleDetailFrontComposition> _followFaceDirectionFrontCompositionList = [];

    /// <summary>
    /// Followタゲロスト感度
    /// </summary>
    public ObservableCollection<ObservableRoleDetailSensitivity> FollowTrackingSensitivityList
    {
      get => _followTrackingSensitivityList;
      set => SetProperty(ref _followTrackingSensitivityList, value);
    }
    private ObservableCollection<ObservableRoleDetailSensitivity> _followTrackingSensitivityList = [];

    /// <summary>
    /// カメラID
    /// </summary>
    public int CurrentRoleId
    {
      get => _currentRoleId;
      // SetProperty stores and raises PropertyChanged only when the new value differs, so
      // assigning the same id again notifies nothing.
      set => SetProperty(ref _currentRoleId, value);
    }

    /// <summary>
    /// カメラIDの変更 可か
    /// </summary>
    public bool CanDetailChange
    {
      get => _canDetailChange;
      // Raising this property makes every command that observes it re-query CanExecute; that
      // covers all commands except the four face-direction ones.
      set => SetProperty(ref _canDetailChange, value);
    }

    /// <summary>
    /// FreeのGridの表示
    /// </summary>
    public bool IsFreeVisible
    {
      get => _isFreeVisible;
      set => SetProperty(ref _isFreeVisible, value);
    }

    /// <summary>
    /// FixのGridの表示
    /// </summary>
    public bool IsFixVisible
    {
      get => _isFixVisible;
      set => SetProperty(ref _isFixVisible, value);
    }

    /// <summary>
    /// FollowのGridの表示
    /// </summary>
    public bool IsFollowVisible
    {
      get => _isFollowVisible;
      set => SetProperty(ref _isFollowVisible, value);
    }

    /// <summary>
    /// PTZ操作 可か
    /// </summary>
    public bool IsPtzEnable
    {
      get => _isPtzEnable;
      // Combined with CanDetailChange, this decides whether the camera setting command can run.
      set => SetProperty(ref _isPtzEnable, value);
    }

    /// <summary>
    /// 役割
    /// </summary>
    public RolePost? CurrentRolePost
    {
      get => _currentRolePost;
      set => SetProperty(ref _currentRolePost, value);
    }

    /// <summary>
    /// カメラ名称
    /// </summary>
    public string? RoleName
    {
      get => _roleName;
      set => SetProperty(ref _roleName, value);
    }

    /// <summary>
    /// PAN位置
    /// </summary>
    public string? PanPosition
    {
      get => _panPosition;
      set => SetProperty(ref _panPosition, value);
    }

    /// <summary>
    /// TILT位置
    /// </summary>
    public string? TiltPosition
    {
      get => _tiltPosition;
      set => SetProperty(ref _tiltPosition, value);
    }

    /// <summary>
    /// ZOOM位置
    /// </summary>
    public string? ZoomPosition
    {
      get => _zoomPosition;
      set => SetProperty(ref _zoomPosition, value);
    }

    /// <summary>
    /// Follow構図を変更 可か
    /// </summary>
    public bool CanFollowComposition
    {
      get => _cannFollowComposition;
      // The backing field name differs in spelling from the property, but only the property is
      // bound. The value is set per row in UpdateSelectedRow and is true when the row has no
      // follower target or one other than All or Group.
      set => SetProperty(ref _cannFollowComposition, value);
    }

    /// <summary>
    /// Follow構図
    /// </summary>
    public FollowerComposition? CurrentFollowComposition
    {
      get => _currentFollowComposition;
      set
      {
        // The two selection properties below have no backing fields and derive from this value, so
        // they are raised by hand, and only when the composition really changed.
        if (SetProperty(ref _currentFollowComposition, value))
        {
          RaisePropertyChanged(nameof(IsFollowCompositionManualSelected));
          RaisePropertyChanged(nameof(IsFollowCompositionFaceDirectionSelected));
        }
      }
    }

    /// <summary>
    /// 基本操作以外
    /// </summary>
    public bool IsFollowCompositionManualSelected
    {
      get
      {
        var composition = this.CurrentFollowComposition;
        // None counts as a manual selection, the same rule CanManualCompositionParams uses. A null
        // composition gives false, but UpdateSelectedRow always assigns a value because of its
        // fallback to None.
        return (composition == FollowerComposition.Manual || composition == FollowerComposition.None);
      }
    }

    /// <summary>
    /// 顔向き検出
    /// </summary>
    public bool IsFollowCompositionFaceDirectionSelected
    {
      get
      {
        // True only for FaceDirection; None, Manual and null all give false.
        return this.CurrentFollowComposition == FollowerComposition.FaceDirection;
      }
    }

    /// <summary>
    /// Followの顔向きのパラメータを変更 可か
    /// </summary>
    public bool CanFaceDirectionParams
    {
      // Set only from the selected row in UpdateSelectedRow; it gates the four face-direction
      // commands instead of CanDetailChange.
      get => _canFaceDirectionParams;
      set => SetProperty(ref _canFaceDirectionParams, value);
    }

    /// <summary>
    /// Followの任意構図のパラメータを変更 可か
    /// </summary>
    public bool CanManualCompositionParams
    {
      get => _canManualCompositionParams;
      set => SetProperty(ref _canManualCompositionParams, value);
    }

    /// <summary>
    /// Follow顔向き感度 
    /// </summary>
    public double CurrentFollowFaceDirectionSensitivity
    {
      get => _currentFollowFaceDirectionSensitivity;
      // Kept as a double because a slider binds to it; the label and the dispatched action both
      // cast it to int, so a value of 2.6 appears and is sent as 2.
      set => SetProperty(ref _currentFollowFaceDirectionSensitivity, value);
    }

    /// <summary>
    /// 現在のFollow顔向き感度の表示文字列
    /// </summary>
    public string? DisplayCurrentFollowFaceDirectionSensitivity
    {
      get => _displayCurrentFollowFaceDirectionSensitivity;
      set => SetProperty(ref _displayCurrentFollowFaceDirectionSensitivity, value);
    }

    /// <summary>
    /// Follow顔向き感度 最大値
    /// </summary>
    public double FollowFaceDirectionSensitivityMaxValue
    {
      get => _followFaceDirectionSensitivityMaxValue;
      set => SetProperty(ref _followFaceDirectionSensitivityMaxValue, value);
    }

    /// <summary>
    /// Follow顔向き感度 最小値
    /// </summary>
    public double FollowFaceDirectionSensitivityMinValue
    {
      get => _followFaceDirectionSensitivityMinValue;
      set => SetProperty(ref _followFaceDirectionSensitivityMinValue, value);
    }

    /// <summary>
    /// Follow顔向き感度 値の刻み幅
    /// </summary>
    public double FollowFaceDirectionSensitivityTickFrequency
    {
      get => _followFaceDirectionSensitivityTickFrequency;
      set => SetProperty(ref _followFaceDirectionSensitivityTickFrequency, value);
    }

    /// <summary>
    /// Follow顔向き感度 値の目盛り
    /// </summary>
    public double FollowFaceDirectionSensitivityTicksValue
    {
      get => _followFaceDirectionSensitivityTicksValue;
      set => SetProperty(ref _followFaceDirectionSensitivityTicksValue, value);
    }

    /// <summary>
    /// Follow顔向き強さ
    /// </summary>
    public double CurrentFollowFaceDirectionStrength
    {
      get => _currentFollowFaceDirectionStrength;
      set => SetProperty(ref _currentFollowFaceDirectionStrength, value);
    }

    /// <summary>
    /// 現在のFollow顔向き強さの表示文字列
    /// </summary>
    public string? DisplayCurrentFollowFaceDirectionStrength
    {
      get => _displayCurrentFollowFaceDirectionStrength;
      set => SetProperty(ref _displayCurrentFollowFaceDirectionStrength, value);
    }

    /// <summary>
    /// Follow顔向き強さ 最大値
    /// </summary>
    public double FollowFaceDirectionStrengthMaxValue
    {
      get => _followFaceDirectionStrengthMaxValue;
      set => SetProperty(ref _followFaceDirectionStrengthMaxValue, value);
    }

    /// <summary>
    /// Follow顔向き強さ 最小値
    /// </summary>
    public double FollowFaceDirectionStrengthMinValue
    {
      get => _followFaceDirectionStrengthMinValue;
      set => SetProperty(ref _followFaceDirectionStrengthMinValue, value);
    }

    /// <summary>
    /// Follow顔向き強さ 値の刻み幅
    /// </summary>
    public double FollowFaceDirectionStrengthTickFrequency
    {
      get => _followFaceDirectionStrengthTickFrequency;
      set => SetProperty(ref _followFaceDirectionStrengthTickFrequency, value);
    }

    /// <summary>
    /// Follow顔向き強さ 値の目盛り
    /// </summary>
    public double FollowFaceDirectionStrengthTicksValue
    {
      get => _followFaceDirectionStrengthTicksValue;
      set => SetProperty(ref _followFaceDirectionStrengthTicksValue, value);
    }

    /// <summary>
    /// Follow顔向きの画角指定
    /// </summary>
    public FrontComposition? CurrentFollowFaceDirectionFrontComposition
    {
      get => _currentFollowFaceDirectionFrontComposition;
      set => SetProperty(ref _currentFollowFaceDirectionFrontComposition, value);
    }

    /// <summary>
    /// Followタゲロスト感度
    /// </summary>
    public Sensitivity? CurrentFollowTrackingSensitivity
    {
      get => _currentFollowTrackingSensitivity;
      set => SetProperty(ref _currentFollowTrackingSensitivity, value);
    }

    /// <summary>
    /// 役割の変更
    /// </summary>
    public DelegateCommand<RolePost?>? OnRolePostChanged =>
      _onRolePostChanged
      ?? (_onRolePostChanged = new DelegateCommand<RolePost?>(
        value => ChangeRolePost(value),
        _ => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// カメラ名称の変更
    /// </summary>
    public DelegateCommand<RoutedEventArgs>? OnRoleNameChanged =>
      _onRoleNameChanged
      ?? (_onRoleNameChanged = new DelegateCommand<RoutedEventArgs>(
        _ => ChangeRoleName(),
        _ => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// PAN位置の変更
    /// </summary>
    public DelegateCommand<string>? OnPanPositionChanged =>
      _onPanPositionChanged
      ?? (_onPanPositionChanged = new DelegateCommand<string>(
        input => ChangePanPosition(input),
        input => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// TILT位置の変更
    /// </summary>
    public DelegateCommand<string>? OnTiltPositionChanged =>
      _onTiltPositionChanged
      ?? (_onTiltPositionChanged = new DelegateCommand<string>(
        input => ChangeTiltPosition(input),
        input => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// ZOOM位置の変更
    /// </summary>
    public DelegateCommand<string>? OnZoomPositionChanged =>
      _onZoomPositionChanged
      ?? (_onZoomPositionChanged = new DelegateCommand<string>(
        input => ChangeZoomPosition(input),
        input => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// Follow構図の変更
    /// </summary>
    public DelegateCommand<FollowerComposition?>? OnFollowCompositionChanged =>
      _onFollowCompositionChanged
      ?? (_onFollowCompositionChanged = new DelegateCommand<FollowerComposition?>(
        value => ChangeFollowComposition(value),
        _ => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// 顔向き感度の変更(値変更完了時)
    /// </summary>
    public DelegateCommand? OnFollowFaceDirectionSensitivityValueChanged =>
      _onFollowFaceDirectionSensitivityValueChanged
      ?? (_onFollowFaceDirectionSensitivityValueChanged = new DelegateCommand(
        () => ChangeFollowFaceDirectionSensitivity(),
        () => CanFaceDirectionParams)
      .ObservesProperty(() => CanFaceDirectionParams));

    /// <summary>
    /// 顔向き感度の変更(値変更中時)
    /// </summary>
    public DelegateCommand? OnFollowFaceDirectionSensitivityValueChanging =>
      _onFollowFaceDirectionSensitivityValueChanging
      ?? (_onFollowFaceDirectionSensitivityValueChanging = new DelegateCommand(
        () => UpdateFollowFaceDirectionSensitivity(),
        () => CanFaceDirectionParams)
      .ObservesProperty(() => CanFaceDirectionParams));

    /// <summary>
    /// 顔向き強さの変更
    /// </summary>
    public DelegateCommand? OnFollowFaceDirectionStrengthValueChanged =>
      _onFollowFaceDirectionStrengthValueChanged
      ?? (_onFollowFaceDirectionStrengthValueChanged = new DelegateCommand(
        () => ChangeFollowFaceDirectionStrength(),
        () => CanFaceDirectionParams)
      .ObservesProperty(() => CanFaceDirectionParams));

    /// <summary>
    /// 顔向き強さの変更(値変更中時)
    /// </summary>
    public DelegateCommand? OnFollowFaceDirectionStrengthValueChanging =>
      _onFollowFaceDirectionStrengthValueChanging
      ?? (_onFollowFaceDirectionStrengthValueChanging = new DelegateCommand(
        () => UpdateFollowFaceDirectionStrength(),
        () => CanFaceDirectionParams)
      .ObservesProperty(() => CanFaceDirectionParams));

    /// <summary>
    /// 顔向きの画角指定の変更
    /// </summary>
    public DelegateCommand<FrontComposition?>? OnFollowFaceDirectionFrontCompositionChanged =>
      _onFollowFaceDirectionFrontCompositionChanged
      ?? (_onFollowFaceDirectionFrontCompositionChanged = new DelegateCommand<FrontComposition?>(
        value => ChangeFollowFaceDirectionFrontComposition(value),
        _ => CanFaceDirectionParams)
      .ObservesProperty(() => CanFaceDirectionParams));

    /// <summary>
    /// Followタゲロスト感度の変更
    /// </summary>
    public DelegateCommand<Sensitivity?>? OnFollowTrackingSensitivityChanged =>
      _onFollowTrackingSensitivityChanged
      ?? (_onFollowTrackingSensitivityChanged = new DelegateCommand<Sensitivity?>(
        value => ChangeFollowTrackingSensitivity(value),
        _ => CanDetailChange)
      .ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// PTZ設定ボタン押下
    /// </summary>
    public DelegateCommand? OnCameraSettingButtonClicked =>
      _onCameraSettingButtonClicked
      ?? (_onCameraSettingButtonClicked = new DelegateCommand(
        () => CameraSettingButtonClicked(),
        () => CanDetailChange && IsPtzEnable)
      .ObservesProperty(() => CanDetailChange)
      .ObservesProperty(() => IsPtzEnable));

    /// <summary>
    /// ストアが全部ごっそり変わる場合があるためキャッシュ
    /// </summary>
    private List<Role> RoleList { get; set; }

    /// <summary>
    /// 役割
    /// </summary>
    private static ObservableCollection<ObservableRoleDetailRolePost> GetRolePostList() =>
      new(Enum.GetValues(typeof(RolePost)).Cast<RolePost>().Select(n => new ObservableRoleDetailRolePost { Value = n }));

    /// <summary>
    /// タゲロスト感度
    /// </summary>
    private static ObservableCollection<ObservableRoleDetailSensitivity> GetSensitivityList() =>
      new(Enum.GetValues(typeof(Sensitivity)).Cast<Sensitivity>().Select(n => new ObservableRoleDetailSensitivity { Value = n }));

    /// <summary>
    /// Follow構図
    /// </summary>
    private static ObservableCollection<ObservableRoleDetailFollowerComposition> GetFollowCompositionList() =>
      new(Enum.GetValues(typeof(FollowerComposition)).Cast<FollowerComposition>().Select(n => new ObservableRoleDetailFollowerComposition { Value = n }));

    /// <summary>
    /// Follow顔向きの画角指定
    /// </summary>
    private static ObservableCollection<ObservableRoleDetailFrontComposition> GetFrontCompositionList() =>
      new(Enum.GetValues(typeof(FrontComposition)).Cast<FrontComposition>().Select(n => new ObservableRoleDetailFrontComposition { Value = n }));

    /// <summary>
    /// 選択したカメラ情報を反映
    /// </summary>
    /// <param name="value">カメラ情報</param>
    private void UpdateSelectedRow(Role value)
    {
      // A null selected row is ignored, and every property keeps its previous value. Fixed
      // positions are divided by 100 as decimals, so a stored pan of 12345 shows as "123.45". When
      // Fix is null the lifted division yields null, which interpolates to empty text.
      if (value != null)
      {
        // Raised before any property is assigned, because bound controls may fire their change
        // commands when these values are set from code. Every Change method checks the flag and
        // dispatches nothing while it is set, so loading a row never echoes actions back to the
        // store.
        _isSelecting = true;

        // カメラID
        CurrentRoleId = value.Id;

        // 役割
        CurrentRolePost = value.Post;

        // カメラ名
        RoleName = value.Name;

        // PAN位置初期化
        PanPosition = $"{value.Fix?.Pan / 100m}";

        // TILT位置初期化
        TiltPosition = $"{value.Fix?.Tilt / 100m}";

        // ZOOM位置初期化
        ZoomPosition = $"{value.Fix?.Zoom / 100m}";

        // Follow構図
        CurrentFollowComposition = value.Follower?.Composition ?? FollowerComposition.None;

        // 顔向き感度
        CurrentFollowFaceDirectionSensitivity = value.Follower?.FaceDirection?.Sensitivity ?? 2;

        // 顔向き強さ
        CurrentFollowFaceDirectionStrength = value.Follower?.FaceDirection?.Strength ?? 2;

        // 顔向きの画角指定
        CurrentFollowFaceDirectionFrontComposition = value.Follower?.FaceDirection?.FrontComposition ?? default(FrontComposition);

        // Follow構図を変更可
        CanFollowComposition = value.Follower?.FollowTarget is not FollowTarget.All and not FollowTarget.Group;

        // Followの顔向きのパラメータを変更 可
        CanFaceDirectionParams = value.Follower?.Composition == FollowerComposition.FaceDirection && value.Follower?.FollowTarget is not FollowTarget.All and not FollowTarget.Group;

        // Followの任意構図のパラメータを変更 可
        CanManualCompositionParams = (value.Follower?.Composition == FollowerComposition.Manual || (value.Follower?.Composition ?? FollowerComposition.None) == FollowerComposition.None) && value.Follower?.FollowTarget is not FollowTarget.All and not FollowTarget.Group;

        // Followタゲロスト感度
        CurrentFollowTrackingSensitivity = value.Follower?.TrackingSensitivity ?? Sensitivity.None;

        // Follower画面 顔向きのパラメータの表示文言を更新
        UpdateFollowFaceDirectionSensitivity();
        // The slider values above are assigned directly and raise no Changing command, so both
        // labels are rebuilt here. A row without face-direction data shows "2" for both, and a
        // missing follower falls back to composition None and tracking sensitivity None.
        UpdateFollowFaceDirectionStrength();

        // Visibility follows the post stored in the row, not a pending edit, so picking a new post
        // changes the grids only after the store sends a row with that post. For the flags above,
        // a row with a null Follower has a null FollowTarget, which passes the "is not All and not
        // Group" test. Such a row therefore gets CanFollowComposition true,
        // CanManualCompositionParams true because null counts as None, and CanFaceDirectionParams
        // false.
        UpdateRolePostDisplay(value.Post);

        // Cleared only after every assignment, including the label and visibility updates; from
        // here on, commands fired by the controls dispatch again.
        _isSelecting = false;
      }
    }

    /// <summary>
    /// 役割の変更
    /// </summary>
    /// <param name="value">役割</param>
    private void ChangeRolePost(RolePost? value)
    {
      // Suppressed while a row is being loaded, so a selection change caused by UpdateSelectedRow
      // is not sent back as a user edit.
      if (!_isSelecting)
      {
        // A null choice is sent as the enum default. Leader is filled only when the new post is
        // Follower, using RoleUtils.GetFirstMainRoleId over the cached RoleList and the current
        // id; any other post sends 0.
        _store.Dispatch(new RoleDetailRolePostChangedActions()
        {
          Id = CurrentRoleId,
          Value = value.GetValueOrDefault(),
          Leader = value == RolePost.Follower
            ? RoleUtils.GetFirstMainRoleId(RoleList, CurrentRoleId)
            : 0,
        });
      }
    }

    /// <summary>
    /// カメラ設定項目の表示/非表示
    /// </summary>
    /// <param name="value">役割</param>
    private void UpdateRolePostDisplay(RolePost? value)
    {
      (IsFreeVisible, IsFixVisible, IsFollowVisible) = value switch
      {
        RolePost.Free => (true, false, false),
        RolePost.Fix => (false, true, false),
        RolePost.Follower => (false, false, true),
        _ => (false, false, false),
      };
    }

    /// <summary>
    /// カメラ名称の変更
    /// </summary>
    private void ChangeRoleName()
    {
      // The command's event arguments are ignored.
      if (!_isSelecting)
      {
        // The name is read from the bound RoleName property, so the binding must have written the
        // edited text before this command runs.
        _store.Dispatch(new RoleDetailRoleNameChangedActions()
        {
          Id = CurrentRoleId,
          Value = RoleName,
        });
      }
    }

    /// <summary>
    /// PAN位置の変更
    /// </summary>
    /// <param name="value">PAN位置</param>
    private void ChangePanPosition(string value)
    {
      // The command argument is not used; the value comes from the bound PanPosition property.
      if (!_isSelecting)
      {
        // The text is sent unparsed and unscaled; this class applies the divide by 100 only when
        // reading a row, never on the way back.
        _store.Dispatch(new RoleDetailFixPanPositionChangedActions()
        {
          Id = CurrentRoleId,
          Value = PanPosition,
        });
      }
    }

    /// <summary>
    /// TILT位置の変更
    /// </summary>
    /// <param name="value">TILT位置</param>
    private void ChangeTiltPosition(string value)
    {
      // Same rule as pan: dispatch only outside row loading, with the text taken from the bound
      // TiltPosition property.
      if (!_isSelecting)
      {
        _store.Dispatch(new RoleDetailFixTiltPositionChangedActions()
        {
          Id = CurrentRoleId,
          Value = TiltPosition,
        });
      }
    }

    /// <summary>
    /// ZOOM位置の変更
    /// </summary>
    /// <param name="value">ZOOM位置</param>
    private void ChangeZoomPosition(string value)
    {
      // Same rule as pan, reading the bound ZoomPosition property and ignoring the argument.
      if (!_isSelecting)
      {
        _store.Dispatch(new RoleDetailFixZoomPositionChangedActions()
        {
          Id = CurrentRoleId,
          Value = ZoomPosition,
        });
      }
    }

    /// <summary>
    /// Follow構図の変更
    /// </summary>
    /// <param name="value">Follow構図</param>
    private void ChangeFollowComposition(FollowerComposition? value)
    {
      // Skipped while a row is being loaded, since assigning CurrentFollowComposition can make the
      // bound list report a selection.
      if (!_isSelecting)
      {
        // A null selection is sent as the enum default value, not as a missing value.
        _store.Dispatch(new RoleDetailFollowCompositionChangedActions()
        {
          Id = CurrentRoleId,
          Value = value.GetValueOrDefault(),
        });
      }
    }

    /// <summary>
    /// 顔向き感度の変更
    /// </summary>
    private void ChangeFollowFaceDirectionSensitivity()
    {
      // Suppressed during row loading, since the slider value is set from the row there.
      if (!_isSelecting)
      {
        // The cast truncates, so a slider left at 2.6 sends 2.
        _store.Dispatch(new RoleDetailFollowFaceDirectionSensitivityChangedActions()
        {
          Id = CurrentRoleId,
          Value = (int)CurrentFollowFaceDirectionSensitivity,
        });
      }
    }

    /// <summary>
    /// 顔向き感度の更新
    /// </summary>
    private void UpdateFollowFaceDirectionSensitivity()
    {
      // Truncated the same way as the dispatched value, so the label always matches what is or
      // will be sent.
      DisplayCurrentFollowFaceDirectionSensitivity = $"{(int)CurrentFollowFaceDirectionSensitivity}";
    }

    /// <summary>
    /// 顔向き強さの変更
    /// </summary>
    private void ChangeFollowFaceDirectionStrength()
    {
      // Suppressed during row loading, like the sensitivity change.
      if (!_isSelecting)
      {
        // Truncates the strength to int before sending; a slider value of 1.9 sends 1.
        _store.Dispatch(new RoleDetailFollowFaceDirectionStrengthChangedActions()
        {
          Id = CurrentRoleId,
          Value = (int)CurrentFollowFaceDirectionStrength,
        });
      }
    }

    /// <summary>
    /// 顔向き強さの更新
    /// </summary>
    private void UpdateFollowFaceDirectionStrength()
    {
      // Uses the same cast as the dispatch, so the label and the sent value stay equal.
      DisplayCurrentFollowFaceDirectionStrength = $"{(int)CurrentFollowFaceDirectionStrength}";
    }

    /// <summary>
    /// 顔向きの画角指定の変更
    /// </summary>
    /// <param name="value">顔向きの画角指定</param>
    private void ChangeFollowFaceDirectionFrontComposition(FrontComposition? value)
    {
      // Suppressed while UpdateSelectedRow assigns the front composition from the row.
      if (!_isSelecting)
      {
        // A null choice is sent as the FrontComposition default.
        _store.Dispatch(new RoleDetailFollowFaceDirectionFrontCompositionChangedActions()
        {
          Id = CurrentRoleId,
          Value = value.GetValueOrDefault(),
        });
      }
    }

    /// <summary>
    /// Followタゲロスト感度の変更
    /// </summary>
    /// <param name="value">Followタゲロスト感度</param>
    private void ChangeFollowTrackingSensitivity(Sensitivity? value)
    {
      // Suppressed while the row's tracking sensitivity is being loaded.
      if (!_isSelecting)
      {
        // A null choice is sent as the Sensitivity default.
        _store.Dispatch(new RoleDetailFollowTrackingSensitivityChangedActions()
        {
          Id = CurrentRoleId,
          Value = value.GetValueOrDefault(),
        });
      }
    }

    /// <summary>
    /// 変更ボタンの有効化を判断
    /// </summary>
    /// <param name="state">状態</param>
    /// <param name="roleId">カメラID</param>
    private void UpdateCanDetailChange(EditState? state, int? roleId)
    {
      // When either input is null the permission keeps its last value instead of being reset.
      if (state is not null && roleId is not null)
      {
        // Editing is allowed only in Editing state with an id from 1 to 50. For example, Editing
        // with id 7 gives true, while id 0 or 51, or any other edit state, gives false.
        CanDetailChange = state == EditState.Editing && roleId.Value is >= 1 and <= 50;
      }
    }

    /// <summary>
    /// PTZ設定ボタン押下
    /// </summary>
    private void CameraSettingButtonClicked()
    {
      // Prism resolves the dialog by its registered name, which must match this string. The
      // current display texts and the id are passed in so the dialog can start from them, and the
      // callback runs when the dialog closes.
      _dialogService.ShowDialog(
        "PtzSettingDialog",
        new DialogParameters
        {
          { "CurrentRoleId", CurrentRoleId },
          { "PanPosition", PanPosition },
          { "TiltPosition", TiltPosition },
          { "ZoomPosition", ZoomPosition },
        },
        dr =>
        {
          // Any result other than OK, such as cancel, discards the dialog's values and dispatches
          // nothing.
          if (dr.Result == ButtonResult.OK)
          {
            // PTZ設定値
            var result = dr.Parameters.GetValue<PtzInfo>("ptzInfo");
            // An OK result without a ptzInfo parameter leaves the display and the store unchanged.
            if (result != null)
            {
              // 表示を更新
              PanPosition = result.Pan;
              // The display properties are updated before the dispatch, so the action below
              // carries exactly the texts now shown.
              TiltPosition = result.Tilt;
              // Unlike the per-field commands, this path does not consult _isSelecting, since it
              // runs only from the dialog callback.
              ZoomPosition = result.Zoom;

              // One action carries all three values, so the store receives the dialog result as a
              // single update rather than three field edits.
              _store.Dispatch(new PtzSettingUpdatedActions()
              {
                Id = CurrentRoleId,
                PanValue = PanPosition,
                TiltValue = TiltPosition,
                ZoomValue = ZoomPosition,
              });
            }
          }
        });
    }

    /// <summary>
    /// MCOの状況変更で 「カメラ設定」 ボタンの有効化を判断
    /// </summary>
    /// <param name="status">MCOの状況</param>
    private void UpdatePtzEnableChange(MachineStatus? status)
    {
      // A null status leaves IsPtzEnable at its last value.
      if(status != null) {
        // The dialog is enabled for every status except Running; for example, a running machine
        // disables the camera setting command even in edit mode.
        IsPtzEnable = status.Value != MachineStatus.Running;
      }
    }
  }
}
