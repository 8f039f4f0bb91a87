/*
 * Mirrors the store's composition setting into two check flags and turns composition button clicks
 * into store dispatches. The constructor subscribes to the store, and each change of the
 * composition value sets IsCheckedSubject and IsCheckedFrame through UpdateCurrentSetting. A click
 * passes its string parameter to CompositionChanged, which parses it into Composition and
 * dispatches CompositionAdjustmentMethodChangedAction. The click handler never sets the flags
 * itself; they move only when the dispatched value reaches the store and comes back through the
 * subscription.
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
    /// 構図調整ウィンドウのViewModel
    /// </summary>
    public class CompositionAdjustmentSelectViewModel : BindableBase
    {
        #region Field
        private readonly IStore<State> _store;

        /// <summary>
        /// Starts true so the subject option shows as chosen until the subscription delivers a
        /// store value.
        /// </summary>
        private bool _isCheckedSubject = true;

        private bool _isCheckedFrame;
        #endregion

        #region Constructor
        public CompositionAdjustmentSelectViewModel(IStore<State> store)
        {
            _store = store;

            // Keyed on the composition value, so store updates that leave it unchanged do not
            // reach UpdateCompositionAdjustmentSelect.
            _store.DistinctUntilChanged<State, Composition>(state => state.McoState.AdjustmentMethod.CompositionAdjustment).Subscribe(state =>
            {
                UpdateCompositionAdjustmentSelect(state.McoState.AdjustmentMethod.CompositionAdjustment);
            });
        }
        #endregion

        #region Property
        /// <summary>
        /// ルール(被写体)
        /// </summary>
        public bool IsCheckedSubject
        {
            get => _isCheckedSubject;
            set => SetProperty(ref _isCheckedSubject, value);
        }

        /// <summary>
        /// ルール(フレーム)
        /// </summary>
        public bool IsCheckedFrame
        {
            get => _isCheckedFrame;
            set => SetProperty(ref _isCheckedFrame, value);
        }
        #endregion

        #region Action
        /// <summary>
        /// 構図ボタン押下時操作
        /// </summary>
        private DelegateCommand<string> _onCompositionButtonClicked;
        public DelegateCommand<string> OnCompositionButtonClicked => _onCompositionButtonClicked ?? (_onCompositionButtonClicked = new DelegateCommand<string>(value =>
        {
            CompositionChanged(value);
        }));
        #endregion

        #region Method
        /// <summary>
        /// 構図調整画面の情報更新
        /// </summary>
        /// <param name="compositionAdjustments">構図調整設定</param>
        private void UpdateCompositionAdjustmentSelect(Composition compositionAdjustments)
        {
            UpdateCurrentSetting(compositionAdjustments);
        }

        private void UpdateCurrentSetting(Composition composition)
        {
            // Both flags come from one comparison each, so Subject or Frame sets exactly one of
            // them, and any other Composition value clears both.
            IsCheckedSubject = composition == Composition.Subject;
            IsCheckedFrame = composition == Composition.Frame;
        }

        /// <summary>
        /// 構図データ変更
        /// </summary>
        /// <param name="compositionNameInput">構図名</param>
        private void CompositionChanged(string compositionNameInput)
        {
            // Case-insensitive parse, so "subject" and "FRAME" both match; a string that fails to
            // parse dispatches nothing and leaves the flags as they are.
            if (Enum.TryParse(compositionNameInput, true, out Composition composition))
            {
                _store.Dispatch(new CompositionAdjustmentMethodChangedAction()
                {
                    Composition = composition
                });
            }
        }
        #endregion
    }
}
