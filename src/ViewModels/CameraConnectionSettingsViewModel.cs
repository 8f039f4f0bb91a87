/*
 * Mirrors the store's ApplicationState.IsSettingEditing flag into an inverted CanEdit property, so
 * the camera connection settings view is locked while other settings are being edited and unlocked
 * when editing ends.
 */
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Models.States;
using System;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    public class CameraConnectionSettingsViewModel : BindableBase
    {
        private readonly IStore<State> _store;
        private bool _canEdit = true;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraConnectionSettingsViewModel(IStore<State> store)
        {
            _store = store;

            // 自身の固有の状態に更新があった場合のみ発火する Subscribe
            _ = _store.DistinctUntilChanged(state => state.ApplicationState.IsSettingEditing)
              .Subscribe(state =>
              {
                  IsSettingEditingStateChanged(state.ApplicationState.IsSettingEditing);
              });
        }

        #region public プロパティ
        // UI 操作可・不可
        public bool CanEdit
        {
            get => _canEdit;
            set => SetProperty(ref _canEdit, value);
        }
        #endregion public プロパティ

        #region private メソッド

        // State の変更を検知するハンドラ。
        // UI 操作可・不可
        private void IsSettingEditingStateChanged(bool state)
        {
            // Example: IsSettingEditing true gives CanEdit false.
            CanEdit = !state;
        }
        #endregion private メソッド
    }
}
