/*
 * Backs the shared "MessageDialog" that both main-window and menu view models open through Prism's
 * dialog service. OnDialogOpened reads the message, button layout and severity from the dialog
 * parameters. The property setters derive the button visibilities and captions and the title. A
 * left or right click turns the current button layout into a ButtonResult and raises RequestClose
 * with it, which is how callers receive OK, Yes or Cancel.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System;
using System.Windows;

namespace RoleSettingApp.ViewModels
{
    public class MessageDialogViewModel : BindableBase, IDialogAware
    {
        private string _message;
        private MessageButtonType _messageButtonType;
        private Visibility _leftButtonVisibility;
        private string _leftButtonText;
        private Visibility _rightButtonVisibility;
        private string _rightButtonText;
        private MessageType _messageType;
        private DelegateCommand? _onLeftButtonClicked;
        private DelegateCommand? _onRightButtonClicked;
        private string _title;

        public event Action<IDialogResult>? RequestClose;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public MessageButtonType MessageButtonType
        {
            get { return _messageButtonType; }
            set
            {
                // The field is stored before the layout switch runs. An unlisted button type
                // leaves button visibilities and captions at their previous values.
                SetProperty(ref _messageButtonType, value);
                switch (value)
                {
                    case MessageButtonType.Ok: Ok(); break;
                    case MessageButtonType.OkCancel: OkCancel(); break;
                    case MessageButtonType.ApplyGet: ApplyGet(); break;
                    default:
                        break;
                }
            }
        }
        public Visibility LeftButtonVisibility
        {
            get { return _leftButtonVisibility; }
            set
            {
                // IsLeftButtonDefault and IsRightButtonDefault are computed from this field and
                // have no setters, so their change notifications must be raised by hand here.
                SetProperty(ref _leftButtonVisibility, value);
                RaisePropertyChanged(nameof(IsLeftButtonDefault));
                RaisePropertyChanged(nameof(IsRightButtonDefault));
            }
        }
        public string LeftButtonText
        {
            get { return _leftButtonText; }
            set { SetProperty(ref _leftButtonText, value); }
        }
        /// <summary>
        /// Exactly one button is the default: the left one when it is visible, otherwise the right
        /// one, as in the OK-only layout.
        /// </summary>
        public bool IsLeftButtonDefault
        {
            get
            {
                return _leftButtonVisibility == Visibility.Visible;
            }
        }
        public Visibility RightButtonVisibility
        {
            get { return _rightButtonVisibility; }
            set { SetProperty(ref _rightButtonVisibility, value); }
        }
        public string RightButtonText
        {
            get { return _rightButtonText; }
            set { SetProperty(ref _rightButtonText, value); }
        }
        public bool IsRightButtonDefault
        {
            get
            {
                return _leftButtonVisibility != Visibility.Visible;
            }
        }

        public MessageType MessageType
        {
            get { return _messageType; }
            set
            {
                SetProperty(ref _messageType, value);
                string titleText;
                // Severity picks the localized title, and an unrecognized MessageType throws, so
                // every caller must pass Error, Warning or Confirm.
                switch (value)
                {
                    case MessageType.Error:
                        titleText = Resources.error;
                        break;
                    case MessageType.Warning:
                        titleText = Resources.warning;
                        break;
                    case MessageType.Confirm:
                        titleText = Resources.confirm;
                        break;
                    default: throw new Exception("Unknown message type.");
                }
                Title = titleText;
            }
        }

        public DelegateCommand OnLeftButtonClicked => _onLeftButtonClicked ?? (_onLeftButtonClicked = new DelegateCommand(() =>
        {
            // The left button gives OK for the OkCancel and ApplyGet layouts and Yes for any other
            // layout. Callers such as MainWindowViewModel treat both OK and Yes as confirmation.
            var result = _messageButtonType == MessageButtonType.OkCancel || _messageButtonType == MessageButtonType.ApplyGet ? ButtonResult.OK : ButtonResult.Yes;
            CloseDialog(result);
        }));
        public DelegateCommand OnRightButtonClicked => _onRightButtonClicked ?? (_onRightButtonClicked = new DelegateCommand(() =>
        {
            // For ApplyGet, the Get button reports Cancel, so callers cannot tell Get apart from a
            // cancel by the result alone. In the OK-only layout the right button is the OK button.
            ButtonResult result = _messageButtonType switch
            {
                MessageButtonType.OkCancel => ButtonResult.Cancel,
                MessageButtonType.Ok => ButtonResult.OK,
                MessageButtonType.ApplyGet => ButtonResult.Cancel,
                _ => throw new Exception("Unknown button type"),
            };
            CloseDialog(result);
        }));
        public string Title
        {
            get { return _title; }
            private set { SetProperty(ref _title, value); }
        }

        public bool CanCloseDialog() => true;


        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// The button type is applied before the message type, so the button layout is already set
        /// when the title is chosen.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Message = parameters.GetValue<string>("message");
            MessageButtonType = parameters.GetValue<MessageButtonType>("button-type");
            MessageType = parameters.GetValue<MessageType>("message-type");
        }

        private void Ok()
        {
            // Hidden rather than Collapsed keeps the left button's layout space, so the lone OK
            // button stays in the right-hand position.
            LeftButtonVisibility = Visibility.Hidden;
            RightButtonVisibility = Visibility.Visible;
            RightButtonText = Resources.ok;
        }
        private void OkCancel()
        {
            LeftButtonVisibility = Visibility.Visible;
            LeftButtonText = Resources.ok;
            RightButtonVisibility = Visibility.Visible;
            RightButtonText = Resources.cancel;
        }
        private void ApplyGet()
        {
            LeftButtonVisibility = Visibility.Visible;
            LeftButtonText = Resources.apply;
            RightButtonVisibility = Visibility.Visible;
            RightButtonText = Resources.get;
        }

        private void CloseDialog(ButtonResult button)
        {
            RequestClose?.Invoke(new DialogResult(button));
        }
    }
}
