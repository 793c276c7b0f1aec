/*
 * Drives an online login dialog that signs a user in, registers them, resets their password or
 * logs them out against a remote authentication service. Assigning Parameters loads the stored
 * user name and token, builds a sync object from the document's storage, and decodes the token's
 * identity. If no identity can be decoded, it starts a refresh with the refresh token. Each remote
 * action opens a shared client lazily, records its task in _tasksCurrent through TaskOpen, and
 * continues on the UI scheduler with a handler that reports the outcome and calls TaskClose. While
 * any task is recorded, HaveTask blocks the actions and turns Done into Stop. CompleteOperation
 * copies the final user name and token back into Parameters.
 */
using Linker.Online.Helper;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.User;
using Linker.Online.Service;
using Linker.Storage.Contract.Interface.Sync;
using Linker.WPFGUI.Model.Online;
using Linker.WPFGUI.WindowViewModel.OnlineLogin.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Identity.Client.Extensions;
using WelmeLio.Core.Identity.Client.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.REST.Client.Errors.Shared;
using WelmeLio.Core.Text.Validation.StringValidators;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Linker.WPFGUI.WindowViewModel.OnlineLogin
{
    public class WindowOnlineLoginModel : LinkerWindowViewModel
    {
        /// <summary>
        /// Requests still in flight. Its count is HaveTask, which disables login, register and
        /// reset and relabels the Done button. TaskOpen adds entries and TaskClose removes them
        /// from the completion handlers.
        /// </summary>
        private HashSet<Task> _tasksCurrent = new HashSet<Task>();
        private OnlineLoginParams _onlineParams;
        private IWebLynxSync _webLynxSync;

        private string _strSyncStatus;
        private string _strLoginMessage;
        private bool _closeOnLogin;

        private TokenSet _tokenSet;
        private IIdentityContext _identityContext;
        private string _strUserName;
        private string _strPassword;

        private RelayCommand _relayCmdRegister;
        private RelayCommand _relayCmdResetPassword;
        private RelayCommand _relayCmdLogin;

        /// <summary>
        /// Captured from the synchronization context current at construction. Every ContinueWith
        /// passes it, so completion handlers that set LoginMessage and raise notifications run in
        /// that context. FromCurrentSynchronizationContext throws if no context is current when the
        /// instance is built.
        /// </summary>
        private TaskScheduler _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        private EmailValidator _emailValidator = new EmailValidator();

        /// <summary>
        /// One client serves every request. OpenRemoteClientOpen creates it on demand from the
        /// endpoint in Parameters, and CloseRemoteClient disposes it.
        /// </summary>
        private WebLynxOpenClient _remoteClientOpen;

        public WindowOnlineLoginModel()
        {}

        /// <summary>
        /// Tasks are forgotten before the client is closed. Setting Parameters to null then
        /// disposes the sync object and clears the user name and token.
        /// </summary>
        protected override void DisposeObject()
        {
            // Clear all task
            TaskCloseAll();

            // Close remote client
            CloseRemoteClient();

            Parameters = null;

            base.DisposeObject();
        }

        #region Public properties

        /// <summary>
        /// Notifications are raised even when the value is unchanged, so reassigning the same
        /// parameters refreshes the bound labels.
        /// </summary>
        public OnlineLoginParams Parameters
        {
            get { return _onlineParams; }
            set
            {
                if (!Equals(_onlineParams, value))
                {
                    // Close current instance (if any)
                    if ((_onlineParams != null) && (_webLynxSync != null))
                    {
                        _webLynxSync.Dispose();
                        _webLynxSync = null;
                    }

                    _onlineParams = value;

                    if (_onlineParams != null)
                    {
                        // Create login
                        _strUserName = _onlineParams.UserName;
                        _tokenSet = _onlineParams.Token;

                        // Needs Document and its LinkerStorage to be non-null on the incoming
                        // parameters.
                        _webLynxSync = _onlineParams.Document.LinkerStorage.CreateSync();

                        // If we can convert token into user, then don't refresh
                        if (!UpdateIdentity())
                        {
                            // Start the refresh
                            RefreshStart();
                        }
                    }
                    else
                    {
                        _strUserName = null;
                        _tokenSet = null;
                    }
                }

                RaisePropertyChanged("UserName");
                RaisePropertyChanged("CurrentLoginName");
                RaisePropertyChanged("LoginButtonName");
                RaisePropertyChanged("IsLoggedIn");
                RaisePropertyChanged("CanLogin");
            }
        }

        /// <summary>
        /// Gets the claimant code of the logged in user
        /// </summary>
        public String CurrentLoginName { get { return _identityContext == null ? "Not logged in" :_identityContext.ClaimantCode; } }

        public string SyncStatus { get { return _strSyncStatus; } set { SetAndNotify(ref _strSyncStatus, value); } }
        /// <summary>
        /// ShowLoginMessage is derived from this value, so it is notified only when SetAndNotify
        /// reports an actual change.
        /// </summary>
        public string LoginMessage { get { return _strLoginMessage; } set { if (SetAndNotify(ref _strLoginMessage, value)) RaisePropertyChanged("ShowLoginMessage"); } }
        public bool ShowLoginMessage { get { return !string.IsNullOrEmpty(_strLoginMessage); } }

        public string LoginButtonName { get { return IsLoggedIn ? "Logout" : "Login"; } }
        public string DoneButtonName { get { return HaveTask ? "Stop" : "Done"; } }

        public string UserName { get { return _strUserName; } set { SetAndNotify(ref _strUserName, value); } }
        public string Password { get { return _strPassword; } set { SetAndNotify(ref _strPassword, value); } }

        public InvertableBool IsLoggedIn { get { return _identityContext != null; } }
        public InvertableBool CanLogin { get { return !IsLoggedIn && !HaveTask; } }
        public InvertableBool HaveTask { get { return _tasksCurrent.Count > 0; } }

        /// <summary>
        /// While a task runs this acts as Stop: it closes the remote client, leaves Parameters
        /// untouched and returns false. When idle it writes the user name and token back and
        /// returns true.
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            if (HaveTask)
            {
                // We want to cancel the login operation
                CloseRemoteClient();
                return false;
            }

            UpdateReturnParams();

            return true;
        }

        public bool CanCompleteOperation(string parameter)
        {
            if (HaveTask)
                return false;

            return true;
        }

        public RelayCommand CommandRegister {
            get
            {
                // Each command is built once, on first access, and reused afterwards.
                return _relayCmdRegister ?? (_relayCmdRegister = new RelayCommand(ActionRegister, ActionCanRegister));
            }
        }

        public RelayCommand CommandResetPassword
        {
            get
            {
                return _relayCmdResetPassword ?? (_relayCmdResetPassword = new RelayCommand(ActionResetPassword, ActionCanResetPassword));
            }
        }

        public RelayCommand CommandLogin {
            get
            {
                return _relayCmdLogin ?? (_relayCmdLogin = new RelayCommand(ActionLogin, ActionCanLogin));
            }
        }

        /// <summary>
        /// Request remote registration of the user
        /// </summary>
        private void ActionRegister(object objParams)
        {
            // The email and password come from the bound fields at the moment the command runs.
            // The result is reported by RegisterComplete.
            OpenRemoteClientOpen();

            TaskNotify("Registering...");

            LynxUserIdentification userLogin = new LynxUserIdentification
            {
                Email = _strUserName,
                Password = _strPassword
            };

            TaskOpen(_remoteClientOpen.User.Register(userLogin))
                .ContinueWith(RegisterComplete, _taskScheduler);

            RaisePropertyChanged("LoginButtonName");
        }

        private bool ActionCanRegister(object objParams)
        {
            // Needs only a non-empty user name. Unlike login, the email format is not validated
            // and the password is not checked.
            return !IsLoggedIn && !HaveTask && !String.IsNullOrEmpty(_strUserName);
        }

        /// <summary>
        /// Request remote password reset for the user
        /// </summary>
        private void ActionResetPassword(object objParams)
        {
            OpenRemoteClientOpen();

            TaskNotify("Resetting password...");

            TaskOpen(_remoteClientOpen.User.ResetPassword(_strUserName))
                .ContinueWith(ResetComplete, _taskScheduler);

            RaisePropertyChanged("LoginButtonName");
        }

        private bool ActionCanResetPassword(object objParams)
        {
            return !IsLoggedIn && !HaveTask && !String.IsNullOrEmpty(_strUserName);
        }

        /// <summary>
        /// Request remote login, or logout when logged in
        /// </summary>
        private void ActionLogin(object objParams)
        {
            // Any open client is closed first. Logging out is purely local: the token is dropped
            // and UpdateIdentity clears the identity without calling the server.
            CloseRemoteClient();

            if (IsLoggedIn)
            {
                _tokenSet = null;
                UpdateIdentity();
            }
            else
            {
                OpenRemoteClientOpen();

                TaskNotify("Checking credentials...");

                LynxUserIdentification userLogin = new LynxUserIdentification
                {
                    Email = _strUserName,
                    Password = _strPassword
                };

                // After login, close the window
                _closeOnLogin = true;

                // Request the token
                TaskOpen(_remoteClientOpen.User.Login(userLogin)).ContinueWith(LoginComplete, _taskScheduler);
            }
        }

        private bool ActionCanLogin(object objParam)
        {
            // With no token, login requires being idle, a valid email and a non-empty password.
            // Any token present enables the button as Logout, even while a task runs.
            if (TokenSetHelper.IsNullOrEmpty(_tokenSet))
            {
                // We can login if we are not logged in and we are not busy
                return !HaveTask && _emailValidator.IsValid(_strUserName) && !String.IsNullOrEmpty(_strPassword);
            }

            // We can logout if we are logged in
            return true;
        }

        private ItemEditSync<Guid, BucketItem> ResolveContextBucketItem(object objParams)
        {
            return objParams as ItemEditSync<Guid, BucketItem>;
        }

        private ItemSelectSync<string, BucketShare> ResolveContextShareItem(object objParams)
        {
            return objParams as ItemEditSync<string, BucketShare>;
        }

        private void RefreshStart()
        {
            // Without a refresh string nothing is requested and the identity stays null, so the
            // user must log in by hand.
            if (!String.IsNullOrEmpty(_tokenSet?.Refresh))
            {
                OpenRemoteClientOpen();

                TaskNotify("Refreshing credentials...");

                // The refresh result goes through LoginComplete like a login, so a new token
                // replaces _tokenSet and a failure clears it.
                TaskOpen(_remoteClientOpen.User.Refresh(_tokenSet.Refresh)).ContinueWith(LoginComplete, _taskScheduler);
            }
        }

        /// <summary>
        /// task.Exception is non-null only for a faulted task, so exactly one of the three branches
        /// applies.
        /// </summary>
        private void RegisterComplete(Task task)
        {
            // Report error
            if (task.Exception != null)
            {
                ReportError(task.Exception);
            }

            // Report complete
            if (task.IsCanceled)
            {
                LoginMessage = "Register canceled";
            }

            // Report complete
            if (!task.IsFaulted && !task.IsCanceled)
            {
                LoginMessage = "Register email sent to " + _strUserName;
            }

            TaskClose(task);
        }

        private void ResetComplete(Task task)
        {
            // Report error
            if (task.Exception != null)
            {
                ReportError(task.Exception);
            }

            // Report complete
            if (task.IsCanceled)
            {
                LoginMessage = "Reset canceled";
            }

            // Report complete
            if (!task.IsFaulted && !task.IsCanceled)
            {
                LoginMessage = "Reset email sent to " + _strUserName;
            }

            TaskClose(task);
        }

        /// <summary>
        /// A failure or cancellation drops the token, so a failed refresh also logs the user out.
        /// On success the new token replaces the old one and the message is cleared.
        /// </summary>
        private void LoginComplete(Task task)
        {
            // Report error
            if (task.Exception != null)
            {
                _tokenSet = null;
                ReportError(task.Exception);
            }

            // Report complete
            if (task.IsCanceled)
            {
                _tokenSet = null;
                LoginMessage = "Login canceled";
            }

            // Report complete
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Task<TokenSet> taskResult = task as Task<TokenSet>;

                // Get the token set
                _tokenSet = taskResult.Result;
                LoginMessage = String.Empty;
            }

            // The task is removed before the identity is recomputed, so CanLogin and the other
            // notifications raised by UpdateIdentity already see HaveTask as false.
            TaskClose(task);

            UpdateIdentity();

            // The close message goes through the application mediator only after an explicit login
            // that produced an identity. The flag is reset afterwards whatever the outcome.
            if (_tokenSet.HasIdentity() && _closeOnLogin)
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgCloseView(true));
            }
            
            // Reset
            _closeOnLogin = false;
        }

        private void OpenRemoteClientOpen()
        {
            if (_remoteClientOpen == null)
            {
                // The endpoint is read from Parameters, so Parameters must be assigned before any
                // command runs.
                _remoteClientOpen = new WebLynxOpenClient(_onlineParams.AuthenticationEndPoint);
            }
        }

        private void CloseRemoteClient()
        {
            if (_remoteClientOpen != null)
            {
                _remoteClientOpen.Dispose();
                _remoteClientOpen = null;
            }
        }

        private void TaskNotify(string message)
        {
            LoginMessage = message;
        }

        private void TaskCloseAll()
        {
            // Clearing only forgets the tasks. Their continuations still call TaskClose later, and
            // HashSet.Remove simply returns false for an entry that is already gone.
            _tasksCurrent.Clear();
        }

        private Task TaskOpen(Task taskOpen)
        {
            _tasksCurrent.Add(taskOpen);

            RaisePropertyChanged("DoneButtonName");
            RaisePropertyChanged("HaveTask");

            // Invalidate commands
            CommandManager.InvalidateRequerySuggested();

            return taskOpen;
        }

        private void TaskClose(Task taskClose)
        {
            _tasksCurrent.Remove(taskClose);

            RaisePropertyChanged("DoneButtonName");
            RaisePropertyChanged("HaveTask");

            // Invalidate commands
            CommandManager.InvalidateRequerySuggested();
        }

        private void ReportError(Exception error)
        {
            // Unwraps the AggregateException produced by the task down to its innermost cause.
            Exception baseException = error.GetBaseException();

            RemoteAPIException remoteAPIException = baseException as RemoteAPIException;

            if (remoteAPIException != null)
            {
                StringBuilder sb = new StringBuilder();

                foreach (var entry in remoteAPIException.ErrorEntries)
                {
                    string errorText;

                    // Codes are compared after ToUpper, so matching is case-insensitive.
                    // Credential codes collapse to one generic message, token codes to a
                    // stored-credentials message, and any other code uses the server's Detail. For
                    // example, entries USERNOTFOUND and ACCESSDENIED yield "User name or password
                    // not valid" on two lines, since duplicates are kept.
                    switch (entry.Code.ToUpper())
                    {
                        case "USERNOTFOUND":
                        case "ACCESSDENIED":
                        case "IDENTITYINVALID":
                        case "IDENTITYEXPIRED":
                            errorText = "User name or password not valid";
                            break;

                        case "TOKENINVALID":
                        case "TOKENEXPIRED":
                            errorText = "Unable to login with the stored credentials";
                            break;

                        default:
                            errorText = entry.Detail;
                            break;
                    }

                    // Empty texts are skipped, and each kept text after the first starts on a new
                    // line.
                    if (!String.IsNullOrEmpty(errorText))
                    {
                        if (sb.Length > 0)
                            sb.AppendLine();

                        sb.Append(errorText);
                    }
                }
                
                LoginMessage = sb.ToString();
            }
            else
            {
                LoginMessage = baseException.Message;
            }
        }

        /// <summary>
        /// Resets the identity, then decodes it from the token's Identity string. Any decoding
        /// exception is swallowed and leaves the identity null. Returns true only when decoding
        /// produced a context, which the Parameters setter uses to decide whether to refresh.
        /// </summary>
        private bool UpdateIdentity()
        {
            _identityContext = null;

            try
            {
                if (!String.IsNullOrEmpty(_tokenSet?.Identity))
                {
                    _identityContext = _tokenSet.Identity.DeTokenize();
                }
            }
            catch
            {}

            RaisePropertyChanged("CurrentLoginName");
            RaisePropertyChanged("LoginButtonName");
            RaisePropertyChanged("IsLoggedIn");
            RaisePropertyChanged("CanLogin");

            return _identityContext != null;
        }

        /// <summary>
        /// Called only from CompleteOperation when no task is running, so the values written back
        /// are final.
        /// </summary>
        private void UpdateReturnParams()
        {
            _onlineParams.UserName = _strUserName;
            _onlineParams.Token = _tokenSet;
        }

        #endregion
    }
}
