/*
 * Lets an agent view and change the callback status and comment of one queued call's info record
 * on the REST service, and call the caller back. The three Is* properties all read one _status
 * field, and setting one to true stores that status and starts UpdateStatus, which re-reads the
 * record, handles a missing record or a version mismatch, and writes the status back. The Close
 * button runs UpdateDataOnClosingWindowAsync, which creates the record when it has no Id and
 * otherwise writes comment and status only when they differ from the server copy.
 * GetCallHistoryInfo is the shared read step, and HandleVersionMismatchAsync lets the agent choose
 * between overwriting and reloading.
 */
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WinClient.Model;

namespace WinClient.View.Dialogs.CallCenter
{
    public partial class CallCenterQueueCallbackView : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Only used for its shutdown cancellation token, which every REST call in this window
        /// passes.
        /// </summary>
        private readonly ApplicationBaseX _applicationBase;
        /// <summary>
        /// Supplies the CallService used to dial the caller.
        /// </summary>
        private readonly ApplicationBase _applicationBaseUI;
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private QueueCallHistoryItem _queueCallHistoryItem;
        private string _comment;
        /// <summary>
        /// Single source for IsRequested, IsInProgress and IsCompleted: at most one of them reads
        /// true, and none does when the status is NoCallbackRequested.
        /// </summary>
        private CallerHistoryInfoCallbackStatusType _status;

        public QueueCallHistoryItem QueueCallHistoryItem
        {
            get { return _queueCallHistoryItem; }
            set
            {
                _queueCallHistoryItem = value;
                OnPropertyChanged("QueueCallHistoryItem");
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Setting false only raises the notification. Setting true stores the status and starts
        /// UpdateStatus, which runs up to its first await before the notification is raised.
        /// </summary>
        public bool IsRequested
        {
            get { return _status == CallerHistoryInfoCallbackStatusType.CallbackRequested; }
            set
            {
                if (value == true)
                {
                    _status = CallerHistoryInfoCallbackStatusType.CallbackRequested;
                    UpdateStatus();
                }
                OnPropertyChanged("IsRequested");
            }
        }
        public bool IsInProgress
        {
            get { return _status == CallerHistoryInfoCallbackStatusType.CallbackInProgress; }
            set
            {
                if (value == true)
                {
                    _status = CallerHistoryInfoCallbackStatusType.CallbackInProgress;
                    UpdateStatus();
                }
                OnPropertyChanged("IsInProgress");
            }
        }
        public bool IsCompleted
        {
            get { return _status == CallerHistoryInfoCallbackStatusType.CallbackCompleted; }
            set
            {
                if (value == true)
                {
                    _status = CallerHistoryInfoCallbackStatusType.CallbackCompleted;
                    UpdateStatus();
                }
                OnPropertyChanged("IsCompleted");
            }
        }

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings resolve against this window.
        /// When InfoData is null, the status defaults to NoCallbackRequested and the comment to an
        /// empty string.
        /// </summary>
        public CallCenterQueueCallbackView(QueueCallHistoryItem queueCallHistoryItem, ApplicationBaseX applicationBase, ApplicationBase applicationBaseUI)
        {
            DataContext = this;
            _applicationBase = applicationBase;
            _applicationBaseUI = applicationBaseUI;
            _queueCallHistoryItem = queueCallHistoryItem;
            _status = queueCallHistoryItem.InfoData?.CallbackStatus ?? CallerHistoryInfoCallbackStatusType.NoCallbackRequested;
            _comment = queueCallHistoryItem.InfoData?.Comment ?? string.Empty;
            InitializeComponent();

            // Opening the dialog on a requested callback moves it to in progress and saves that.
            // The notifications are raised by hand because _status was set directly, not through
            // the property setters.
            if (_status == CallerHistoryInfoCallbackStatusType.CallbackRequested)
            {
                _status = CallerHistoryInfoCallbackStatusType.CallbackInProgress;
                UpdateStatus();
                OnPropertyChanged("IsCompleted");
                OnPropertyChanged("IsInProgress");
                OnPropertyChanged("IsRequested");
            }
        }

        private async void ButtonCall_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag must hold a QueueCallHistoryItem, and the number dialed
            // comes from that item rather than from _queueCallHistoryItem.
            Button button = (Button)sender;
            QueueCallHistoryItem queueCallHistoryItem = (QueueCallHistoryItem)button.Tag;
            await _applicationBaseUI.CallService.MakeCallAsync(queueCallHistoryItem.CallerNumber);
        }

        private async void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            await UpdateDataOnClosingWindowAsync();
        }

        /// <summary>
        /// Reads the server record first, so a missing record or a version conflict is settled
        /// before the new status is written.
        /// </summary>
        private async Task UpdateStatus()
        {
            var (callHistoryInfo, errorType) = await GetCallHistoryInfo(_queueCallHistoryItem);
            if (errorType == CallHistoryInfoErrorType.NoCallInfo)
            {
                bool answer = AskForClosingWindow();
                if (answer)
                {
                    Close();
                }
                return;
            }
            else if (errorType == CallHistoryInfoErrorType.VersionMismatch)
            {
                // The save stops when the agent cancels the merge dialog or the reload fails.
                if (!await HandleVersionMismatchAsync())
                {
                    return;
                }
            }

            // Overlays the server's fields, then reapplies _status. After Reload, _status already
            // holds the server's status, so that value is written; after Overwrite, the agent's
            // chosen status is written.
            PropertyCopier<CallHistoryInfo>.CopyProperties(callHistoryInfo, _queueCallHistoryItem.InfoData);
            _queueCallHistoryItem.InfoData.CallbackStatus = _status;

            CallHistoryInfo callHistoryInfoResult = await RESTWebservice.Instance().UpdateQueueLogEntryInfoAsync(_queueCallHistoryItem.CustomerId, _queueCallHistoryItem.CallLogId, _queueCallHistoryItem.InfoData, _applicationBase.ApplicationShutdowncancellationToken, false);
            if (callHistoryInfoResult != null)
            {
                // Copying the response keeps InfoData.Version in step with the server, so the next
                // GetCallHistoryInfo does not report a mismatch.
                PropertyCopier<CallHistoryInfo>.CopyProperties(callHistoryInfoResult, _queueCallHistoryItem.InfoData);
            }
            else
            {
                log.Error("Failed to update status on queue log entry info");
            }
        }

        /// <summary>
        /// Saves the comment and status when Close is clicked. The window closes at the end unless
        /// a read error occurs and the agent chooses to stay, or a version mismatch is not resolved.
        /// </summary>
        private async Task UpdateDataOnClosingWindowAsync()
        {
            // No Id means the server has no record yet. It is created with the typed comment and
            // NoCallbackRequested, whatever _status holds, and the response is not copied back.
            if (_queueCallHistoryItem.InfoData.Id == null)
            {
                _queueCallHistoryItem.InfoData.Comment = _comment;
                _queueCallHistoryItem.InfoData.CallbackStatus = CallerHistoryInfoCallbackStatusType.NoCallbackRequested;
                _queueCallHistoryItem.InfoData.QueueCallLogId = _queueCallHistoryItem.CallLogId;

                await RESTWebservice.Instance().UpdateQueueLogEntryInfoAsync(_queueCallHistoryItem.CustomerId, _queueCallHistoryItem.CallLogId, _queueCallHistoryItem.InfoData, _applicationBase.ApplicationShutdowncancellationToken, false);
            }
            else
            {
                var (callHistoryInfo, errorType) = await GetCallHistoryInfo(_queueCallHistoryItem);
                if (errorType == CallHistoryInfoErrorType.NoCallInfo)
                {
                    bool answer = AskForClosingWindow();
                    if (answer)
                    {
                        Close();
                    }
                    return;
                }
                else if (errorType == CallHistoryInfoErrorType.VersionMismatch)
                {
                    if (!await HandleVersionMismatchAsync())
                    {
                        return;
                    }
                }
                // After a mismatch, callHistoryInfo is the first server read, so the comparison
                // below runs against the server's values.
                PropertyCopier<CallHistoryInfo>.CopyProperties(callHistoryInfo, _queueCallHistoryItem.InfoData);

                // Nothing is sent when neither value changed. For example, an unchanged comment
                // and status skip the request, and the window still closes below.
                if (_queueCallHistoryItem.InfoData.Comment != _comment || _queueCallHistoryItem.InfoData.CallbackStatus != _status)
                {
                    _queueCallHistoryItem.InfoData.Comment = _comment;
                    _queueCallHistoryItem.InfoData.CallbackStatus = _status;

                    CallHistoryInfo callHistoryInfoResult = await RESTWebservice.Instance().UpdateQueueLogEntryInfoAsync(_queueCallHistoryItem.CustomerId, _queueCallHistoryItem.CallLogId, _queueCallHistoryItem.InfoData, _applicationBase.ApplicationShutdowncancellationToken, false);
                    if (callHistoryInfoResult != null)
                    {
                        PropertyCopier<CallHistoryInfo>.CopyProperties(callHistoryInfoResult, _queueCallHistoryItem.InfoData);
                    }
                    else
                    {
                        log.Error("Failed to update comment on queue log entry info");
                    }
                }
            }

            Close();
        }

        /// <summary>
        /// Returns true when the save may go on. Reload re-reads the record, takes the server's
        /// status and merges comments; Overwrite keeps the local values; cancelling closes the
        /// window and returns false.
        /// </summary>
        private async Task<bool> HandleVersionMismatchAsync()
        {
            bool? merge = AskForMergingData();
            if (merge == true)
            {
                var (callHistoryInfo, errorType) = await GetCallHistoryInfo(_queueCallHistoryItem);
                // GetCallHistoryInfo already copied the server version into InfoData, so this
                // second read reports NoError unless the record changed again in between.
                if (errorType == CallHistoryInfoErrorType.NoError)
                {
                    _status = callHistoryInfo.CallbackStatus;
                    OnPropertyChanged("IsCompleted");
                    OnPropertyChanged("IsInProgress");
                    OnPropertyChanged("IsRequested");

                    if (callHistoryInfo.Comment != _comment)
                    {
                        // Goes through the Comment setter so the bound text updates. For example,
                        // server "A" and local "B" give "A", a blank line, the localized marker
                        // line between asterisks, then "B".
                        Comment = $"{callHistoryInfo.Comment}\n\n***** {Localization.GetString("CallCenter_Callback_Merge_YourData")} *****\n{_comment}";
                    }
                    return true;
                }
                // A failed or again-mismatched second read stops the save without closing the
                // window.
                return false;
            }
            else if (merge == false)
            {
                return true;
            }
            else
            {
                Close();
                return false;
            }
        }

        /// <summary>
        /// Returns null with NoCallInfo when the service returns nothing. On a version mismatch it
        /// overwrites the listed InfoData fields with the server's values, including Version, so a
        /// later update is sent against the server's current version.
        /// </summary>
        private async Task<(CallHistoryInfo callHistoryInfo, CallHistoryInfoErrorType errorType)> GetCallHistoryInfo(QueueCallHistoryItem queueCallHistoryItem)
        {
            var errorType = CallHistoryInfoErrorType.NoError;
            CallHistoryInfo callHistoryInfo = await RESTWebservice.Instance().FindQueueLogEntryInfoAsync(queueCallHistoryItem.CustomerId, queueCallHistoryItem.CallLogId, _applicationBase.ApplicationShutdowncancellationToken, false);
            if (callHistoryInfo == null)
            {
                log.Error("Failed to get queue log entry info");
                return (null, CallHistoryInfoErrorType.NoCallInfo);
            }
            if (callHistoryInfo.Version != queueCallHistoryItem.InfoData.Version)
            {
                log.Warn("Queue log entry info version mismatch");
                queueCallHistoryItem.InfoData.Id = callHistoryInfo.Id;
                queueCallHistoryItem.InfoData.Version = callHistoryInfo.Version;
                queueCallHistoryItem.InfoData.CallHistoryId = callHistoryInfo.CallHistoryId;
                queueCallHistoryItem.InfoData.OutgoingCallHistoryId = callHistoryInfo.OutgoingCallHistoryId;
                queueCallHistoryItem.InfoData.CallbackStatus = callHistoryInfo.CallbackStatus;
                queueCallHistoryItem.InfoData.Comment = callHistoryInfo.Comment;
                queueCallHistoryItem.InfoData.CreatedTimestamp = callHistoryInfo.CreatedTimestamp;
                queueCallHistoryItem.InfoData.LastModifiedCallbackStatusTimestamp = callHistoryInfo.LastModifiedCallbackStatusTimestamp;

                errorType = CallHistoryInfoErrorType.VersionMismatch;
            }
            return (callHistoryInfo, errorType);
        }

        /// <summary>
        /// Returns true only when the agent presses Submit; Cancel or closing the message window
        /// gives false.
        /// </summary>
        private bool AskForClosingWindow()
        {
            MessageView messageView = new MessageView(Localization.GetString("CallCenter_Callback_Error_Header"), Localization.GetString("CallCenter_Callback_CloseWindow_Message"), true)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            messageView.ShowDialog();
            return messageView.DialogResult ?? false;
        }

        /// <summary>
        /// OptionButton1, labelled with the overwrite text, maps to false and OptionButton2, the
        /// reload text, maps to true. Cancel or closing the dialog maps to null.
        /// </summary>
        private bool? AskForMergingData()
        {
            OptionButtonView optionButtonView = new OptionButtonView(Localization.GetString("CallCenter_Callback_Error_VersionMismatch_Header"), Localization.GetString("CallCenter_Callback_Error_VersionMismatch_Text"), true,
                Localization.GetString("CallCenter_Callback_Error_VersionMismatch_OptionOverwrite"), Localization.GetString("CallCenter_Callback_Error_VersionMismatch_OptionReload"))
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            bool? dialogResult = optionButtonView.ShowDialog();
            if (dialogResult == true)
            {
                if (optionButtonView.OptionButtonResult == OptionButtonView.OptionButtonResultType.OptionButton1)
                {
                    return false;
                }
                else if (optionButtonView.OptionButtonResult == OptionButtonView.OptionButtonResultType.OptionButton2)
                {
                    return true;
                }
            }
            return null;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bindings on the Is* properties refresh only through this notification, because those
        /// properties have no backing fields of their own.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
