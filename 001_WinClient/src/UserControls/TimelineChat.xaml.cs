/*
 * Shows one conversation's timeline and compose box, and keeps both in step with the shared
 * application event hub. Incoming text messages and subscription requests arrive as events and are
 * passed to the view model on the dispatcher thread. Outgoing text goes through ChatHandler and is
 * then added to the same view model. BuildFormattedText turns a message into a read-only
 * RichTextBox with clickable e-mail, URI and phone links, and sizes that bubble from the measured
 * text width. The filter popup stays open while the pointer is over the filter button or the
 * popup, which two mouse flags and short one-shot timers track.
 */
using Microsoft.Win32;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using SVGImage.SVG;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WinClient.Converter;
using WinClient.Model.Events;
using WinClient.Tools;
using WinClient.View;
using WinClient.ViewModel;

namespace WinClient.UserControls
{
	/// <summary>
	/// Interaction logic for TimelineChat.xaml
	/// </summary>
	public partial class TimelineChat : UserControl
	{
		/// <summary>
		/// The logger is keyed by the declaring type, so every instance of this control logs under
		/// the same name.
		/// </summary>
		private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private ApplicationBaseX _applicationBase;
		private WinClient.Model.ApplicationBase _applicationBaseUI;
		/// <summary>
		/// Set to true on any key that does not send, and set back to false by the composing
		/// timer's tick or after a send.
		/// </summary>
		private bool _isComposing = false;
		/// <summary>
		/// Read by the 100 ms timer started when the pointer leaves the filter button, so the popup
		/// stays open while the pointer has moved onto it.
		/// </summary>
		private bool _mouseOnPopupFilter;
		/// <summary>
		/// The matching flag for the button side, read by the timer started in
		/// popupFilter_MouseLeave.
		/// </summary>
		private bool _mouseOnButtonFilter;
		/// <summary>
		/// Restarted on every key that does not send, so its tick fires 2000 ms after the last such
		/// keystroke.
		/// </summary>
		private DispatcherTimer _chatStateComposingTimer = new DispatcherTimer(DispatcherPriority.Normal);
		/// <summary>
		/// Pairs each message bubble with its measured single-line text width, so
		/// chatContent_SizeChanged can resize the bubble without measuring it again.
		/// </summary>
		private List<Tuple<RichTextBox, double>> _messageBubbleTextBoxes = new List<Tuple<RichTextBox, double>>();
		public TimelineChatViewModel ViewModel { get; set; }

		/// <summary>
		/// Defaults to false, and the change callback shows or hides FilterIcon.
		/// </summary>
		public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register("HasFilter", typeof(bool), typeof(TimelineChat), new PropertyMetadata(false, TimelineChat.HasFilterPropertyChanged));

		public static readonly DependencyProperty HasBackProperty = DependencyProperty.Register("HasBack", typeof(bool), typeof(TimelineChat), new PropertyMetadata(false, TimelineChat.HasBackPropertyChanged));


		public TimelineChat()
		{
			// Null-conditional access leaves _applicationBaseUI null when there is no current App.
			this._applicationBaseUI = App.Current?.ApplicationBase;
			this._applicationBase = ApplicationBaseX.Instance();

			// The view model is created before InitializeComponent, so it already exists when the
			// XAML is loaded.
			this.ViewModel = new TimelineChatViewModel(this._applicationBase, this);

			this._chatStateComposingTimer.Interval = TimeSpan.FromMilliseconds(2000);
			// Stopping inside Tick makes the timer fire once for each restart, not repeatedly.
			this._chatStateComposingTimer.Tick += (obj, evt) =>
			{
				try
				{
					this._chatStateComposingTimer.Stop();
					this._isComposing = false;
				}
				catch (NotConnectedException)
				{ }
			};
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing here pairs with unsubscribing in Unloaded, so the shared event source
            // does not keep calling this control once it leaves the tree.
            this._applicationBase.EVENTS.XmppTextMessage += OnTextMessage;
			this._applicationBase.EVENTS.XmppSubscriptionRequest += OnSubscriptionRequest;
			this._applicationBase.EVENTS.MyPEPStateChanged += OnMyPEPStateChanged;
		}

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
			this._applicationBase.EVENTS.XmppTextMessage -= OnTextMessage;
			this._applicationBase.EVENTS.XmppSubscriptionRequest -= OnSubscriptionRequest;
			this._applicationBase.EVENTS.MyPEPStateChanged -= OnMyPEPStateChanged;
			// The view model is disposed only after the handlers are removed, so no later event
			// can reach it.
			this.ViewModel.Dispose();
		}

		public bool HasFilter
		{
			get { return (bool)GetValue(HasFilterProperty); }
			set { SetValue(HasFilterProperty, value); }
		}

		private static void HasFilterPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((TimelineChat)sender).FilterIcon.Visibility = (bool)e.NewValue
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		public bool HasBack
		{
			get { return (bool)GetValue(HasBackProperty); }
			set { SetValue(HasBackProperty, value); }
		}

		private static void HasBackPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((TimelineChat)sender).btnBack.Visibility = (bool)e.NewValue
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		public async Task InitChatAsync()
		{
			// The view model is initialised first so the messages are in place before the view
			// scrolls to the end and the buttons are updated.
			await this.ViewModel.InitAsync();

			ScrollToEnd();
			SetComposeFocus();
			UpdateComposeButtons();
		}

		public void ScrollToEnd()
		{
			// Looks for the ScrollViewer named "timelineView" inside chatContent, and does nothing
			// if it is not found.
			var scrollViewer = Utilities.FindChild<ScrollViewer>(chatContent, "timelineView");
			if (scrollViewer != null)
			{
				scrollViewer.ScrollToBottom();
			}
		}

		/// <summary>
		/// Keeps the visible message in place when older messages are loaded above it. If
		/// ScrollableHeight was 1000 and becomes 1600, the offset is set to 600, which is where a
		/// view that was at offset 0 had its top.
		/// </summary>
		public void LoadNextChunkOfMessages(ScrollViewer scrollViewer)
		{
			var oldScrollableHeight = scrollViewer.ScrollableHeight;
			this.ViewModel.LoadNextChunkOfMessages();
			// Queued on the dispatcher so the new ScrollableHeight is read after this call
			// returns, not straight after the load.
			Application.Current.Dispatcher.BeginInvoke(() =>
			{
				UpdateScrollviewerAfterDelayLoad(scrollViewer, oldScrollableHeight);
			});
		}

		public void UpdateScrollviewerAfterDelayLoad(ScrollViewer scrollViewer, double oldScrollableHeight)
		{
			double offset = scrollViewer.ScrollableHeight - oldScrollableHeight;
			scrollViewer.ScrollToVerticalOffset(offset);
		}

		private void OnMyPEPStateChanged(object sender, EventArgs e)
		{
			// Raises a property change for PresenceMessage so its binding reads the value again
			// after the user's own PEP state changes.
			this.ViewModel.OnPropertyChanged(nameof(TimelineChatViewModel.PresenceMessage));
		}

		private void OnTextMessage(object sender, XmppTextMessageEventArgs args)
		{
			log.Debug(args.TextMessage.OtherParty.Bare);

            // Invoke runs the lambda on the UI thread but returns when the lambda reaches its
            // first incomplete await, so AddMessageAsync is not awaited here.
            Application.Current.Dispatcher.Invoke(async () =>
			{
				await this.ViewModel.AddMessageAsync(args.TextMessage);
			});
		}

		private void OnSubscriptionRequest(object sender, XmppSubscriptionRequestEventArgs args)
		{
			log.Debug(args.SubscriptionRequestMessage.OtherParty.Bare);

			Application.Current.Dispatcher.Invoke(async () =>
			{
				await this.ViewModel.AddMessageAsync(args.SubscriptionRequestMessage);
			});
		}

		private void textBoxCompose_TextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateComposeButtons();
		}

		private async void textBoxCompose_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Escape clears the box but does not set Handled, so it also reaches the else branch
			// and restarts the composing timer.
			if (e.Key == Key.Escape)
			{
				textBoxCompose.Clear();
			}

			// Enter without Shift sends. Handled is set so the key is not processed any further,
			// and SendAsync clears the box only after its checks pass.
			if (e.Key == Key.Return
				&& (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
			{
				e.Handled = true;
				var text = textBoxCompose.Text;
				await SendAsync(text);
			}
			else
			{
				if (!this._isComposing)
				{
					try
					{
						this._isComposing = true;
					}
					catch (NotConnectedException)
					{ }
				}
				// Stop then Start resets the 2000 ms countdown.
				this._chatStateComposingTimer.Stop();
				this._chatStateComposingTimer.Start();
			}
		}

		private async void dialButton_Click(object sender, AppButtonClickedEventArgs e)
		{
			// Dials only when there is a current contact with a phone number that is not blank.
			Kontakt kontakt = this.ViewModel.TimelineDataProvider?.GetCurrentContact();
			if (kontakt is not null
				&& !string.IsNullOrWhiteSpace(kontakt.Telefonnummer))
			{
				await this._applicationBaseUI.CallService.MakeCallAsync(kontakt.Telefonnummer);
			}
		}

		private async void sendButton_Click(object sender, AppButtonClickedEventArgs e)
		{
			// The box is cleared before SendAsync is called, so the text is discarded even when
			// SendAsync returns early.
			var text = textBoxCompose.Text;
			textBoxCompose.Clear();
			await SendAsync(text);
		}

		private async void SubscriptionRequestAccept_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// A command parameter that is not a SubscriptionRequestMessage is ignored. If the
				// acknowledgement throws NotConnectedException, the request stays in the timeline.
				var subscriptionRequestMessage = e.Parameter as SubscriptionRequestMessage;
				if (subscriptionRequestMessage is not null)
				{
					await this._applicationBase.ChatHandler.AckSubscriptionRequestAsync(subscriptionRequestMessage.OtherParty, true);
					this.ViewModel.RemoveSubscriptionRequestMessageAsync(subscriptionRequestMessage);
				}
			}
			catch (NotConnectedException)
			{ }
		}

		private async void SubscriptionRequestDecline_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// Same flow as accept, but acknowledges with false.
				var subscriptionRequestMessage = e.Parameter as SubscriptionRequestMessage;
				if (subscriptionRequestMessage is not null)
				{
					await this._applicationBase.ChatHandler.AckSubscriptionRequestAsync(subscriptionRequestMessage.OtherParty, false);
					this.ViewModel.RemoveSubscriptionRequestMessageAsync(subscriptionRequestMessage);
				}
			}
			catch (NotConnectedException)
			{ }
		}

		/// <summary>
		/// The two flags are always opposites: composing means there is text or a recording is
		/// running. With empty text and recording on, IsNotComposing is false and IsComposing is
		/// true.
		/// </summary>
		public void UpdateComposeButtons()
		{
			this.ViewModel.IsNotComposing = string.IsNullOrEmpty(this.textBoxCompose.Text)
				&& ! this.ViewModel.IsRecording;
			this.ViewModel.IsComposing = ! string.IsNullOrEmpty(textBoxCompose.Text)
				|| this.ViewModel.IsRecording;
		}

		public async Task SendAsync(string text)
		{
			// Returns early when the text is empty or there is no recipient, and in both cases
			// leaves the compose box untouched.
			if (string.IsNullOrEmpty(text)) 
				return;

			if (this.ViewModel.TimelineDataProvider?.GetCurrentContact() is null)
			{
				log.Error("No recipient");
				return;
			}

			textBoxCompose.Clear();

			// Sends to the current contact's Jid, with an empty third argument and the view
			// model's SecureCommunication flag.
			TextMessage sendTextMessage = await this._applicationBase.ChatHandler.SendMessageAsync(this.ViewModel.TimelineDataProvider?.GetCurrentContact()?.Jid, text, string.Empty, this.ViewModel.SecureCommunication);

            // A null result adds nothing to the timeline, but the composing state is still reset
            // and OnChatMessage still fires.
            if (sendTextMessage is not null)
			{
				Application.Current.Dispatcher.Invoke(async () =>
				{
					await this.ViewModel.AddMessageAsync(sendTextMessage);
				});
			}
			try
            {
                this._chatStateComposingTimer.Stop();
                this._isComposing = false;
            }
            catch (NotConnectedException)
            { }
			// GetCurrentContact is read again here, so listeners receive whichever contact is
			// current at this point.
			FireOnChatMessage(this.ViewModel.TimelineDataProvider?.GetCurrentContact());
		}

		public void SetComposeFocus()
		{
			this.textBoxCompose.Focus();
		}

		public void BuildFormattedText(TextMessage message)
		{
			// Error messages show text built by BuildErrorText and skip link detection.
			string text = message.Error
				? Utils.BuildErrorText(message)
				: message.Text;

			// plain text
			var formattedText = new List<TextChunk>
			{
				new TextChunk()
				{
					Type = TextChunk.ChunkType.Text,
					Text = text
				}
			};

			// formatted text
			if (!message.Error)
			{
				// The splits run in order, e-mail first, then URI, then phone number, each
				// refining the chunk list left by the one before.
				Utils.SplitText(RegularExpression.EmailPattern, TextChunk.ChunkType.Email, formattedText);
				Utils.SplitText(RegularExpression.UriPattern, TextChunk.ChunkType.Uri, formattedText);
				Utils.SplitText(RegularExpression.PhonenumberPattern, TextChunk.ChunkType.Phonenumber, formattedText);
			}

			// calculate text width
			var doc = new FlowDocument();
			RichTextBox control = new RichTextBox(doc)
			{
				BorderThickness = new Thickness(0),
			};
			// The background and foreground bind to "Direction" on the control's DataContext,
			// through converters that pick incoming or outgoing colours.
			control.SetBinding(BackgroundProperty, new Binding("Direction") { Converter = new MessageInOutBackgroundConverter() });
			control.IsDocumentEnabled = true;
			control.IsReadOnly = true;
			control.HorizontalAlignment = HorizontalAlignment.Left;
			control.SetBinding(ForegroundProperty, new Binding("Direction") { Converter = new MessageInOutForegroundConverter() });

			var paragraph = new Paragraph();
			doc.Blocks.Add(paragraph);
			// The FormattedText measures the whole text on one line without wrapping. Its Width
			// later drives the bubble width.
			var formattedTextTest = new FormattedText(
				text,
				CultureInfo.CurrentCulture,
				doc.FlowDirection,
				new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch), doc.FontSize,
				doc.Foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);

			// format text
			var pos = 0;
			// pos and len index into the measured text, so the chunk texts must join back to
			// exactly that text. FormattedText rejects ranges that fall outside it.
			foreach (TextChunk formatedTextPart in formattedText)
			{
				var run = new Run()
				{
					Text = formatedTextPart.Text,
				};
				var len = run.Text.Length;

				if (formatedTextPart.Type == TextChunk.ChunkType.Text)
				{
					paragraph.Inlines.Add(run);
				}
				else if (formatedTextPart.Type == TextChunk.ChunkType.Uri)
				{
					// The chunk is stored in Tag so TextLink_Click can tell what kind of link was
					// clicked and what its text is.
					var hyperlink = new Hyperlink(run)
					{
						Tag = formatedTextPart,
						Style = (Application.Current.FindResource(message.Direction == DirectionType.In ? "incomingMessageHyperlinkStyle" : "outgoingMessageHyperlinkStyle") as Style),
						ToolTip = Localization.GetString("OpenUri")
					};
					hyperlink.Click += TextLink_Click;
					paragraph.Inlines.Add(hyperlink);
				}
				else if (formatedTextPart.Type == TextChunk.ChunkType.Email)
				{
					var hyperlink = new Hyperlink(run)
					{
						Tag = formatedTextPart,
						Style = (Application.Current.FindResource(message.Direction == DirectionType.In ? "incomingMessageHyperlinkStyle" : "outgoingMessageHyperlinkStyle") as Style),
						ToolTip = Localization.GetString("ComposeEmail")
					};
					hyperlink.Click += TextLink_Click;
					paragraph.Inlines.Add(hyperlink);
				}
				else if (formatedTextPart.Type == TextChunk.ChunkType.Phonenumber)
				{
					var hyperlink = new Hyperlink(run)
					{
						Tag = formatedTextPart,
						Style = (Application.Current.FindResource(message.Direction == DirectionType.In ? "incomingMessageHyperlinkStyle" : "outgoingMessageHyperlinkStyle") as Style),
						ToolTip = Localization.GetString("DialNumber")
					};
					hyperlink.Click += TextLink_Click;
					paragraph.Inlines.Add(hyperlink);
				}

				// format
				formattedTextTest.SetFontFamily(run.FontFamily, pos, len);
				formattedTextTest.SetFontStyle(run.FontStyle, pos, len);
				formattedTextTest.SetFontWeight(run.FontWeight, pos, len);
				formattedTextTest.SetFontSize(run.FontSize, pos, len);
				formattedTextTest.SetForegroundBrush(run.Foreground, pos, len);
				formattedTextTest.SetFontStretch(run.FontStretch, pos, len);
				formattedTextTest.SetTextDecorations(run.TextDecorations, pos, len);

				pos += len;
			}

			// Sized from chatContent's current width. The width of the text alone is stored so the
			// bubble can be resized later.
			control.Width = CalculateRichTextBoxWidth(formattedTextTest.Width);
			this._messageBubbleTextBoxes.Add(new Tuple<RichTextBox, double>(control, formattedTextTest.Width));

			// The finished control is attached to the message itself rather than returned.
			message.FormattedTextControl = control;
		}

		/// <summary>
		/// The bubble is capped at 80% of chatContent's width. With a width of 500, the cap is 400.
		/// A text width of 200 needs 210, so the result is 215. A text width of 500 is capped to
		/// 400, then reduced by 24 to 376, so the result is 381.
		/// </summary>
		private double CalculateRichTextBoxWidth(double formattedTextWidth)
		{
			var chatMaxSpace = this.chatContent.ActualWidth * 0.8;
			var requiredSpace = formattedTextWidth + 10;
			requiredSpace = Math.Min(requiredSpace, chatMaxSpace);
			if (requiredSpace == chatMaxSpace)
			{
				requiredSpace -= 24; // 2 * margin + 2 * padding
			}
			return requiredSpace + 5;
		}

		private void chatContent_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Recomputes the width of every stored bubble from its cached text width against the
			// new chatContent width.
			foreach (Tuple<RichTextBox, double> textBoxItem in this._messageBubbleTextBoxes)
			{
				textBoxItem.Item1.Width = CalculateRichTextBoxWidth(textBoxItem.Item2);
			}
		}

		public async void TextLink_Click(object sender, RoutedEventArgs e)
		{
			// Tag holds the TextChunk set in BuildFormattedText.
			var chunk = (TextChunk)(e.Source as Hyperlink).Tag;

			if (chunk is null)
				return;

			// URIs open as they are, e-mail addresses open with a "mailto:" prefix, and phone
			// numbers go to the call service. Only the two open calls are wrapped in exception
			// logging.
			if (chunk.Type == TextChunk.ChunkType.Uri)
			{
				try
				{
					CommonUtils.OpenURL(chunk.Text);
				}
				catch (Exception ex)
				{
					log.Error("", ex);
				}
			}
			else if (chunk.Type == TextChunk.ChunkType.Email)
			{
				try
				{
					CommonUtils.OpenURL("mailto:" + chunk.Text);
				}
				catch (Exception ex)
				{
					log.Error("", ex);
				}
			}
			else if (chunk.Type == TextChunk.ChunkType.Phonenumber)
			{
				await this._applicationBaseUI.CallService.MakeCallAsync(chunk.Text);
			}
		}

        public delegate void ShowChatEventHandler(object sender, ShowChatEventArgs e);
        /// <summary>
        /// Raised by FireOnShowChat, which first closes the contact details overlay.
        /// </summary>
        public event ShowChatEventHandler OnShowChat;

		public void FireOnShowChat(Jid jid)
		{
			CloseContactDetails();
			this.OnShowChat?.Invoke(this, new ShowChatEventArgs(jid));
		}

		public delegate void ChatMessageEventHandler(object sender, ChatMessageEventArgs e);
		/// <summary>
		/// Raised by SendAsync after each send that gets past its early returns.
		/// </summary>
		public event ChatMessageEventHandler OnChatMessage;

		public void FireOnChatMessage(Kontakt kontakt)
		{
			this.OnChatMessage?.Invoke(this, new ChatMessageEventArgs(kontakt));
		}

		private async void btnBack_Click(object sender, AppButtonClickedEventArgs e)
		{
			// Goes back by switching to a newly created VerlaufPage.
			Switcher.Switch(await VerlaufPage.CreateAsync(this._applicationBaseUI));
		}

		/// <summary>
		/// When a stored chat exists, its Secure flag is inverted. Otherwise the view model's flag
		/// is inverted and saved under the contact's Jid. For example, if the view model says false
		/// but the stored chat says true, the result is false.
		/// </summary>
		private async void btnSecure_Click(object sender, AppButtonClickedEventArgs e)
        {
			var contact = this.ViewModel.TimelineDataProvider?.GetCurrentContact();
			if (contact is null)
				return;

			bool secure = this.ViewModel.SecureCommunication;
			var chat = await this._applicationBase.HistorieHandler.GetChatAsync(contact.Jid);
			if (chat is not null)
            {
				secure = ! chat.Secure;
				await this._applicationBase.HistorieHandler.SetChatSecureAsync(chat.OtherParty, secure);
			}
			else
            {
				secure = ! secure;
				await this._applicationBase.HistorieHandler.SetChatSecureAsync(contact.Jid, secure);
			}
			this.ViewModel.SecureCommunication = secure;
		}

		/// <summary>
		/// A click is treated like entering the button, so it opens the popup.
		/// </summary>
		private void btnFilter_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Handles clicks on the filter button
			btnFilter_MouseEnter(sender, e);
		}

		private void btnFilter_MouseEnter(object sender, MouseEventArgs e)
		{
			this._mouseOnButtonFilter = true;
			this.popupFilter.IsOpen = true;
		}

		/// <summary>
		/// Each leave starts its own 100 ms one-shot timer, which closes the popup only if the
		/// pointer has not reached it by then.
		/// </summary>
		private void btnFilter_MouseLeave(object sender, MouseEventArgs e)
		{
			this._mouseOnButtonFilter = false;

			var popupTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
			popupTimer.Interval = TimeSpan.FromMilliseconds(100);
			popupTimer.Tick += (obj, evt) =>
			{
				if (!this._mouseOnPopupFilter)
				{
					this.popupFilter.IsOpen = false;
				}

				popupTimer.Stop();
			};
			popupTimer.Start();
		}

		private void popupFilter_MouseEnter(object sender, MouseEventArgs e)
		{
			this._mouseOnPopupFilter = true;
		}

		/// <summary>
		/// Mirrors btnFilter_MouseLeave: the popup closes only if the pointer has not returned to
		/// the filter button within 100 ms.
		/// </summary>
		private void popupFilter_MouseLeave(object sender, MouseEventArgs e)
		{
			this._mouseOnPopupFilter = false;

			var popupTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
			popupTimer.Interval = TimeSpan.FromMilliseconds(100);
			popupTimer.Tick += (obj, evt) =>
			{
				if (!this._mouseOnButtonFilter)
				{
					this.popupFilter.IsOpen = false;
				}

				popupTimer.Stop();
			};
			popupTimer.Start();
		}

		/// <summary>
		/// Each filter button closes the popup and sets the view model's Filter. The other three
		/// handlers differ only in which filter value they set.
		/// </summary>
		private void btnFilterAll_Click(object sender, RoutedEventArgs e)
		{
			this.popupFilter.IsOpen = false;
			this.ViewModel.Filter = TimelineItem.FilterType.All;
		}

		private void btnFilterMissedCalls_Click(object sender, RoutedEventArgs e)
		{
			this.popupFilter.IsOpen = false;
			this.ViewModel.Filter = TimelineItem.FilterType.MissedCalls;
		}

		private void btnFilterAllCalls_Click(object sender, RoutedEventArgs e)
		{
			this.popupFilter.IsOpen = false;
			this.ViewModel.Filter = TimelineItem.FilterType.AllCalls;
		}

		private void btnChats_Click(object sender, RoutedEventArgs e)
		{
			this.popupFilter.IsOpen = false;
			this.ViewModel.Filter = TimelineItem.FilterType.Chats;
		}

		private void popupContactDetails_CloseButtonClick(object sender, EventArgs e)
        {
			CloseContactDetails();
		}

		/// <summary>
		/// Loads the contact into the overlay before showing it, and disables the compose field
		/// until CloseContactDetails re-enables it.
		/// </summary>
		private async void ContactMarker_MouseDown(object sender, MouseButtonEventArgs e)
        {
			await this.popupContactDetails.SetData(this.ViewModel.Contact);
			this.popupContactDetails.Visibility = Visibility.Visible;
			this.composeField.IsEnabled = false;
		}

		private void CloseContactDetails()
		{
			this.popupContactDetails.Visibility = Visibility.Collapsed;
			this.composeField.IsEnabled = true;
		}

		private void textBoxCompose_GotFocus(object sender, RoutedEventArgs e)
		{
			// while the compose field has the focus, global shortcut keys are not accepted
			this._applicationBase.IgnoreKeyPress = true;
		}

		private void textBoxCompose_LostFocus(object sender, RoutedEventArgs e)
		{
			// while the compose field doesn't have the focus, global shortcut keys are accepted
			this._applicationBase.IgnoreKeyPress = false;
		}

		/// <summary>
		/// Replaces the compose text directly, without touching the composing timer or the
		/// _isComposing flag.
		/// </summary>
		public void SetComposeText(string text)
        {
			this.textBoxCompose.Text = text;
        }
	}
}
