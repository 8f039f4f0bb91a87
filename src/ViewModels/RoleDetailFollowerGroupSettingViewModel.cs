/*
 * Holds the follower-group settings of the selected role for a WPF view and derives a range
 * diagram from them. UpdateItem reads the role from the store and sets the group type and the two
 * base points. It clamps the start and end indexes to 1..10, works out left and right indexes when
 * the bases differ, and then turns those indexes into margins, widths and marker lists. User edits
 * flow the other way: five commands, enabled only while the role follows a group, dispatch actions
 * to the store, and the refreshed role comes back through UpdateItem. The layout steps share state
 * through the margin properties, so they must run in the order UpdateItem calls them.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using Redux;
using Prism.Commands;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

public class RoleDetailFollowerGroupSettingViewModel : RoleDetailSettingsItemBase
{
    /// <summary>
    /// Width of the diagram strip; the left-end layouts mirror positions by subtracting them from
    /// this value.
    /// </summary>
    private const int  _groupSettingWidth = 251;
    /// <summary>
    /// Width of an index label; _indexWidth/2 and _indexWidth/4 are integer divisions giving 10 and
    /// 5, used to centre a label and to inset the range bar.
    /// </summary>
    private const int  _indexWidth = 21;
    /// <summary>
    /// Used both as an index threshold and as a distance: in the different-base layout, indexes of
    /// 4 and above are capped and drawn dotted, and the same 4 is the offset of an arrow and of the
    /// first out-of-range marker.
    /// </summary>
    private const int  _rightLeftBoundaryValue = 4;
	private const double _markerWidth = 9;
    private const double _markerEdgeSpacing = 19;
    /// <summary>
    /// Serves both as the 28-unit step between neighbouring indexes and as the smallest range width
    /// at which the start-end arrow is shown.
    /// </summary>
    private const double _minArrowDisplayWidth = 28;

    private bool          _canChangeGroup;
    private GroupType?    _currentGroupType;
    private GroupBasePoint? _currentStartBase;
    private GroupBasePoint? _currentEndBase;
    private string?       _startIndex;
    private string?       _endIndex;
    private string?       _rightIndex;
    private string?       _leftIndex;
    private Thickness     _startIndexMargin;
    private Thickness     _endIndexMargin;
    private Thickness     _rightIndexMargin;
    private Thickness     _leftIndexMargin;
    private double        _startEndIndexRangeWidth;
    private Thickness     _startEndIndexRangeMargin;
    private Thickness     _leftArrowMargin;  
    private Thickness     _rightArrowMargin;    
    private bool          _isBothStageLeftEnd;
    private bool          _isBothStageRightEnd;
    private bool          _isSameBaseStage;
    private bool          _isDifferentBaseStage;
    private int           _startMarkersCount;
    private int           _startOutRangeMarkersCount;
    private int           _rightOutRangeMarkersCount;
    private int           _leftOutRangeMarkersCount;
	/// <summary>
	/// Starts visible; every layout pass overwrites it through UpdateStartEndArrowVisibility.
	/// </summary>
	private bool          _isStartEndArrowVisible = true;
	private bool          _isRightOutRangeSolidLine;
    private bool          _isLeftOutRangeSolidLine;
    private bool          _isRightOutRangeDottedLine;
    private bool          _isLeftOutRangeDottedLine;

    /// <summary>
    /// The marker collections are cleared and refilled in place, never replaced, so the bound view
    /// keeps watching the same instances.
    /// </summary>
    private ObservableCollection<IndexMarker>        _startIndexMarkers = [];
	private ObservableCollection<IndexMarker>        _startIndexOutRangeMarkers = [];
    private ObservableCollection<IndexMarker>        _rightIndexOutRangeMarkers = [];
    private ObservableCollection<IndexMarker>        _leftIndexOutRangeMarkers = [];
    private ObservableCollection<ObservableRoleDetailGroupType>      _groupTypeList = [];
    private ObservableCollection<ObservableRoleDetailGroupBasePoint> _startBaseList = [];
    private ObservableCollection<ObservableRoleDetailGroupBasePoint> _endBaseList = [];

    private DelegateCommand<GroupType?>? _onGroupTypeChanged;
    private DelegateCommand<GroupBasePoint?>? _onStartBaseChanged;
    private DelegateCommand<string?>? _onStartIndexChanged;
    private DelegateCommand<GroupBasePoint?>? _onEndBaseChanged;
    private DelegateCommand<string?>? _onEndIndexChanged;

    public RoleDetailFollowerGroupSettingViewModel(IStore<State> store) : base(store)
    {
    }

    /// <summary>
    /// These bounds match the literal 1 and 10 in ClampIndexValue, so they must change together.
    /// </summary>
    public int GroupIndexMinValue => 1;

    public int GroupIndexMaxValue => 10;

    /// <summary>
    /// Gates all five commands below; UpdateItem sets it from the role's follow target.
    /// </summary>
    public bool CanChangeGroup
    {
        get => _canChangeGroup;
        set => SetProperty(ref _canChangeGroup, value);
    }

    public GroupType? CurrentGroupType
    {
        get => _currentGroupType;
        set => SetProperty(ref _currentGroupType, value);
    }

    public ObservableCollection<ObservableRoleDetailGroupType> GroupTypeList
    {
        get => _groupTypeList;
        set => SetProperty(ref _groupTypeList, value);
    }

    public GroupBasePoint? CurrentStartBase
    {
        get => _currentStartBase;
        set => SetProperty(ref _currentStartBase, value);
    }

    public ObservableCollection<ObservableRoleDetailGroupBasePoint> StartBaseList
    {
        get => _startBaseList;
        set => SetProperty(ref _startBaseList, value);
    }

    public GroupBasePoint? CurrentEndBase
    {
        get => _currentEndBase;
        set => SetProperty(ref _currentEndBase, value);
    }

    public ObservableCollection<ObservableRoleDetailGroupBasePoint> EndBaseList
    {
        get => _endBaseList;
        set => SetProperty(ref _endBaseList, value);
    }

    public string? StartIndex
    {
        get => _startIndex;
        set => SetProperty(ref _startIndex, value);
    }

    public string? EndIndex
    {
        get => _endIndex;
        set => SetProperty(ref _endIndex, value);
    }

    public string? RightIndex
    {
        get => _rightIndex;
        set => SetProperty(ref _rightIndex, value);
    }

    public string? LeftIndex
    {
        get => _leftIndex;
        set => SetProperty(ref _leftIndex, value);
    }

    public Thickness StartIndexMargin
    {
        get => _startIndexMargin;
        set => SetProperty(ref _startIndexMargin, value);
    }

    public Thickness EndIndexMargin
    {
        get => _endIndexMargin;
        set => SetProperty(ref _endIndexMargin, value);
    }

    public Thickness RightIndexMargin
    {
        get => _rightIndexMargin;
        set => SetProperty(ref _rightIndexMargin, value);
    }

    public Thickness LeftIndexMargin
    {
        get => _leftIndexMargin;
        set => SetProperty(ref _leftIndexMargin, value);
    }

    public double StartEndIndexRangeWidth
    {
        get => _startEndIndexRangeWidth;
        set => SetProperty(ref _startEndIndexRangeWidth, value);
    }

    public Thickness StartEndIndexRangeMargin
    {
        get => _startEndIndexRangeMargin;
        set => SetProperty(ref _startEndIndexRangeMargin, value);
    }

    public bool IsStartEndArrowVisible
    {
        get => _isStartEndArrowVisible;
        set => SetProperty(ref _isStartEndArrowVisible, value);
    }

    public Thickness LeftArrowMargin
    {
        get => _leftArrowMargin;
        set => SetProperty(ref _leftArrowMargin, value);
    }

    public Thickness RightArrowMargin
    {
        get => _rightArrowMargin;
        set => SetProperty(ref _rightArrowMargin, value);
    }

    public bool IsBothStageLeftEnd
    {
        get => _isBothStageLeftEnd;
        set => SetProperty(ref _isBothStageLeftEnd, value);
    }

    public bool IsBothStageRightEnd
    {
        get => _isBothStageRightEnd;
        set => SetProperty(ref _isBothStageRightEnd, value);
    }

    public bool IsDifferentBaseStage
    {
        get => _isDifferentBaseStage;
        set => SetProperty(ref _isDifferentBaseStage, value);
    }

    public bool IsSameBaseStage
    {
        get => _isSameBaseStage;
        set => SetProperty(ref _isSameBaseStage, value);
    }

    public ObservableCollection<IndexMarker> StartIndexMarkers
    {
        get => _startIndexMarkers;
        set => SetProperty(ref _startIndexMarkers, value);
    }

    public ObservableCollection<IndexMarker> StartIndexOutRangeMarkers
    {
        get => _startIndexOutRangeMarkers;
        set => SetProperty(ref _startIndexOutRangeMarkers, value);
    }

    public ObservableCollection<IndexMarker> RightIndexOutRangeMarkers
    {
        get => _rightIndexOutRangeMarkers;
        set => SetProperty(ref _rightIndexOutRangeMarkers, value);
    }

    public ObservableCollection<IndexMarker> LeftIndexOutRangeMarkers
    {
        get => _leftIndexOutRangeMarkers;
        set => SetProperty(ref _leftIndexOutRangeMarkers, value);
    }

    public bool IsRightOutRangeSolidLine
    {
        get => _isRightOutRangeSolidLine;
        set => SetProperty(ref _isRightOutRangeSolidLine, value);
    }

    public bool IsLeftOutRangeSolidLine
    {
        get => _isLeftOutRangeSolidLine;
        set => SetProperty(ref _isLeftOutRangeSolidLine, value);
    }

    public bool IsRightOutRangeDottedLine
    {
        get => _isRightOutRangeDottedLine;
        set => SetProperty(ref _isRightOutRangeDottedLine, value);
    }

    public bool IsLeftOutRangeDottedLine
    {
        get => _isLeftOutRangeDottedLine;
        set => SetProperty(ref _isLeftOutRangeDottedLine, value);
    }

    /// <summary>
    /// Each command is built once, on first read. ObservesProperty re-queries CanExecute whenever
    /// CanChangeGroup raises a change, so the controls enable and disable with the follow target.
    /// </summary>
    public DelegateCommand<GroupType?> OnGroupTypeChanged => _onGroupTypeChanged ??= new DelegateCommand<GroupType?>(
        groupType => ChangeGroupType(groupType),
        _ => CanChangeGroup
    ).ObservesProperty(() => CanChangeGroup);

    public DelegateCommand<GroupBasePoint?> OnStartBaseChanged => _onStartBaseChanged ??= new DelegateCommand<GroupBasePoint?>(
        groupBasePoint => ChangeStartBase(groupBasePoint),
        _ => CanChangeGroup
    ).ObservesProperty(() => CanChangeGroup);

    public DelegateCommand<string?> OnStartIndexChanged => _onStartIndexChanged ??= new DelegateCommand<string?>(
        index => ChangeStartIndex(index),
        _ => CanChangeGroup
    ).ObservesProperty(() => CanChangeGroup);

    public DelegateCommand<GroupBasePoint?> OnEndBaseChanged => _onEndBaseChanged ??= new DelegateCommand<GroupBasePoint?>(
        groupBasePoint => ChangeEndBase(groupBasePoint),
        _ => CanChangeGroup
    ).ObservesProperty(() => CanChangeGroup);

    public DelegateCommand<string?> OnEndIndexChanged => _onEndIndexChanged ??= new DelegateCommand<string?>(
        index => ChangeEndIndex(index),
        _ => CanChangeGroup
    ).ObservesProperty(() => CanChangeGroup);

    /// <summary>
    /// Anonymous types compare by the values of their members, so a change in the group options,
    /// follow target, edit state or selected role id gives an unequal key.
    /// </summary>
    protected override object? GetItemUpdateKey(State state)
    {
        return new
        {
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTargetOptions?.Group,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
            state.RoleSetSettingState.EditState,
            state.RoleDetailSettingState.RoleRowSelected.Id
        };
    }

    protected override void InitializeBeforeSubscribing()
    {
        // Defaults shown before any role arrives: a Range group, no chosen base points, and index
        // 1 at both ends.
        CurrentGroupType = GroupType.Range;
        GroupTypeList = GetGroupTypeList();

        CurrentStartBase = GroupBasePoint.None;
        StartBaseList = GetGroupBasePointList();
        StartIndex = "1";

        CurrentEndBase = GroupBasePoint.None;
        EndBaseList = GetGroupBasePointList();
        EndIndex = "1";

        // Commands stay disabled until a role that follows a group is loaded.
        CanChangeGroup = false;
    }

    protected override void UpdateItem(Role value)
    {
        // True only when the follower targets a group; for any other target, or a role without a
        // follower, the group controls are disabled.
        CanChangeGroup = value.Follower?.FollowTarget == FollowTarget.Group;
        CurrentGroupType = value.Follower?.FollowTargetOptions?.Group?.Type ?? GroupType.Range;
        // A missing start or end point falls back to the enum's default value, not to
        // GroupBasePoint.None as set in InitializeBeforeSubscribing.
        CurrentStartBase = value.Follower?.FollowTargetOptions?.Group?.StartPoint?.Base ?? default;
        CurrentEndBase = value.Follower?.FollowTargetOptions?.Group?.EndPoint?.Base ?? default;

        // The order matters: the base flags decide which index routine runs, the index strings
        // feed the line flags and the positions, and the positions produce the margins that the
        // marker lists are built from.
        UpdateBasePointStates();
        UpdateIndexValues(value);
        UpdateDifferentBaseStageIndexes(value);
        UpdateOutRangeLineFlags();
        UpdateDisplayPositions();
    }

    /// <summary>
    /// Lists every GroupType except None, wrapped for binding; a value added to the enum appears
    /// here automatically.
    /// </summary>
    private static ObservableCollection<ObservableRoleDetailGroupType> GetGroupTypeList()
        => new(Enum
            .GetValues(typeof(GroupType))
            .Cast<GroupType>()
            .Where(n => n is not GroupType.None)
            .Select(n =>
                new ObservableRoleDetailGroupType()
                {
                    Value = n
                })
        );

    /// <summary>
    /// Called once for the start list and once for the end list, so the two combo boxes get
    /// separate collections.
    /// </summary>
    private static ObservableCollection<ObservableRoleDetailGroupBasePoint> GetGroupBasePointList()
        => new(Enum
            .GetValues(typeof(GroupBasePoint))
            .Cast<GroupBasePoint>()
            .Where(n => n is not GroupBasePoint.None)
            .Select(n =>
                new ObservableRoleDetailGroupBasePoint()
                {
                    Value = n
                })
        );

    private void ChangeGroupType(GroupType? value)
    {
        // A null selection is sent as the enum's default value.
        DispatchAction(new RoleDetailFollowGroupTypeChangedAction()
        {
            Id = CurrentRoleId,
            Value = value ?? default,
        });
    }

    private void ChangeStartBase(GroupBasePoint? value)
    {
        DispatchAction(new RoleDetailFollowGroupStartBaseChangedAction()
        {
            Id = CurrentRoleId,
            Value = value ?? default,
        });
    }

    private void ChangeStartIndex(string? value)
    {
        // Text that does not parse is dropped without dispatching. A parsed value is sent
        // unclamped, and the clamp to 1..10 only happens when the state returns through
        // UpdateIndexValues.
        if (int.TryParse(value, out int index))
        {
            DispatchAction(new RoleDetailFollowGroupStartIndexChangedAction()
            {
                Id = CurrentRoleId,
                Value = index,
            });
        }
    }

    private void ChangeEndBase(GroupBasePoint? value)
    {
        DispatchAction(new RoleDetailFollowGroupEndBaseChangedAction()
        {
            Id = CurrentRoleId,
            Value = value ?? default,
        });
    }

    private void ChangeEndIndex(string? value)
    {
        if (int.TryParse(value, out int index))
        {
            DispatchAction(new RoleDetailFollowGroupEndIndexChangedAction()
            {
                Id = CurrentRoleId,
                Value = index,
            });
        }
    }

    // ヘルパーメソッド群
    private int ParseIndexSafe(string? index, int defaultValue = 1)
    {
        // Null, empty or non-numeric text all read as 1, so every layout formula always gets a
        // number.
        return int.TryParse(index, out int result) ? result : defaultValue;
    }

    /// <summary>
    /// Traces: "0" gives "1", "15" gives "10", "abc" parses to the default 1 and gives "1".
    /// </summary>
    private string ClampIndexValue(string? value)
    {
        int i = ParseIndexSafe(value);
        if (i > 10) return "10";
        if (i < 1) return "1";
        return i.ToString();
    }

    private void UpdateBasePointStates()
    {
        // Only two combinations count as same-base: both points at StageLeftEnd, or both at
        // StageRightEnd.
        IsBothStageLeftEnd  = CurrentStartBase == GroupBasePoint.StageLeftEnd  && CurrentEndBase == GroupBasePoint.StageLeftEnd;
        IsBothStageRightEnd = CurrentStartBase == GroupBasePoint.StageRightEnd && CurrentEndBase == GroupBasePoint.StageRightEnd;
        IsSameBaseStage     = IsBothStageLeftEnd || IsBothStageRightEnd;
        // Always the opposite of IsSameBaseStage, so it also covers mixed bases and any point that
        // is None.
        IsDifferentBaseStage = !IsBothStageLeftEnd && !IsBothStageRightEnd;
    }

    private void UpdateIndexValues(Role value)
    {
        // When any link in the chain is null the index is taken as "1"; the value is then clamped
        // into 1..10.
        string s = value.Follower?.FollowTargetOptions?.Group?.StartPoint?.Index.ToString() ?? "1";
        StartIndex = ClampIndexValue(s);
        string e = value.Follower?.FollowTargetOptions?.Group?.EndPoint?.Index.ToString() ?? "1";
        EndIndex = ClampIndexValue(e);
    }

    private void UpdateDifferentBaseStageIndexes(Role value)
    {
        // RightIndex and LeftIndex are refreshed only here. In a same-base layout they keep
        // whatever values the last different-base update left.
        if (!IsDifferentBaseStage) return;

        SetLeftIndexFromRole(value);
        SetRightIndexFromRole(value);
    }

    private void SetLeftIndexFromRole(Role value)
    {
        // The left index comes from whichever point sits at the stage-left end. Example: start at
        // StageRightEnd and end at StageLeftEnd gives the end point's index.
        string idx = (CurrentStartBase != GroupBasePoint.StageLeftEnd)
            ? value.Follower?.FollowTargetOptions?.Group?.EndPoint?.Index.ToString()   ?? "1"
            : value.Follower?.FollowTargetOptions?.Group?.StartPoint?.Index.ToString() ?? "1";
        SetLeftIndex(idx);
    }

    private void SetRightIndexFromRole(Role value)
    {
        // The right index comes from the end point when it sits at StageRightEnd, otherwise from
        // the start point. So start at StageLeftEnd with end at StageRightEnd gives left = start
        // and right = end.
        string idx = (CurrentEndBase != GroupBasePoint.StageRightEnd)
            ? value.Follower?.FollowTargetOptions?.Group?.StartPoint?.Index.ToString() ?? "1"
            : value.Follower?.FollowTargetOptions?.Group?.EndPoint?.Index.ToString()   ?? "1";
        SetRightIndex(idx);
    }

    private void UpdateOutRangeLineFlags()
    {
        // Both indexes are null until the first different-base update, and then no line style is
        // set.
        if (RightIndex is null || LeftIndex is null) return;

        int r = ParseIndexSafe(RightIndex);
        int l = ParseIndexSafe(LeftIndex);

        // Exactly one flag of each pair is true: an index of 3 gives a solid line, and an index of
        // 4 or more gives a dotted one.
        IsRightOutRangeSolidLine  = r <  _rightLeftBoundaryValue;
        IsRightOutRangeDottedLine = r >= _rightLeftBoundaryValue;
        IsLeftOutRangeSolidLine   = l <  _rightLeftBoundaryValue;
        IsLeftOutRangeDottedLine  = l >= _rightLeftBoundaryValue;
    }

    private void UpdateDisplayPositions()
    {
        // Margins are computed first because the marker routines read StartIndexMargin,
        // EndIndexMargin, LeftIndexMargin and StartEndIndexRangeWidth.
        UpdateIndxPosition();
        if (IsDifferentBaseStage) UpdateRightLeftIndexMarkers();
        else                      UpdateStartIndexMarkers();
    }

    private void SetRightIndex(string? value) => RightIndex = ClampIndexValue(value);
    private void SetLeftIndex(string? value)  => LeftIndex  = ClampIndexValue(value);

    private void UpdateIndxPosition()
    {
        if (StartIndex is not null && EndIndex is not null)
        {
            // Only the two same-base cases set the start and end margins; for mixed bases those
            // margins keep their earlier values.
            if (IsBothStageRightEnd) UpdateRightEndAlignedPositions();
            else if (IsBothStageLeftEnd) UpdateLeftEndAlignedPositions();
        }

        if (RightIndex is not null && LeftIndex is not null && IsDifferentBaseStage)
        {
            UpdateDifferentBaseStagePositions();
        }
    }
    // 本来右寄せのものを左基点に変更する処理
    private void UpdateRightEndAlignedPositions()
    {
        // Trace for start 3 and end 6: s = 60 and e = 144, so the label margins are 50 and 134,
        // the range width is 84, the bar starts at 65 and the arrow is shown.
        double s = CalculateLeftMargin(StartIndex);
        double e = CalculateLeftMargin(EndIndex);

        StartIndexMargin = new Thickness(s - _indexWidth/2, 0, 0, 0);
        EndIndexMargin   = new Thickness(e - _indexWidth/2, 0, 0, 0);
        // In the right-end layout the left arrow sits 4 units in from the left and the right arrow
        // 16 units in from the right; the left-end layout swaps them.
        LeftArrowMargin  = new Thickness(_rightLeftBoundaryValue,0, 0,   0);
        RightArrowMargin = new Thickness(0,0, 16,       0);

        StartEndIndexRangeWidth  = Math.Abs(e - s);
        // The range bar always starts at the smaller of the two positions plus 5, whichever index
        // is larger.
        StartEndIndexRangeMargin = s > e
            ? new Thickness(e + _indexWidth/4, 0, 0, 0)
            : new Thickness(s + _indexWidth/4, 0, 0, 0);

        UpdateStartEndArrowVisibility();
    }

    private void UpdateLeftEndAlignedPositions()
    {
        double s = CalculateLeftMargin(StartIndex);
        double e = CalculateLeftMargin(EndIndex);

        // Positions are mirrored across the 251-wide strip. For start 3 and end 6 the labels land
        // at 181 and 97.
        StartIndexMargin = new Thickness(_groupSettingWidth - s - _indexWidth/2, 0, 0, 0);
        EndIndexMargin   = new Thickness(_groupSettingWidth - e - _indexWidth/2, 0, 0, 0);
        LeftArrowMargin  = new Thickness(16,      0, 0,                      0);
        RightArrowMargin = new Thickness(0, 0, _rightLeftBoundaryValue,      0);

        StartEndIndexRangeWidth  = Math.Abs(e - s);
        // The bar starts from the mirrored larger position. For start 3 and end 6 that is 251 -
        // 144 - 5 = 102, with width 84.
        StartEndIndexRangeMargin = s > e
            ? new Thickness(_groupSettingWidth - s -_indexWidth/4, 0, 0, 0)
            : new Thickness(_groupSettingWidth - e - _indexWidth/4, 0, 0, 0);

        UpdateStartEndArrowVisibility();
    }
// クリップされた値をインデックスに設定する処理
    private void UpdateDifferentBaseStagePositions()
    {
        // Clipped positions are at most 88, so an index of 4 or more lands in the same place.
        // Example: left 2 and right 3 give l = 32 and r = 60.
        double l = CalculateClippedLeftMargin(LeftIndex);
        double r = CalculateClippedLeftMargin(RightIndex);

        LeftIndexMargin = new Thickness(_groupSettingWidth - l - _indexWidth/2, 0, 0, 0);
        RightIndexMargin = new Thickness(r  - _indexWidth/2, 0, 0, 0);

        // Measured between the two label margins: with left 2 and right 3 the margins are 209 and
        // 50, so the width is 159 and the bar starts at 65.
        StartEndIndexRangeWidth  = LeftIndexMargin.Left - RightIndexMargin.Left;
        StartEndIndexRangeMargin = new Thickness(r + _indexWidth/4, 0, 0, 0);

        UpdateStartEndArrowVisibility();
    }

    private void UpdateStartEndArrowVisibility()
        => IsStartEndArrowVisible = StartEndIndexRangeWidth > _minArrowDisplayWidth;

    /// <summary>
    /// Index n maps to 32 + 28 * (n - 2): index 1 is 4, index 2 is 32 and index 10 is 256.
    /// </summary>
    private double CalculateLeftMargin(string? index)
        => 32 + _minArrowDisplayWidth * (ParseIndexSafe(index) - 2);

    // オーバーフローしないように値をクリップする
    private double CalculateClippedLeftMargin(string? index)
    {
        int i = ParseIndexSafe(index);
        // Indexes of 4 and above use the index-4 step, so this never returns more than 88; index 3
        // gives 60.
        int clamped = i >= _rightLeftBoundaryValue ? _rightLeftBoundaryValue - 2 : i - 2;
        return 32 + _minArrowDisplayWidth * clamped;
    }

    // インデックスマーカー位置を計算するメソッド
    private void UpdateStartIndexMarkers()
    {
        // The lists are cleared before the null check, so a missing index leaves both lists empty
        // rather than stale.
        StartIndexMarkers.Clear();
        StartIndexOutRangeMarkers.Clear();

        if (StartIndex is null || EndIndex is null) return;

        CalculateStartMarkersMetrics(
            out double baseLeft,
            out double rangeOutBaseLeft,
            out double range,
            out double leftOutRange,
            out double rightOutRange);

        CalculateStartMarkersCounts();

        AddStartIndexMarkers(baseLeft, range);
        AddStartIndexOutRangeMarkers(rangeOutBaseLeft, leftOutRange, rightOutRange);
    }

    private void CalculateStartMarkersMetrics(
        out double baseLeft,
        out double rangeOutBaseLeft,
        out double range,
        out double leftOutRange,
        out double rightOutRange)
    {
        // Every value here depends only on which label is further left. baseLeft is the smaller
        // label margin, and the bar-side markers start from it.
        baseLeft = StartIndexMargin.Left > EndIndexMargin.Left
            ? EndIndexMargin.Left
            : StartIndexMargin.Left;

        // Out-of-range markers start 36 units past the larger label: its own width of 21 plus a
        // 15-unit gap.
        rangeOutBaseLeft = StartIndexMargin.Left > EndIndexMargin.Left
            ? StartIndexMargin.Left + _indexWidth + 15
            : EndIndexMargin.Left + _indexWidth + 15;

        range = Math.Max(StartEndIndexRangeWidth, 0);

        leftOutRange = StartIndexMargin.Left > EndIndexMargin.Left
            ? Math.Max(_groupSettingWidth - (StartIndexMargin.Left + _indexWidth), 0)
            : Math.Max(_groupSettingWidth - (EndIndexMargin.Left   + _indexWidth), 0);

        rightOutRange = StartIndexMargin.Left > EndIndexMargin.Left
            ? Math.Max(EndIndexMargin.Left,   0)
            : Math.Max(StartIndexMargin.Left, 0);
    }

    private void CalculateStartMarkersCounts()
    {
        // Traces: start 3 and end 6 give 3 in-range steps and 2 out-of-range markers; equal
        // indexes give 0 and index - 1.
        _startMarkersCount = ParseIndexSafe(EndIndex) > ParseIndexSafe(StartIndex)
            ? ParseIndexSafe(EndIndex)   - ParseIndexSafe(StartIndex)
            : ParseIndexSafe(StartIndex) - ParseIndexSafe(EndIndex);

        _startOutRangeMarkersCount = ParseIndexSafe(EndIndex) > ParseIndexSafe(StartIndex)
            ? ParseIndexSafe(StartIndex) - 1
            : ParseIndexSafe(EndIndex)   - 1;
    }

    private void AddStartIndexMarkers(double baseLeft, double range)
    {
        if (_startMarkersCount <= 0) return;

        double SlotWidth = _minArrowDisplayWidth;
        // The even spacing across the bar is capped at one 28-unit slot and floored at 0, so a
        // narrow bar never pushes markers backwards.
        double spacing   = _startMarkersCount > 1
            ? (range - _markerWidth) / (_startMarkersCount - 1)
            : 0;

        double spacingUsage = _startMarkersCount > 1
            ? Math.Max(0, Math.Min(SlotWidth, spacing))
            : 0;

        // The loop starts at 1, so it adds count - 1 markers between the two labels. For start 3
        // and end 6 with baseLeft 50, markers land at 84 and 112.
        for (int i = 1; i < _startMarkersCount; i++)
        {
            
            double left = baseLeft + i * spacingUsage;

            StartIndexMarkers.Add(new IndexMarker { Left = left + 6 } );
        }
    }

    private void AddStartIndexOutRangeMarkers(double rangeOutBaseLeft, double leftOutRange, double rightOutRange)
    {
        if (_startOutRangeMarkersCount <= 0) return;
        double SlotWidth = _minArrowDisplayWidth;

        for (int i = 0; i < _startOutRangeMarkersCount; i++)
        {
            // In the right-end layout the out-of-range markers run from the strip's left edge, -4,
            // 24, and so on. Otherwise they run on from rangeOutBaseLeft; for left-end start 3 and
            // end 6 that gives 217 and 245.
            double left = IsBothStageRightEnd
                ? (i * SlotWidth) - _rightLeftBoundaryValue
                : rangeOutBaseLeft + (i * SlotWidth);

            StartIndexOutRangeMarkers.Add(new IndexMarker { Left = left });
        }
    }

    private void UpdateRightLeftIndexMarkers()
    {
        // Cleared before the null check, for the same reason as in UpdateStartIndexMarkers.
        RightIndexOutRangeMarkers.Clear();
        LeftIndexOutRangeMarkers.Clear();

        if (LeftIndex is null || RightIndex is null) return;
        
        CalculateRightLeftMarkersMetrics(
            out double leftOutRangeBaseLeft,
            out double rightOutRange,
            out double leftOutRange);
        CalculateRightLeftMarkersCounts();

        AddRightIndexOutRangeMarkers(rightOutRange);
        AddLeftIndexOutRangeMarkers(leftOutRangeBaseLeft, leftOutRange);
    }

    private void CalculateRightLeftMarkersMetrics(out double leftOutRangeBaseLeft, out double rightOutRange, out double leftOutRange)
    {
        // The left-side markers begin 36 units after the left label, in the same way as the
        // same-base out-of-range markers.
        leftOutRangeBaseLeft = LeftIndexMargin.Left + _indexWidth + 15;
        rightOutRange        = Math.Max(RightIndexMargin.Left, 0);
        leftOutRange         = Math.Max(_groupSettingWidth - (LeftIndexMargin.Left + _indexWidth + 15), 0);
    }

    private void CalculateRightLeftMarkersCounts()
    {
        // Counts follow the clipping in CalculateClippedLeftMargin: min(index, 4) - 1, so there
        // are at most 3 markers per side and none for index 1.
        _rightOutRangeMarkersCount = ParseIndexSafe(RightIndex) >= _rightLeftBoundaryValue
            ? _rightLeftBoundaryValue - 1
            : ParseIndexSafe(RightIndex) - 1;

        _leftOutRangeMarkersCount  = ParseIndexSafe(LeftIndex) >= _rightLeftBoundaryValue
            ? _rightLeftBoundaryValue - 1 
            : ParseIndexSafe(LeftIndex) - 1;
    }

    private void AddRightIndexOutRangeMarkers(double rightOutRange)
    {
        if (_rightOutRangeMarkersCount <= 0) return;
        double SlotWidth = _minArrowDisplayWidth;

        for (int i = 0; i < _rightOutRangeMarkersCount; i++)
        {
            double left = i * SlotWidth;
            // Right-side markers sit at -4, 24, 52 from the strip's left edge, independent of the
            // right label's margin.
            RightIndexOutRangeMarkers.Add(new IndexMarker { Left = left - _rightLeftBoundaryValue } );
        }
    }

    private void AddLeftIndexOutRangeMarkers(double leftOutRangeBaseLeft, double leftOutRange)
    {
        if (_leftOutRangeMarkersCount <= 0) return;
        double SlotWidth = _minArrowDisplayWidth;

        for (int i = 0; i < _leftOutRangeMarkersCount; i++)
        {
            // Example: left index 2 puts the left label at 209, so its single marker lands at 245.
            double left = leftOutRangeBaseLeft + (i * SlotWidth);
            LeftIndexOutRangeMarkers.Add(new IndexMarker { Left = left });
        }
    }
}
