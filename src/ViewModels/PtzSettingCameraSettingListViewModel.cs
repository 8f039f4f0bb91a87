/*
 * Shows a fixed list of six camera rows and mirrors the store into them. Registered cameras fill
 * rows by Id, rows with no matching camera are reset to an empty Camera, and a count label of the
 * form "(n/6)" is kept. Selection runs both ways: choosing a row dispatches
 * CameraRowSelectedActions, and the store's selected number sets SelectedCamera. Subscriptions end
 * when a PtzSettingDialogEvent is published or Dispose is called.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using System.Reactive.Disposables;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    public class PtzSettingCameraSettingListViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Number of rows created and the denominator in the count label.
        /// </summary>
        private const int MaxCameraCount = 6;
        private readonly IStore<State> _store;
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _token;
        private bool _disposed = false;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public PtzSettingCameraSettingListViewModel(IStore<State> store, IDialogService dialogService, IEventAggregator eventAggregator = null)
        {
            _store = store;
            _eventAggregator = eventAggregator ?? new EventAggregator();
            _token = _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Subscribe(OnDialogClosed);
            // Rows exist before any state arrives; row i gets a placeholder camera with Id i + 1.
            for (int i = 0; i < MaxCameraCount; i++)
            {
                Camera camera = new Camera { Id = i + 1 };
                CameraList.Add(new ObservableCamera(camera, _store, dialogService, null));
            }

            // Tuple equality falls back to List reference equality, so this fires when a new list
            // instance appears.
            var s3 = _store.DistinctUntilChanged(state => new Tuple<List<Camera>>(state.DeviceState.Cameras)).Subscribe(state =>
            {
                InfoStateCameraChanged(state.DeviceState.Cameras);
            });
            _disposables.Add(s3);

            var s4 = _store.DistinctUntilChanged(state => new Tuple<int?>(state.ApplicationState.SelectedCameraNo)).Subscribe(state =>
            {
                SelectedCameraChange(state.ApplicationState.SelectedCameraNo);
            });
            _disposables.Add(s4);

            var s6 = _store.DistinctUntilChanged(state => new Tuple<List<VirtualCamera>>(state.VirtualCameraSettingState.VirtualCameraList)).Subscribe(state =>
            {
                InfoStateVirtualCameraChanged(state.VirtualCameraSettingState.VirtualCameraList);
            });
            _disposables.Add(s6);
        }

        private ObservableCollection<ObservableCamera> _cameraList = new ObservableCollection<ObservableCamera>();
        public ObservableCollection<ObservableCamera> CameraList
        {
            get { return _cameraList; }
            set { SetProperty(ref _cameraList, value); }
        }

        private string _cameraCount = string.Empty;
        public string CameraCount
        {
            get { return _cameraCount; }
            private set { SetProperty(ref _cameraCount, value); }
        }

        private ObservableCamera _selectedCamera;
        public ObservableCamera SelectedCamera
        {
            get { return _selectedCamera; }
            set { SetProperty(ref _selectedCamera, value); }
        }

        private DelegateCommand _onSelectionChanged;
        public DelegateCommand OnSelectionChanged =>
            _onSelectionChanged ?? (_onSelectionChanged = new DelegateCommand(ChangeCameraSelected));

        private void OnDialogClosed(PtzSettingDialogEvent e)
        {
            Dispose();
        }

        /// <summary>
        /// Reads IsSelected from the rows and takes the first one; a CameraNo that is not a number
        /// dispatches nothing.
        /// </summary>
        private void ChangeCameraSelected()
        {
            var selectedCamera = CameraList.FirstOrDefault(c => c.IsSelected);
            if (selectedCamera == null)
            {
                return;
            }

            if (int.TryParse(selectedCamera.CameraNo, out var cameraNo))
            {
                _store.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = cameraNo });
            }
        }

        /// <summary>
        /// Example: four registered cameras gives "(4/6)"; every camera in the list is counted,
        /// whatever its Id.
        /// </summary>
        private void UpdateRegisteredCameraCount(List<Camera> cameras)
        {
            CameraCount = $"({cameras.Count()}/{MaxCameraCount})";
        }
        /// <summary>
        /// A null list leaves the rows and the count untouched. Rows are matched by comparing the
        /// Id as text with CameraNo.
        /// </summary>
        private void InfoStateCameraChanged(List<Camera> cameras)
        {
            if (cameras != null)
            {
                foreach (var cameraData in CameraList)
                {
                    var camera = cameras.Find(c => c.Id.ToString() == cameraData.CameraNo);
                    if (camera != null)
                    {
                        cameraData.UpdateCameraData(camera);
                    }
                    else
                    {
                        cameraData.UpdateCameraData(new Camera());
                    }
                }
                UpdateRegisteredCameraCount(cameras);
            }
        }


        /// <summary>
        /// A null number or no matching row leaves SelectedCamera null.
        /// </summary>
        private void SelectedCameraChange(int? cameraNo)
        {
            SelectedCamera = null;
            // Camera配下のプロパティが変更され、（RegistrationChange）、Changeが発火した時、リストから要素を引くと、例外が発生してしまうので、
            // インスタンスをすげ替えて対処
            if (cameraNo != null && CameraList.Any())
            {
                SelectedCamera = CameraList.Where(c => c.CameraNo == cameraNo.ToString()).FirstOrDefault();
            }
        }

        /// <summary>
        /// A row whose number matches some virtual camera Id is handed the whole list, not only its
        /// own entry.
        /// </summary>
        private void InfoStateVirtualCameraChanged(List<VirtualCamera> cameras)
        {
            foreach (var cameraData in CameraList)
            {
                var camera = cameras.Find(c => c.Id.ToString().Equals(cameraData.CameraNo));
                if (camera != null)
                {
                    cameraData.UpdateVirtualCameraData(cameras);
                }
            }
        }

        /// <summary>
        /// Guarded by _disposed, so repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Unsubscribe(_token);
                _disposables.Dispose();
                _disposed = true;
            }
        }
    }
}
