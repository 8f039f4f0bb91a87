/*
 * Represents one virtual camera row on the role-setting screen as a bindable object. The full
 * constructor fills its properties once, and later writes raise change notifications through
 * SetProperty. The row never reads the Redux store and only dispatches to it. Picking a role
 * dispatches the row's role set, camera id and chosen role. Committing a name dispatches whatever
 * text CameraName holds at that moment, so the view must update CameraName before invoking the
 * command.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    public class ObservableVirtualCamera : BindableBase
    {
        //-------------------------
        // Property declaration
        //-------------------------
        readonly IStore<State> _store;
        int _cameraId;
        string _cameraName;
        int _currentRoleId;
        bool _canSelectRole;
        bool _canChangeCameraName;
        bool _isVisibleRoleListWarning;
        string _connectionStatus;
        bool _isSelected;
        bool _isLastItem;
        bool _isConnectedCamera;
        ObservableCollection<ObservableRelationshipDiagram> _roleList;

        //-------------------------
        // Accessor declaration
        //-------------------------
        public int RoleSetId { get; set; }

        /// <summary>
        /// Auto-property without change notification; the full constructor sets it to the same
        /// camera id as CameraId, and nothing here updates it afterwards.
        /// </summary>
        public int? Value { get; set; }
        /// <summary>
        /// ID of the camera.
        /// </summary>
        public int CameraId
        {
            get => _cameraId;
            set => SetProperty(ref _cameraId, value);
        }

        /// <summary>
        /// List of settable roles.
        /// </summary>
        public ObservableCollection<ObservableRelationshipDiagram> RoleList
        {
            get => _roleList;
            set => SetProperty(ref _roleList, value);
        }

        /// <summary>
        /// Camera name.
        /// </summary>
        public string CameraName
        {
            get => _cameraName;
            set => SetProperty(ref _cameraName, value);
        }

        /// <summary>
        /// Current role ID.
        /// </summary>
        public int CurrentRoleId
        {
            get => _currentRoleId;
            set => SetProperty(ref _currentRoleId, value);
        }

        /// <summary>
        /// Available to set roles.
        /// </summary>
        public bool CanSelectRole
        {
            get => _canSelectRole;
            set => SetProperty(ref _canSelectRole, value);
        }

        /// <summary>
        /// Allow to change the camera name.
        /// </summary>
        public bool CanChangeCameraName
        {
            get => _canChangeCameraName;
            set => SetProperty(ref _canChangeCameraName, value);
        }

        /// <summary>
        /// Whether a warning should be displayed due to an unsettable role.
        /// </summary>
        public bool IsVisibleRoleListWarning
        {
            get => _isVisibleRoleListWarning;
            set => SetProperty(ref _isVisibleRoleListWarning, value);
        }

        /// <summary>
        /// Device Connection Status.
        /// </summary>
        public string ConnectionStatus
        {
            get => _connectionStatus;
            set => SetProperty(ref _connectionStatus, value);
        }

        /// <summary>
        /// Is the item selected by the user.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Is the last item of the list.
        /// </summary>
        public bool IsLastItem
        {
            get => _isLastItem;
            set => SetProperty(ref _isLastItem, value);
        }

		/// <summary>
		/// Is connected camera.
		/// </summary>
		public bool IsConnectedCamera
		{
			get => _isConnectedCamera;
			set => SetProperty(ref _isConnectedCamera, value);
		}

		//-------------------------
		// Command declaration
		//-------------------------
		private DelegateCommand<int?>? _onRoleChanged;

		public DelegateCommand<int?> OnRoleChanged
		{
			get
			{
				// Built lazily on first read and cached, so the view always binds to one command
				// instance; the lambda forwards null parameters, which ChangeRole then ignores.
				return _onRoleChanged ?? (_onRoleChanged = new DelegateCommand<int?>((value) => ChangeRole(value)));
			}
		}

		private DelegateCommand? _onCameraNameChanged;

		public DelegateCommand OnCameraNameChanged
		{
			get
			{
				// Same lazy caching as OnRoleChanged; the command takes no parameter because the
				// name is read from CameraName when it executes.
				return _onCameraNameChanged ?? (_onCameraNameChanged = new DelegateCommand(ChangeCameraName));
			}
		}

		//-------------------------
		// Constructor declaration
		//-------------------------
		public ObservableVirtualCamera(IStore<State> store)
		{
			// Only the store is assigned here, so every other property keeps its default (zero
			// ids, false flags, null name, status and RoleList) until set from outside.
			_store = store;
		}

		/// <summary>
		/// Create an object of this class.
		/// </summary>
		/// <param name="store">Store.</param>
		/// <param name="roleSetId">Role set ID.</param>
		/// <param name="camera">Virtual camera.</param>
		/// <param name="roleList">List of settable roles.</param>
		/// <param name="currentRoleId">Current role ID.</param>
		/// <param name="canSelectRole">Whether roles can be set.</param>
		/// <param name="canChangeCameraName">Whether the camera name can be changed.</param>
		/// <param name="connectionStatus">Device connection status.</param>
		/// <param name="isVisibleRoleListWarning">Whether a warning should be displayed due to an unsettable role.</param>
		public ObservableVirtualCamera(IStore<State> store,
											 int roleSetId,
		                                     VirtualCamera camera,
		                                     ObservableCollection<ObservableRelationshipDiagram> roleList,
		                                     int currentRoleId,
		                                     bool canSelectRole,
		                                     bool canChangeCameraName,
												 string connectionStatus,
		                                     bool isVisibleRoleListWarning = false)
		{
			_store = store;
			RoleSetId = roleSetId;
			// Value and CameraId both come from camera.Id; Value is an auto-property, so this
			// write raises no notification while the CameraId write does.
			Value = camera.Id;
			CameraId = camera.Id;
			// A null or empty camera name is replaced by the localized notSet text, which then
			// becomes the stored CameraName; if the name command fires before the user edits it,
			// that text is what gets dispatched.
			CameraName = string.IsNullOrEmpty(camera.CameraName) ? Resources.notSet : camera.CameraName;
			RoleList = roleList;
			CurrentRoleId = currentRoleId;
			CanSelectRole = canSelectRole;
			CanChangeCameraName = canChangeCameraName;
			IsVisibleRoleListWarning = isVisibleRoleListWarning;
			ConnectionStatus = connectionStatus;
		}

		//-------------------------
		// Event handler declaration
		//-------------------------

		/// <summary>
		/// Processing when a role is selected.
		/// </summary>
		/// <param name="value">ID of the selected role.</param>
		private void ChangeRole(int? value)
		{
			// The pattern match unwraps the nullable id, and a null selection dispatches nothing.
			if (value is int roleId)
			{
				// The action's ids are read from this row at dispatch time, so RoleSetId and
				// CameraId must already hold the row's real values; with the store-only
				// constructor both are zero.
				_store.Dispatch(new RelationshipDiagramChangedAction
				{
					// Dispatch a reducer which processes role changes.
					RoleSetId = RoleSetId,
					VirtualCameraId = CameraId,
					RoleId = roleId
				});
			}
		}

		/// <summary>
		/// No check is made for an empty or unchanged name; the current CameraName, including the
		/// notSet placeholder, is sent as is.
		/// </summary>
		private void ChangeCameraName()
		{
			// Dispatch a reducer which processes changes to the camera name.
			_store.Dispatch(new VirtualCameraDetailCameraNameChangedAction
			{
				Id = CameraId,
				CameraName = CameraName
			});
		}
	}
}
