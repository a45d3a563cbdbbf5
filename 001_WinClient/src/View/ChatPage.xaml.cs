/*
 * Shows the chat page, with a contact list next to the timelineChat control, and ties the page to
 * app-wide chat events. CreateAsync either reuses the cached page or builds a new one. A new page
 * gets the ChatViewModel shared through the view model cache, and it is cached only once that
 * awaited setup has finished. The contact and compose text passed to CreateAsync are only stored,
 * and UserControl_Loaded applies them after it has set up the timeline. Loaded subscribes to the
 * open, update and chat-state events and to notification clicks, and Unloaded removes those
 * handlers. Handlers for events from outside the UI run their work through the application
 * dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Controls;
using WinClient.Model;
using WinClient.UserControls;
using WinClient.ViewModel;
using Hardcodet.Wpf.TaskbarNotification;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Messaging;
using WinClient.View.Dialogs;
using WinClient.Tools;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using System.Windows.Threading;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Contacts;
using WinClient.Model.Other;
using QUAROZO.Utilities;
using PluginBase;
using WinClient.Model.Notifier;
using WinClient.Helper.Extensions;
using WinClient.Model.Events;
using System.Windows.Shell;
using System.Runtime.CompilerServices;

namespace WinClient.View
{
    /// <summary>
    /// Interaktionslogik für ChatPage.xaml
    /// </summary>
    public partial class ChatPage : UserControl
    {
        /// <summary>
        /// One logger per declaring type, shared by every instance of the page.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ChatViewModel ViewModel { get; set; }

        /// <summary>
        /// Pending start values, read on the next Loaded; a cached page gets new values from each
        /// CreateAsync call.
        /// </summary>
        private Jid _initialContact;
        private string _initialMessageText;

        /// <summary>
        /// The UI-side base is passed in by CreateAsync, while the other base is the singleton from
        /// ApplicationBaseX.Instance() and carries the EVENTS source.
        /// </summary>
        private ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// Returns null itself, not a task holding null, when the IM feature mode is below Full, so
        /// callers must check the returned value before awaiting it.
        /// </summary>
        public static Task<ChatPage> CreateAsync(ApplicationBase applicationBase, Jid otherParty, string messageText = "")
        {
            //check if all necessary parts are in place
            if (applicationBase.GlobalViewModel.ImFeatureMode < ChatHandler.ImFeatureMode.Full)
            {
                return null;
            }

            AppCenterHelper.TrackEvent("OpenPageChat");

            string className = typeof(ChatPage).FullName;
            // A cached page is not initialized again; only the pending contact and text are
            // replaced, and they take effect on its next Loaded.
            if (applicationBase.PageCache.TryGetValue(className, out object pageObject))
            {
                ChatPage page = (ChatPage)pageObject;
                page._initialContact = otherParty;
                page._initialMessageText = messageText;
                return Task.FromResult(page);
            }

            ChatPage chatPage = new ChatPage();
            chatPage._initialContact = otherParty;
            chatPage._initialMessageText = messageText;
            return CacheWhenInitializedAsync(applicationBase, className, chatPage);
        }

        /// <summary>
        /// The page is added to the cache only after the awaited initialization has finished, so a
        /// cached page always has its view model and a failed start caches nothing.
        /// </summary>
        private static async Task<ChatPage> CacheWhenInitializedAsync(ApplicationBase applicationBase, string className, ChatPage chatPage)
        {
            await chatPage.InitializeAsync(applicationBase);
            applicationBase.PageCache[className] = chatPage;
            return chatPage;
        }

        private async Task<ChatPage> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            // The view model is cached under its type name, so every ChatPage built in this
            // process uses the same ChatViewModel instance.
            string className = typeof(ChatViewModel).FullName;
            if (applicationBase.ViewModelCache.TryGetValue(className, out object viewModel))
            {
                ViewModel = (ChatViewModel)viewModel;
            }
            else
            {
                ViewModel = await WinClient.ViewModel.ChatViewModel.CreateAsync(_applicationBaseUI);
                applicationBase.ViewModelCache.Add(className, ViewModel);
            }

            // The view model is pointed at this page before InitializeComponent builds the XAML
            // controls.
            ViewModel.SetPage(this);

            InitializeComponent();

            return this;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_applicationBaseUI.MainButtonBar != null)
            {
                _applicationBaseUI.MainButtonBar.ActiveButton = ActiveButtonType.Chat;
            }
            // The data provider is set and the chat is initialized before any chat is shown;
            // ShowChatAsync below depends on that order.
            await timelineChat.ViewModel.SetTimeLineDataProviderAsync(new ChatDataProvider());
            await timelineChat.InitChatAsync();

            if (_initialContact != null)
            {
                // The contact is activated in the list and scrolled into view only when
                // ActivateKontakt returns one; the chat is opened either way.
                Kontakt kontakt = ViewModel.ActivateKontakt(_initialContact, "");
                if (kontakt != null)
                {
                    kontakteView.ScrollIntoView(kontakt);
                }
                await timelineChat.ViewModel.ShowChatAsync(_initialContact);
            }

            // Runs even when there is no initial contact, so the default empty text resets the
            // compose box on each load.
            timelineChat.SetComposeText(_initialMessageText);

            // Pending text-message and subscription notifications are removed, since the chat page
            // is now on screen.
            Notification.RemoveType(typeof(TextMessageNotifierItem));
            Notification.RemoveType(typeof(SubscriptionNotifierItem));

            // Handlers are added on every Loaded and removed in Unloaded, so each load/unload pair
            // leaves one subscription per event.
            _applicationBase.EVENTS.XmppChatStateNotification += OnChatStateNotification;
            _applicationBase.EVENTS.OpenChat += OnOpenChat;
            _applicationBase.EVENTS.UpdateChat += OnUpdateChat;
            _applicationBaseUI.UIEVENTS.NotificationWindowClick += OnNotificationWindowClick;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _applicationBase.EVENTS.XmppChatStateNotification -= OnChatStateNotification;
            _applicationBase.EVENTS.OpenChat -= OnOpenChat;
            _applicationBase.EVENTS.UpdateChat -= OnUpdateChat;
            _applicationBaseUI.UIEVENTS.NotificationWindowClick -= OnNotificationWindowClick;
        }

        private void OnChatStateNotification(object sender, XmppChatStateNotificationEventArgs args)
        {
            log.Debug("From: " + args.From.Bare + " , state: " + Convert.ToString(args.State));
            ViewModel.SetChatState(args.From, args.State);
        }

        public void ScrollToEnd()
        {
            timelineChat.ScrollToEnd();
        }

        #region Explorer

        private void btnHistorie_Click(object sender, AppButtonClickedEventArgs e)
        {
        }

        /// <summary>
        /// A left press first waits for a touch-hold of 0.4 seconds. If the hold happens, the
        /// contact menu opens instead of the chat. Otherwise the contact is activated, the chat is
        /// opened and the compose box gets focus. Contacts without a Jid are skipped, and the event
        /// is marked handled on every path.
        /// </summary>
        private async void kontaktListEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid kontaktItem = (Grid)sender;
            Kontakt otherParty = (Kontakt)kontaktItem.Tag;

            if (e.ChangedButton == MouseButton.Left)
            {
                if (await Gestures.TouchHold((FrameworkElement)sender, TimeSpan.FromSeconds(0.4)))
                {
                    ShowKontaktMenü(otherParty);
                    e.Handled = true;
                    return;
                }
                else
                {
                    if (otherParty.Jid == null)
                    {
                        log.Debug("Jid == null");
                        e.Handled = true;
                        return;
                    }

                    ViewModel.ActivateKontakt(otherParty.Jid, otherParty.Name);

                    await timelineChat.ViewModel.ShowChatAsync(otherParty.Jid);

                    timelineChat.SetComposeFocus();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// A right-button release opens the same contact menu as a touch-hold.
        /// </summary>
        private void kontaktListEntry_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid kontaktItem = (Grid)sender;
            Kontakt otherParty = (Kontakt)kontaktItem.Tag;

            if (e.ChangedButton == MouseButton.Right)
            {
                ShowKontaktMenü(otherParty);
            }

            e.Handled = true;
        }

        private void ShowKontaktMenü(Kontakt otherParty)
        {
            // The menu's Tag carries the contact, which btnChatStarten_Click reads back when the
            // menu item is chosen.
            contextMenuKontaktliste.Tag = otherParty;
            contextMenuKontaktliste.IsOpen = true;
        }

        /// <summary>
        /// Enter clears the search box, and the resulting TextChanged passes an empty filter to the
        /// view model.
        /// </summary>
        private void textBoxSearchContact_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                textBoxSearchContact.Text = string.Empty;
            }
        }

        private void textBoxSearchContact_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = ((TextBox)sender).Text;
            ViewModel.FilterContacts(searchText);
        }

        private void btnDeleteSearch_Click(object sender, AppButtonClickedEventArgs e)
        {
            textBoxSearchContact.Text = string.Empty;
        }

        private void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            textBoxSearchContact.Text = string.Empty;
        }

        #endregion

        #region User Controls Events

        /// <summary>
        /// Blank input returns at once. Other text is turned into a Jid by Utils.CreateJid, and
        /// that contact is activated before its chat opens.
        /// </summary>
        private async Task ConnectNewContactAsync(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            Jid otherParty = Utils.CreateJid(text);

            ViewModel.ActivateKontakt(otherParty, "");

            //open chat
            await timelineChat.ViewModel.ShowChatAsync(otherParty);

            timelineChat.SetComposeFocus();
        }

        /// <summary>
        /// Chat mit einem bestimmten Kontakt (JID) öffnen
        /// </summary>
        private async void btnChatStarten_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKontaktliste.IsOpen = false;
            // The contact comes from the Tag set by ShowKontaktMenü.
            Kontakt otherParty = (Kontakt)contextMenuKontaktliste.Tag;

            await timelineChat.ViewModel.ShowChatAsync(otherParty.Jid);

            timelineChat.UpdateComposeButtons();

            timelineChat.SetComposeFocus();
        }

        #endregion

        #region Events

        public void OnNotificationWindowClick(object sender, UIEvents.NotificationWindowClickEventArgs args)
        {
            BringToFront();
        }

        public void BringToFront()
        {
            Utilities.BringToFront(Switcher.mainWindow);

            timelineChat.UpdateComposeButtons();

            timelineChat.SetComposeFocus();
        }

        private void OnLoggedOut(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the chat for e.OtherParty on the UI thread. A non-blank e.Message is put into the
        /// compose box and sent. Dispatcher.Invoke returns once the async lambda reaches its first
        /// unfinished await, so BringToFront can run before the chat has finished opening.
        /// BringToFront is called even when e is null.
        /// </summary>
        private void OnOpenChat(object sender, OpenChatEventArgs e)
        {
            if (e != null)
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    ViewModel.ActivateKontakt(e.OtherParty, "");
                    //open chat
                    await timelineChat.ViewModel.ShowChatAsync(e.OtherParty);
                    if (!string.IsNullOrWhiteSpace(e.Message))
                    {
                        timelineChat.textBoxCompose.Text = e.Message;
                        await timelineChat.SendAsync(e.Message);
                    }
                });
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                BringToFront();
            });
        }

        /// <summary>
        /// Activates the contact for e.Jid and moves it to the top of the list, then shows its chat
        /// again with the second ShowChatAsync argument set to true.
        /// </summary>
        private void OnUpdateChat(object sender, UpdateChatEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(async () =>
            {
                Kontakt otherParty = ViewModel.ActivateKontakt(new Jid(e.Jid), "");
                ViewModel.MoveContactToTop(otherParty);

                await timelineChat.ViewModel.ShowChatAsync(new Jid(e.Jid), true);
            });
        }

        /// <summary>
        /// Keeps the contact list in step with chats opened from inside the timeline control, by
        /// activating that contact and scrolling it into view.
        /// </summary>
        private void timelineChat_OnShowChat(object sender, ShowChatEventArgs e)
        {
            Kontakt otherParty = ViewModel.ActivateKontakt(e.Jid, "");
            if (otherParty != null)
            {
                kontakteView.ScrollIntoView(otherParty);
            }
        }

        private void timelineChat_OnChatMessage(object sender, ChatMessageEventArgs e)
        {
            // A chat message moves its contact to the top of the list.
            ViewModel.MoveContactToTop(e.OtherParty);
        }

        #endregion

        #region INPUT TEXT HANDLING

        private void textBoxSearchContact_GotFocus(object sender, RoutedEventArgs e)
        {
            // The shared IgnoreKeyPress flag is set while the search box has focus and cleared
            // when focus leaves.
            _applicationBase.IgnoreKeyPress = true;
        }

        private void textBoxSearchContact_LostFocus(object sender, RoutedEventArgs e)
        {
            _applicationBase.IgnoreKeyPress = false;
        }

        #endregion
    }
}
