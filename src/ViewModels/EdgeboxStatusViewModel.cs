/*
 * Turns the store's connection settings and machine status into a status string, a status enum,
 * and whether to show the active role set. It also formats the active role set number. Two
 * subscriptions do this work: one fires when the connection or the status changes, and the other
 * fires when the active role set id changes. The two are independent, so the role set label is
 * kept up to date even while it is hidden.
 */
using System;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// EdgeBoxの現在の状態を表示するためのView用のViewModel
    /// </summary>
    public class EdgeBoxStatusViewModel : BindableBase
    {
        #region private
        private readonly IStore<State> _store;
        /// <summary>
        /// The role set is shown at first, until the first status emission sets the real value.
        /// </summary>
        private bool _isVisibleActiveRoleSet = true;
        private string _mcoStatusString = string.Empty;
        private McoStatus _mcoStatus = default;
        private string _activeRoleSet = string.Empty;
        #endregion

        #region コンストラクタ
        public EdgeBoxStatusViewModel(IStore<State> store)
        {
            _store = store;
            // Only a change in either of these two values triggers an update.
            _store.DistinctUntilChanged(state => new
            {
                state.ApplicationState.SystemConnection,
                state.McoState.Status
            })
                .Subscribe(state =>
                {
                    UpdateStatus(state.ApplicationState.SystemConnection, state.McoState.Status);
                });
            _store.DistinctUntilChanged(state => state.McoState.ActiveRoleSet.Id)
                  .Subscribe(state =>
                  {
                      var tempActiveRoleSetId = state.McoState.ActiveRoleSet.Id;
                      // Ids 1 to 50 are padded to two digits (7 gives "07", 50 gives "50"); 0,
                      // negative ids and anything above 50 give an empty string.
                      ActiveRoleSet = tempActiveRoleSetId <= 0 || tempActiveRoleSetId > 50 ? string.Empty : $"{state.McoState.ActiveRoleSet.Id:d2}";
                  });
        }
        #endregion

        #region public
        /// <summary>
        /// アクティブロールセットの表示をするかどうか
        /// </summary>
        public bool IsVisibleActiveRoleSet { get => _isVisibleActiveRoleSet; set { SetProperty(ref _isVisibleActiveRoleSet, value); } }
        /// <summary>
        /// 動作状態 表示文字列
        /// </summary>
        public string McoStatusString { get => _mcoStatusString; set { SetProperty(ref _mcoStatusString, value); } }
        /// <summary>
        /// 動作状態
        /// </summary>
        public McoStatus McoStatus { get => _mcoStatus; set { SetProperty(ref _mcoStatus, value); } }
        /// <summary>
        /// アクティブロールセット 表示文字列
        /// </summary>
        public string ActiveRoleSet { get => _activeRoleSet; set { SetProperty(ref _activeRoleSet, value); } }
        #endregion

        #region private
        /// <summary>
        /// 接続状態に応じて動作状態とアクティブロールセットの表示有無を更新する
        /// </summary>
        /// <param name="conn">接続状態</param>
        /// <param name="state">動作状態</param>
        private void UpdateStatus(SystemConnection conn, MachineStatus state)
        {
            // Counts as registered only with a non-empty IPv4 address and a port above 0; a null
            // connection or address falls to Unregistered whatever the machine state is.
            var (result, mcoStatus, isVisibleActiveRoleSet) =
                string.IsNullOrEmpty(conn?.Address?.V4) == false
                && (conn?.PortNo ?? 0) > 0
                    ? state switch
                    {
                        MachineStatus.Busy => (Resources.notAccepted, McoStatus.Busy, false),
                        MachineStatus.Running => (Resources.executing + "：", McoStatus.Running, true),
                        MachineStatus.Idle => (Resources.stop, McoStatus.Idle, false),
                        MachineStatus.Booting => (Resources.startingUp, McoStatus.Booting, false),
                        _ => (Resources.unconnectable, McoStatus.Disconnected, false),
                    }
                    : (Resources.unregistered, McoStatus.Unregistered, false);

            this.McoStatusString = result;
            McoStatus = mcoStatus;
            IsVisibleActiveRoleSet = isVisibleActiveRoleSet;
        }
        #endregion
    }
}
