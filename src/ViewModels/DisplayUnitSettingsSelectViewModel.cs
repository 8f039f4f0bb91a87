/*
 * Keeps two check flags in step with the display unit held in the Redux store, and turns a
 * unit-name button press into a store action. The constructor subscribes to the store so that each
 * change of unit flows into UpdateCurrentSetting. The command parses the name and dispatches it
 * without touching the flags. The flags change only when the store emits the new unit back through
 * the subscription.
 */
using System;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// 標準／独自単位の選択ViewModelクラス
    /// </summary>
    public class DisplayUnitSettingsSelectViewModel : BindableBase
    {
        #region private
        private readonly IStore<State> _store;
        /// <summary>
        /// Meter starts checked and Inch unchecked, and they stay that way until the store first
        /// reports a unit.
        /// </summary>
        private bool _isCheckedMeter = true;
        private bool _isCheckedInch = false;
        #endregion

        #region コンストラクタ
        public DisplayUnitSettingsSelectViewModel(IStore<State> store)
        {
            _store = store;
            // The anonymous type compares by value, so only a change of DisplayUnit passes
            // through; other state changes are filtered out.
            _store.DistinctUntilChanged(state => new
            {
                state.McoState.DisplayUnitSettings.DisplayUnit
            })
            .Subscribe(state =>
            {
                UpdateDisplayUnitSettingsSelect(state.McoState.DisplayUnitSettings.DisplayUnit);
            });
        }
        #endregion

        #region public
        /// <summary>
        /// チェック状態（メートル）
        /// </summary>
        public bool IsCheckedMeter
        {
            get => _isCheckedMeter;
            set { SetProperty(ref _isCheckedMeter, value); }
        }
        /// <summary>
        /// チェック状態（インチ）
        /// </summary>
        public bool IsCheckedInch
        {
            get => _isCheckedInch;
            set { SetProperty(ref _isCheckedInch, value); }
        }
        #endregion

        #region DelegateCommand
        private DelegateCommand<string> _onDisplayUnitButtonClicked;

        /// <summary>
        /// 単位名押下時イベント ※パラメータ：単位名（パラメーターは、DisplayUnitに対応した列挙型文字列）
        /// </summary>
        public DelegateCommand<string> OnDisplayUnitButtonClicked
        {
            // Created on first access and reused after that, so bindings always see the same
            // command instance.
            get { return _onDisplayUnitButtonClicked ?? (_onDisplayUnitButtonClicked = new DelegateCommand<string>((value) => DisplayUnitChanged(value))); }
        }
        #endregion

        #region private

        /// <summary>
        /// 表示単位の選択状態の更新
        /// </summary>
        /// <param name="displayUnit">表示単位</param>
        private void UpdateDisplayUnitSettingsSelect(DisplayUnit displayUnit)
        {
            //現在の単位状態を確認して、チェックボックスの状態を変更する
            UpdateCurrentSetting(displayUnit);
        }

        /// <summary>
        /// 現在の単位状態を確認して、チェックボックスの状態を変更する
        /// </summary>
        /// <param name="displayUnit">表示単位</param>
        private void UpdateCurrentSetting(DisplayUnit displayUnit)
        {
            // Both flags come from one value, so at most one is true; a unit other than Meter or
            // Inch leaves both false.
            IsCheckedMeter = displayUnit == DisplayUnit.Meter;
            IsCheckedInch = displayUnit == DisplayUnit.Inch;
        }

        /// <summary>
        /// 選択した単位変更
        /// </summary>
        /// <param name="displayUnitNameInput">単位名</param>
        private void DisplayUnitChanged(string displayUnitNameInput)
        {
            // ignoreCase is true, so "inch" and "INCH" both parse; a name that fails to parse
            // dispatches nothing and leaves the flags unchanged.
            if (Enum.TryParse(displayUnitNameInput, true, out DisplayUnit result))
            {
                // The check flags are not set here; they follow once the store emits the changed
                // unit to the subscription above.
                _store.Dispatch(new DisplayUnitSettingsSelectAction() { DisplayUnit = result });
            }
        }
        #endregion
    }
}
