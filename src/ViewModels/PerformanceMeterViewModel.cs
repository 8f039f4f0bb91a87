/*
 * Turns the store's Fps value into a displayed AI processing rate with a colour level and a
 * warning icon. The meter is shown only while the machine is Running and detection visualization
 * is visible. Two store subscriptions made in the constructor drive all property changes.
 */
using System;
using RoleSettingApp.Models.States;
using Prism.Mvvm;
using System.Reactive.Linq;
using System.Linq;
using Redux;

namespace RoleSettingApp.ViewModels
{
    public enum FpsColorLevel
    {
        Red,
        Yellow,
        Green,
    }
    public class PerformanceMeterViewModel : BindableBase
    {
        private readonly IStore<RoleSettingApp.Models.States.State> _store;
        private bool _isVisiblePerformance;
        private bool _isVisibleWarningIcon;
        private string _aiProcessFps = string.Empty;
        private FpsColorLevel _fpsColorLevel = FpsColorLevel.Green;

        public bool IsVisiblePerformance
        {
            get { return _isVisiblePerformance; }
            set { SetProperty(ref _isVisiblePerformance, value); }
        }
        public bool IsVisibleWarningIcon
        {
            get { return _isVisibleWarningIcon; }
            set { SetProperty(ref _isVisibleWarningIcon, value); }
        }
        public string AIProcessFps
        {
            get { return _aiProcessFps; }
            set { SetProperty(ref _aiProcessFps, value); }
        }
        public FpsColorLevel FpsColorLevel
        {
            get { return _fpsColorLevel; }
            set { SetProperty(ref _fpsColorLevel, value); }
        }
        public PerformanceMeterViewModel(IStore<RoleSettingApp.Models.States.State> store)
        {
            _store = store;
            // The key is an anonymous type, which compares by value, so the handler runs when any
            // of the three fields changes.
            _store.DistinctUntilChanged(state => new
            {
                state.ApplicationState.SystemConnection,
                state.McoState.Status,
                state.ApplicationState.IsDetectionVisualizationVisible,
            }).Subscribe(state => {
                UpdateStatus(state.McoState.Status, state.ApplicationState.IsDetectionVisualizationVisible);
            });
            _store.DistinctUntilChanged(state => state.McoState.Performance.Fps).Subscribe(state => {
                UpdateFps(state.McoState.Performance.Fps);
            });
        }

        private void UpdateStatus(MachineStatus state, bool isDetectionVisualizationVisible)
        {
            // On bool operands the & operator gives the same result as &&.
            IsVisiblePerformance = state == MachineStatus.Running & isDetectionVisualizationVisible;
        }

        private void UpdateWarning(FpsStatus? status)
        {
            IsVisibleWarningIcon = status == FpsStatus.Unstable;
        }

        private void UpdateFps(double fps)
        {
            // The value is doubled, capped at 10 and rounded to even. For example, fps 0.7 gives
            // 1.4, which rounds to 1 (Red). Fps 1.25 gives 2.5, which rounds to 2 (Yellow), and
            // fps 8 gives 10 (Green).
            var aIProcessFps = Math.Round(Math.Min(fps * 2, 10));
            AIProcessFps = aIProcessFps.ToString();
            // Only Red turns the warning icon on; the other levels always turn it off.
            if (aIProcessFps < 2) {
                this.FpsColorLevel = FpsColorLevel.Red;
                IsVisibleWarningIcon = true;
            }
            else if (aIProcessFps < 4)
            {
                this.FpsColorLevel = FpsColorLevel.Yellow;
                IsVisibleWarningIcon = false;
            }
            else
            {
                this.FpsColorLevel = FpsColorLevel.Green;
                IsVisibleWarningIcon = false;
            }
        }
    }
}
