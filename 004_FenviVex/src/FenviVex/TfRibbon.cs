/*
 * Connects an Outlook telephony and chat add-in to the Office ribbon. Office loads the ribbon XML
 * through GetCustomUI, hands over the IRibbonUI in Ribbon_Load, and then calls the label, visible,
 * enabled, image and dynamic-menu callbacks by name each time the ribbon is invalidated. Host code
 * pushes state in through SetContactItemSelected, SetMailItemSelected, SetCurrentCallStatus,
 * SetCurrentPresenceStatus, ShowInfo and ClearInfo; these store fields and invalidate so the
 * callbacks read the new values. Action callbacks forward dialing, hang-up, answering, presence
 * and chat requests to TfAutomationClient. The first and second dial labels cache the numbers that
 * OnDialFirst and OnDialSecond later dial, so a label has to be fetched before its button dials
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

using FenviVex.IPC.Messages;
using FenviVex.Properties;

namespace FenviVex
{
    /// <summary>
    /// Ribbon XML names its callbacks as strings, and Office reaches them on this object through
    /// COM, so the class must be COM-visible.
    /// </summary>
    [ComVisible(true)]
    public class TfRibbon : IRibbonExtensibility
    {
        /// <summary>
        /// Prefix for the ids of phone-number menu buttons; CreatePhoneNumberSubMenuEntry appends
        /// the number type key, so ids stay distinct as long as each type appears once.
        /// </summary>
        private static readonly string NUMBER_MENU_ID_PREFIX = "teamSIPDialNumber_";
        /// <summary>
        /// Prefix for email-contact menu ids; a running counter is appended, and submenus also get
        /// an extra "menu_" segment.
        /// </summary>
        private static readonly string EMAIL_CONTACT_MENU_ID_PREFIX = "teamSIPEmailContact_";

        /// <summary>
        /// Placeholder text that means "nothing to show"; SetCurrentCallStatus compares _callerId
        /// with it to decide whether a caller id has already been recorded.
        /// </summary>
        private static readonly string EMPTY_INFO_STRING = "                                                    ";

        /// <summary>
        /// Null until Office calls Ribbon_Load; several setters check it before calling Invalidate.
        /// </summary>
        IRibbonUI _ribbon = null;
        /// <summary>
        /// Null when the parameterless constructor is used; OnDial, OnDialFirst and OnDialSecond
        /// skip dialing in that case.
        /// </summary>
        TfAutomationClient _manager = null;
        private TfCommon Common = null;

        /// <summary>
        /// Gates the enabled state of the contact dial buttons and whether the "other numbers" menu
        /// gets any content.
        /// </summary>
        bool _contactItemSelected = false;
        bool _imContactItemSelected = false;

        /// <summary>
        /// Held as int and compared with OnIMPresenceReceivedMessage.State values cast to int in
        /// the presence text and icon callbacks.
        /// </summary>
        int _currentPresenceState = (int)OnIMPresenceReceivedMessage.State.Unknown;
        /// <summary>
        /// Number typed into the ribbon edit box, set by OnChangeNumber; OnAccept dials it, and
        /// OnHangup and ClearInfo reset it to empty.
        /// </summary>
        string _currentNumber;
        private string _currentPresenceMessage = "";
        /// <summary>
        /// Drives the Accept and Hangup enabled state and decides in OnAccept whether to answer or
        /// to dial.
        /// </summary>
        private CallState.States _currentLineState = CallState.States.Free;
        /// <summary>
        /// Passed to TfAutomationClient.Hangup by OnHangup.
        /// </summary>
        private int _currentCallId = -1;

        /// <summary>
        /// Status line text, returned by OnGetLabelLine2Info and set by SetStatusText or
        /// SetCurrentCallStatus.
        /// </summary>
        string _statusText = EMPTY_INFO_STRING;
        string _callerId = EMPTY_INFO_STRING;
        string _callerNumber = EMPTY_INFO_STRING;

        /// <summary>
        /// Numbers cached by the first and second dial label callbacks and dialed by OnDialFirst
        /// and OnDialSecond.
        /// </summary>
        string _numberFirstDialButton = "";
        string _numberSecondDialButton = "";
        /// <summary>
        /// Edit box text: set to the caller number by ShowInfo and reset to the placeholder by
        /// ClearInfo.
        /// </summary>
        string _currentDisplayEditBoxText = "";

        /// <summary>
        /// Ordered number type keys of the selected contact; the position in this list decides
        /// which button shows a number (0 first, 1 second, 2 and later the "other" menu), and
        /// m_ContactNumbers maps each key to its number.
        /// </summary>
        List<string> _contactNumbersIndex = new List<string>();
        Dictionary<string, string> m_ContactNumbers = new Dictionary<string, string>();

        /// <summary>
        /// Ordered display names of the contacts found for the selected mail; index 0 is the
        /// "first" email button.
        /// </summary>
        List<string> _emailContactIndex = new List<string>();

        /// <summary>
        /// Maps a contact name to an inner dictionary whose key is the number put in the menu
        /// button's tag (and so dialed) and whose value is the button label.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> _emailContactNumbers = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Name read by the first email button's content and enabled callbacks; it is set as a side
        /// effect of OnGetLabelDialEmailFirstButton.
        /// </summary>
        string _nameEmailFirstDialButton = "";

        /// <summary>
        /// Leaves _manager and Common null, so only callbacks that touch neither can run on an
        /// instance made this way.
        /// </summary>
        public TfRibbon()
        {
            _manager = null;
        }

        /// <summary>
        /// Normal constructor: the automation client carries out calls and presence, and TfCommon
        /// fills the contact number collections and keeps the shared mail-selection flag.
        /// </summary>
        public TfRibbon(TfAutomationClient manager, TfCommon common)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _manager = manager;
            Common = common;
        }

        /// <summary>
        /// Maps the Office ribbon id to an embedded resource name; for any other id the name stays
        /// empty, no manifest resource matches it, and GetResourceText returns null.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string ribbonXml = string.Empty;

            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                    ribbonXml = "TeamSIP.TfExplorerRibbon.xml";
                    break;
                case "Microsoft.Outlook.Contact":
                    ribbonXml = "TeamSIP.TfInspectorRibbon.xml";
                    break;
            }
            return GetResourceText(ribbonXml);
        }

        /// <summary>
        /// Shows the options dialog modally, then invalidates so every callback is asked again; for
        /// example, OnGetVisibleSpeedDial rereads the speed dial count from the registry.
        /// </summary>
        public void OnOptions(IRibbonControl control)
        {
            TfOptionsDlg options = new TfOptionsDlg();
            options.ShowDialog();

            // Hack... :(
            _ribbon.Invalidate();
        }

        /// <summary>
        /// Builds the About dialog's company label and window title from the add-in configuration
        /// values.
        /// </summary>
        public void OnAbout(IRibbonControl control)
        {
            // Create a new instance of the form and display it as a Dialog
            string companyName = Globals.TfAddIn.Config.GetValue("companyName");
            string aboutText = Globals.TfAddIn.Config.GetValue("productName") + " Outlook Addin";

            TfAboutDlg aboutDlg = new TfAboutDlg();
            aboutDlg.labelCompany.Text = companyName;
            aboutDlg.Text = aboutText;
            aboutDlg.ShowDialog();
        }

        /// <summary>
        /// Walks every contact folder returned by TfUtils.GetContactFolders, runs an Items.Find
        /// query on the three email address fields, and releases any match it finds right away.
        /// </summary>
        public void OnTest(IRibbonControl control)
        {
            Dictionary<MAPIFolder, TfContactFolderInfo> contactFolders = TfUtils.GetContactFolders(false);
            foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> kp in contactFolders)
            {
                string query = "[Email1Address]='someone@sample-mail.example' OR [Email2Address]='someone@sample-mail.example' OR [Email3Address]='someone@sample-mail.example'";
                ContactItem contact = kp.Key.Items.Find(query) as ContactItem;
                if (contact != null)
                {
                    TfUtils.SafeReleaseComObject(contact);
                    contact = null;
                }
            }
        }

        /// <summary>
        /// Shared onAction target of every button built in the dynamic menus; the number to dial is
        /// the button's tag attribute, which the menu builders fill with the number.
        /// </summary>
        public void OnDial(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);
        
            if (_manager != null)
            {
                _manager.DialNumber(control.Tag);
            }
        }

        /// <summary>
        /// Dials the number cached by OnGetLabelDialFirstButton, which is empty until that label
        /// has been fetched.
        /// </summary>
        public void OnDialFirst(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            if (_manager != null)
            {
                _manager.DialNumber(_numberFirstDialButton);
            }
        }

        /// <summary>
        /// Dials the number cached by OnGetLabelDialSecondButton.
        /// </summary>
        public void OnDialSecond(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            if (_manager != null)
            {
                _manager.DialNumber(_numberSecondDialButton);
            }
        }

        /// <summary>
        /// Presence buttons send one fixed state each to the automation client.
        /// </summary>
        public void OnIMStatusAvailable(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _manager.SetPresence((int)OnIMPresenceReceivedMessage.State.Available);
        }

        public void OnIMStatusAway(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _manager.SetPresence((int)OnIMPresenceReceivedMessage.State.Away);
        }

        public void OnIMStatusDnD(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _manager.SetPresence((int)OnIMPresenceReceivedMessage.State.DnD);
        }

        /// <summary>
        /// Hangs up the tracked call id and forgets the typed number.
        /// </summary>
        public void OnHangup(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _manager.Hangup(_currentCallId);
            _currentNumber = string.Empty;
        }

        /// <summary>
        /// The same button answers an incoming call, or otherwise dials the typed number when it is
        /// not empty; GetEnabledAcceptButton enables it only in the Free and Incoming states.
        /// </summary>
        public void OnAccept(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            if (_currentLineState == CallState.States.Incoming)
            {
                _manager.AnswerCall();
            }
            else if (_currentNumber != string.Empty)
            {
                _manager.DialNumber(_currentNumber);
            }
        }

        public void OnSendIM(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            // Outlook's Selection collection is 1-based, so index 1 is the first selected item;
            // anything that is not a contact gives null and nothing happens.
            ContactItem contact = Globals.TfAddIn.Application.ActiveExplorer().Selection[1] as ContactItem;
            if (contact != null)
            {
                // A chat window opens only for a contact with a non-empty IM address.
                if (contact.IMAddress != string.Empty && contact.IMAddress != null)
                {
                    _manager.OpenChatWindow(contact.IMAddress, contact.FullName);
                }

                // The COM reference to the contact is released on every path that obtained one.
                TfUtils.SafeReleaseComObject(contact); contact = null;
            }
        }

        public string OnTabLabel(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return Globals.TfAddIn.Config.GetValue("productName");
        }

        /// <summary>
        /// Label of the dial control: the configured product name with a fixed suffix.
        /// </summary>
        public string OnGetLabelDial(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return Globals.TfAddIn.Config.GetValue("productName") + " Anruf";
        }

        public string OnGetProductName(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return Globals.TfAddIn.Config.GetValue("productName");
        }

        public string OnGetLabelLine1Info(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return "";
        }

        public string OnGetLabelLine2Info(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return _statusText;
        }

        public string OnGetLabelLine3Info(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return _callerId;
        }

        /// <summary>
        /// Reads number type index[0], looks up its number and pairs it with the type's display
        /// text. For example, key K with number 0301234 gives GetStringForNumberType(K) + ":
        /// 0301234". With no numbers the index throws ArgumentOutOfRangeException, which is caught
        /// and turned into "". A key missing from the dictionary makes TryGetValue yield null,
        /// which also becomes "".
        /// </summary>
        public string OnGetLabelDialFirstButton(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string numberText;
            string numberTypeText = "";
            try
            {
                string numberType = _contactNumbersIndex[0];

                m_ContactNumbers.TryGetValue(numberType, out numberText);

                numberTypeText = Common.GetStringForNumberType(_contactNumbersIndex[0]);
            } 
            catch (ArgumentOutOfRangeException) 
            {
                numberText = "";
            }
            if (numberText == null) numberText = "";
            
            // Side effect that OnDialFirst relies on: the number dialed is whatever this label
            // showed last.
            _numberFirstDialButton = numberText;
            return (numberText != string.Empty) ? numberTypeText + ": " + numberText : numberText;
        }

        /// <summary>
        /// Same as the first button, but for index[1]; with fewer than two numbers the label and
        /// the cached number become "".
        /// </summary>
        public string OnGetLabelDialSecondButton(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string numberText;
            string numberTypeText = "";
            try
            {
                string numberType = _contactNumbersIndex[1];

                m_ContactNumbers.TryGetValue(numberType, out numberText);

                numberTypeText = Common.GetStringForNumberType(_contactNumbersIndex[1]);
            } 
            catch (ArgumentOutOfRangeException) 
            {
                numberText = "";
            }
            if (numberText == null) numberText = "";

            _numberSecondDialButton = numberText;
            return (numberText != string.Empty) ? numberTypeText + ": " + numberText : numberText;
        }

        /// <summary>
        /// The "other numbers" label appears only when there are more than two numbers, which
        /// matches what GetDialContactButtonReducedContent lists.
        /// </summary>
        public string OnGetLabelDialOtherButton(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return (_contactNumbersIndex.Count > 2) ? "Weitere Nummern" : "";
        }

        /// <summary>
        /// Returns the first email contact's name, or "" when no contacts were found, and caches it
        /// in _nameEmailFirstDialButton for the content and enabled callbacks.
        /// </summary>
        public string OnGetLabelDialEmailFirstButton(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string firstNameEmailContact;
            try
            {
                firstNameEmailContact = _emailContactIndex[0];
            }
            catch (ArgumentOutOfRangeException)
            {
                firstNameEmailContact = "";
            }
            if (firstNameEmailContact == null) firstNameEmailContact = "";

            _nameEmailFirstDialButton = firstNameEmailContact;
            return (firstNameEmailContact);
        }

        /// <summary>
        /// "Other contacts" label only when more than one contact was found, since the first one
        /// has its own button.
        /// </summary>
        public string OnGetLabelDialEmailOtherButton(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return (_emailContactIndex.Count > 1) ? "Weitere Kontakte" : "";
        }

        /// <summary>
        /// Visibility rules mirror the label rules: first button from one number, second from two,
        /// "other" from three.
        /// </summary>
        public bool OnGetVisibleDialFirstButton(IRibbonControl control)
        {
            return _contactNumbersIndex.Count > 0;
        }

        public bool OnGetVisibleDialSecondButton(IRibbonControl control)
        {
            return _contactNumbersIndex.Count > 1;
        }

        public bool OnGetVisibleDialOtherButton(IRibbonControl control)
        {
            return _contactNumbersIndex.Count > 2;
        }

        public bool OnGetVisibleDialEmailFirstButton(IRibbonControl control)
        {
            return _emailContactIndex.Count > 0;
        }

        public bool OnGetVisibleDialEmailOtherButton(IRibbonControl control)
        {
            return _emailContactIndex.Count > 1;
        }

        /// <summary>
        /// The speed dial slot comes from the last two characters of the control id; for example,
        /// an id ending in "07" is slot 7. With a stored count of 5, slot 7 is hidden and slot 05
        /// is shown.
        /// </summary>
        public bool OnGetVisibleSpeedDial(IRibbonControl control)
        {
            string ids = control.Id.Substring(control.Id.Length - 2, 2);

            int speedDialCount = TfDefines.DEFAULT_SPEEDDIAL_COUNT;

            // CreateSubKey opens the key or creates it, so the key is there even on a first run.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
            try
            {
                // If the value is missing or is not an int, the cast throws; the exception is
                // swallowed and the default count stays.
                speedDialCount = (int)key.GetValue(TfDefines.REGISTRY_KEY_SPEEDDIAL_COUNT);
            }
            catch (System.Exception)
            {

            }

            if (Convert.ToInt32(ids) <= speedDialCount) return true;
            return false;
        }

        /// <summary>
        /// onChange handler of the number edit box; the text is kept for OnAccept.
        /// </summary>
        public void OnChangeNumber(IRibbonControl control, string text)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _currentNumber = text;
        }

        /// <summary>
        /// Office calls this getText callback to fill the edit box, so ShowInfo and ClearInfo
        /// change the shown text by setting the field and invalidating.
        /// </summary>
        public string OnGetDisplayEditBoxText(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return _currentDisplayEditBoxText;
        }

        /// <summary>
        /// Builds the dynamic menu for the first email contact's numbers. It returns "" when that
        /// name has no entry, and otherwise one button per number with a counter-based id, the
        /// number as tag and OnDial as action.
        /// </summary>
        public string GetDialEmailFirstButtonContent(IRibbonControl control)
        {
            StringBuilder sb = 
                new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            int id = 0;

            Dictionary<string, string> emailContactNumbers = null;
            _emailContactNumbers.TryGetValue(_nameEmailFirstDialButton, out emailContactNumbers);
            if (emailContactNumbers == null) return string.Empty;

            foreach (KeyValuePair<string, string> keyValue in emailContactNumbers)
            {
                sb.Append("<button id=\"");
                sb.Append(EMAIL_CONTACT_MENU_ID_PREFIX);
                sb.Append(id++);
                sb.Append("\"");

                sb.Append(" label=\"");
                sb.Append(keyValue.Value);
                sb.Append("\"");

                sb.Append(" tag=\"");
                sb.Append(keyValue.Key);
                sb.Append("\"");

                sb.Append(" onAction=\"OnDial\"/>");
            }

            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists every email contact except the first as a submenu. The shared counter keeps ids
        /// unique: with names A and B, A only raises id to 1, B's check raises it to 2, B's submenu
        /// takes id 2 and its buttons take 3 and up.
        /// </summary>
        public string GetDialEmailOtherButtonContent(IRibbonControl control)
        {
            StringBuilder sb =
                new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            int id = 0;

            foreach (string name in _emailContactIndex)
            {
                if (id++ != 0)
                {
                    CreateEmailNumbersSubMenu(name, ref id, ref sb);
                }
            }

            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Reads the currently selected mail again into local collections instead of the cached
        /// fields, so this menu shows every contact, the first included, without changing what the
        /// other email buttons use.
        /// </summary>
        public string GetDialEmailButtonContent(IRibbonControl control)
        {
            //If we not trigger on SelectionChange event
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            StringBuilder sb = 
                new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            int id = 0;

            // Takes the first selected item; when it is not a MailItem, mail is null and goes
            // straight to TfCommon.
            MailItem mail = Globals.TfAddIn.Application.ActiveExplorer().Selection[1] as MailItem;

            List<string> tempEmailContactIndex = new List<string>();
            Dictionary<string, Dictionary<string, string>> tempEmailContactNumbers = 
                new Dictionary<string, Dictionary<string, string>>();
            FillContactNumbersForMailContactTemporarily(mail, ref tempEmailContactIndex, ref tempEmailContactNumbers);

            TfUtils.SafeReleaseComObject(mail);
            mail = null;

            foreach (string name in tempEmailContactIndex)
            {
                CreateEmailNumbersSubMenuTemporarily(name, ref id, ref sb, tempEmailContactNumbers);
            }
            
            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Both wrappers forward to the same builder and differ only in the contact dictionary they
        /// pass.
        /// </summary>
        private void CreateEmailNumbersSubMenuTemporarily(string name, ref int id, ref StringBuilder sb,
            Dictionary<string, Dictionary<string, string>> tempEmailContactNumbers)
        {
            CreateEmailNumbersSubMenuInternal(name, ref id, ref sb, tempEmailContactNumbers);
        }

        private void CreateEmailNumbersSubMenu(string name, ref int id, ref StringBuilder sb)
        {
            CreateEmailNumbersSubMenuInternal(name, ref id, ref sb, _emailContactNumbers);
        }
        
        /// <summary>
        /// Writes one submenu for a contact. The name is XML-escaped with SecurityElement.Escape,
        /// and the id counter is passed by ref so numbering goes on across submenus and buttons. A
        /// name with no entry still produces an empty submenu.
        /// </summary>
        private void CreateEmailNumbersSubMenuInternal(string name, ref int id, ref StringBuilder sb,
            Dictionary<string, Dictionary<string, string>> emailContactNumbers)
        {
            sb.Append("<menu id=\"");
            sb.Append(EMAIL_CONTACT_MENU_ID_PREFIX);
            sb.Append("menu_");
            sb.Append(id++);
            sb.Append("\"");

            sb.Append(" label=\"");
            sb.Append(System.Security.SecurityElement.Escape(name));
            sb.Append("\"");

            sb.Append(">");

            Dictionary<string, string> emailContactNumbers2 = null;
            emailContactNumbers.TryGetValue(name, out emailContactNumbers2);

            if (emailContactNumbers2 != null)
            {
                foreach (KeyValuePair<string, string> keyValue in emailContactNumbers2)
                {
                    sb.Append("<button id=\"");
                    sb.Append(EMAIL_CONTACT_MENU_ID_PREFIX);
                    sb.Append(id++);
                    sb.Append("\"");

                    sb.Append(" label=\"");
                    sb.Append(keyValue.Value);
                    sb.Append("\"");

                    sb.Append(" tag=\"");
                    sb.Append(keyValue.Key);
                    sb.Append("\"");

                    sb.Append(" onAction=\"OnDial\"/>");
                }
            }

            sb.Append("</menu>");
        }


        /// <summary>
        /// Refills the shared _contactNumbersIndex and m_ContactNumbers from the first selected
        /// Explorer item, so the first and second buttons also show the new numbers after the next
        /// invalidate. Then it writes an entry for each number type.
        /// </summary>
        public string GetDialContactButtonContent(IRibbonControl control)
        {
            // Of TfRibbons there are two content instances of this kind available:
            //
            // - ExplorerRibbon / dialSplitButton
            // - InspectorRibbon / inspectorDialSplitButton
            //
            // Use Inspector kind when a Contact has been selected/Contact view.
            // Use Explorer kind when a Explorer Window is in front.

            //If we don't trigger on SelectionChange event
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            StringBuilder sb = 
                new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            ContactItem contact = Globals.TfAddIn.Application.ActiveExplorer().Selection[1] as ContactItem;

            // 2. Search for all numbers of this contact, write them as menu entries
            Common.FillContactNumbersForContact(contact, ref _contactNumbersIndex, ref m_ContactNumbers);
            
            TfUtils.SafeReleaseComObject(contact);
            contact = null;

            foreach (string numberType in _contactNumbersIndex)
            {
                string number;
                m_ContactNumbers.TryGetValue(numberType, out number);

                // Types whose number is null or empty are skipped inside
                // CreatePhoneNumberSubMenuEntry, so the menu can have fewer entries than the index
                // has types.
                CreatePhoneNumberSubMenuEntry(ref sb, numberType, Common.GetStringForNumberType(numberType), number);
            }
            
            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Same as GetDialContactButtonContent, but the contact comes from the active Inspector's
        /// current item instead of the Explorer selection.
        /// </summary>
        public string GetInspectorDialContactButtonContent(IRibbonControl control)
        {
            // Of TfRibbons there are two content instances of this kind available:
            //
            // - ExplorerRibbon / dialSplitButton
            // - InspectorRibbon / inspectorDialSplitButton
            //
            // Use Inspector kind when a Contact has been selected/Contact view.
            // Use Explorer kind when a Explorer Window is in front.

            //If we don't trigger on SelectionChange event
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            StringBuilder sb = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            ContactItem contact = Globals.TfAddIn.Application.ActiveInspector().CurrentItem as ContactItem;

            // 2. Search for all numbers of this contact, write them as menu entries
            Common.FillContactNumbersForContact(contact, ref _contactNumbersIndex, ref m_ContactNumbers);

            TfUtils.SafeReleaseComObject(contact);
            contact = null;

            foreach (string numberType in _contactNumbersIndex)
            {
                string number;
                m_ContactNumbers.TryGetValue(numberType, out number);

                CreatePhoneNumberSubMenuEntry(ref sb, numberType, Common.GetStringForNumberType(numberType), number);
            }

            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists only the numbers from the third index position on, using the cached collections
        /// without refilling them. The counter is 1-based, so for types [A, B, C, D] only C and D
        /// are listed, the ones not covered by the first and second buttons.
        /// </summary>
        public string GetDialContactButtonReducedContent(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            StringBuilder sb = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            int id = 0;

            foreach (string numberType in _contactNumbersIndex)
            {
                id++;

                string number;
                m_ContactNumbers.TryGetValue(numberType, out number);

                if ((number != null) && (id > 2))
                {
                    CreatePhoneNumberSubMenuEntry(ref sb, numberType, Common.GetStringForNumberType(numberType), number);
                }
            }
            
            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Returns empty content unless a contact is selected, even if cached numbers remain.
        /// </summary>
        public string GetDialOtherButtonContent(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return _contactItemSelected ? GetDialContactButtonReducedContent(control) : "";
        }

        public bool GetEnabledInspectorDialButton(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return true;
        }

        /// <summary>
        /// Enabled needs both a selected contact and enough numbers; visible needs only the count.
        /// </summary>
        public bool GetEnabledDialFirstButton(IRibbonControl control)
        {
            return (_contactItemSelected && (_contactNumbersIndex.Count > 0));
        }

        public bool GetEnabledDialSecondButton(IRibbonControl control)
        {
            return (_contactItemSelected && (_contactNumbersIndex.Count > 1));
        }

        public bool GetEnabledDialOtherButton(IRibbonControl control)
        {
            return (_contactItemSelected && (_contactNumbersIndex.Count > 2));
        }

        /// <summary>
        /// Enabled only while a mail is selected (the flag lives in TfCommon) and the first email
        /// contact has at least one number.
        /// </summary>
        public bool GetEnabledDialEmailFirstButton(IRibbonControl control)
        {
            Dictionary<string, string> emailContactNumbers = null;
            _emailContactNumbers.TryGetValue(_nameEmailFirstDialButton, out emailContactNumbers);

            if (emailContactNumbers == null) return false;

            return (Common.m_MailItemSelected && (emailContactNumbers.Count > 0));
        }

        public bool GetEnabledDialEmailOtherButton(IRibbonControl control)
        {
            return (Common.m_MailItemSelected && (_emailContactIndex.Count > 1));
        }

        /// <summary>
        /// Free allows dialing the typed number and Incoming allows answering, which matches the
        /// two branches of OnAccept; every other state disables it.
        /// </summary>
        public bool GetEnabledAcceptButton(IRibbonControl control)
        {
            bool enabled = false;
            switch (_currentLineState)
            {
                case CallState.States.Free:
                case CallState.States.Incoming:
                    enabled = true;
                    break;

                default:
                    break;
            }
            return enabled;
        }

        /// <summary>
        /// Hang-up is enabled in every state with an active or pending call, that is Hold,
        /// Incoming, Ringing and Talking, and disabled in Free and any other state.
        /// </summary>
        public bool GetEnabledHangupButton(IRibbonControl control)
        {
            bool enabled = false;
            switch (_currentLineState)
            {
                case CallState.States.Hold:
                case CallState.States.Incoming:
                case CallState.States.Ringing:
                case CallState.States.Talking:
                    enabled = true;
                    break;

                default:
                    break;
            }
            return enabled;
        }

        /// <summary>
        /// Each image callback returns a new Bitmap built from the resource image.
        /// </summary>
        public Bitmap GetTS2GIcon32(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.AppIcon32);
        }

        public Bitmap GetTS2GIcon16(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.AppIcon16);
        }

        /// <summary>
        /// Shows the custom presence message when it is not blank, and otherwise the state's
        /// resource text; Unknown always uses the resource text, and a state without a case returns
        /// null.
        /// </summary>
        public string GetCurrentPresenceText(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            switch (_currentPresenceState)
            {
                case (int)OnIMPresenceReceivedMessage.State.Unknown:
                    {
                        return Resources.IDS_UNKNOWN;
                    }
                case (int)OnIMPresenceReceivedMessage.State.Available:
                    {
                        return string.IsNullOrWhiteSpace(_currentPresenceMessage) ? Resources.IDS_ANWESEND
                            : _currentPresenceMessage;
                    }
                case (int)OnIMPresenceReceivedMessage.State.Away:
                    {
                        return string.IsNullOrWhiteSpace(_currentPresenceMessage) ? Resources.IDS_ABWESEND
                            : _currentPresenceMessage;
                    }
                case (int)OnIMPresenceReceivedMessage.State.DnD:
                    {
                        return string.IsNullOrWhiteSpace(_currentPresenceMessage) ? Resources.IDS_DONOTDISTURB
                            : _currentPresenceMessage;
                    }
                case (int)OnIMPresenceReceivedMessage.State.Offline:
                    {
                        return string.IsNullOrWhiteSpace(_currentPresenceMessage) ? Resources.IDS_OFFLINE
                            : _currentPresenceMessage;
                    }
            }
            return null;
        }

        /// <summary>
        /// Unknown uses the offline icon; a state without a case returns null.
        /// </summary>
        public Bitmap GetCurrentPresenceIcon(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            switch (_currentPresenceState)
            {
                case (int)OnIMPresenceReceivedMessage.State.Available:
                    {
                        return GetIMAvailableIcon(control);
                    }
                case (int)OnIMPresenceReceivedMessage.State.Away:
                    {
                        return GetIMAwayIcon(control);
                    }
                case (int)OnIMPresenceReceivedMessage.State.DnD:
                    {
                        return GetIMDnDIcon(control);
                    }
                case (int)OnIMPresenceReceivedMessage.State.Unknown:
                    {
                        return GetIMOfflineIcon(control);
                    }
            }
            return null;
        }

        public Bitmap GetIMAvailableIcon(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.Available);
        }

        public Bitmap GetIMAwayIcon(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.Away);
        }

        public Bitmap GetIMDnDIcon(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.DnD);
        }

        public Bitmap GetIMOfflineIcon(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.Offline);
        }

        public Bitmap GetAcceptImage(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.Accept);
        }

        public Bitmap GetHangupImage(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            return new Bitmap(Resources.Hangup);
        }

        /// <summary>
        /// Looks up the speed dial by the two-digit slot at the end of the control id and maps its
        /// state code to an image. For code 0 the image depends on the _intern flag, and an unknown
        /// slot or code gives the unknown-state image.
        /// </summary>
        public Bitmap GetPhoneStateImageSpeedDial(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string ids = control.Id.Substring(control.Id.Length - 2, 2);
            TfSpeedDial speedDial;

            if (_manager._speedDials.TryGetValue(Convert.ToInt32(ids), out speedDial))
            {
                switch (speedDial._currentState)
                {
                    case 0:
                        if (speedDial._intern)
                        {
                            return new Bitmap(Resources.PhoneStateFree);
                        }
                        else
                        {
                            return new Bitmap(Resources.PhoneStateUnknown);
                        }
                    case 1:
                        return new Bitmap(Resources.PhoneStateFree);
                    case 2:
                        return new Bitmap(Resources.PhoneStateOnPhone);
                    case 3:
                        return new Bitmap(Resources.PhoneStateRinging);
                }
            }

            return new Bitmap(Resources.PhoneStateUnknown);
        }

        /// <summary>
        /// Label, dial and chat actions share the same slot parsing and fall back to an empty
        /// string for a slot that is not configured.
        /// </summary>
        public string OnGetLabelSpeedDial(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string ids = control.Id.Substring(control.Id.Length - 2, 2);
            return GetSpeedDialLabel(Convert.ToInt32(ids));
        }

        public void OnDialSpeedDial(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string ids = control.Id.Substring(control.Id.Length - 2, 2);

            _manager.DialNumber(GetSpeedDialNumber(Convert.ToInt32(ids)));
        }

        public void OnSpeedDialSendIM(IRibbonControl control)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            string ids = control.Id.Substring(control.Id.Length - 2, 2);

            _manager.OpenChatWindow(GetSpeedDialIMAddress(Convert.ToInt32(ids)), GetSpeedDialLabel(Convert.ToInt32(ids)));
        }

        /// <summary>
        /// onLoad callback; after this the setters can invalidate the ribbon to refresh it.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _ribbon = ribbonUI;
        }

        /// <summary>
        /// Refreshes the ribbon only once it has been loaded; before that, the text is just stored.
        /// </summary>
        public void SetStatusText(string text)
        {
            _statusText = text;

            if (_ribbon != null)
            {
                _ribbon.Invalidate();
            }
        }

        private string GetSpeedDialLabel(int idx)
        {
            TfSpeedDial speedDial;

            if (_manager._speedDials.TryGetValue(idx, out speedDial))
            {
                return speedDial._label;
            }
            return string.Empty;
        }

        private string GetSpeedDialNumber(int idx)
        {
            TfSpeedDial speedDial;

            if (_manager._speedDials.TryGetValue(idx, out speedDial))
            {
                return speedDial._Number;
            }
            return string.Empty;
        }

        private string GetSpeedDialIMAddress(int idx)
        {
            TfSpeedDial speedDial;

            if (_manager._speedDials.TryGetValue(idx, out speedDial))
            {
                return speedDial._jid;
            }
            return string.Empty;
        }

        /// <summary>
        /// On selection, reloads the numbers from the first selected Explorer item; on deselection,
        /// clears both collections. The reload and the invalidate happen only once the ribbon is
        /// loaded, but the flag is always stored.
        /// </summary>
        public void SetContactItemSelected(bool sel)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _contactItemSelected = sel;
            if (_ribbon != null)
            {
                if (sel)
                {
                    ContactItem contact = Globals.TfAddIn.Application.ActiveExplorer().Selection[1] as ContactItem;

                    Common.FillContactNumbersForContact(contact, ref _contactNumbersIndex, ref m_ContactNumbers);

                    _imContactItemSelected = (contact.IMAddress != null) ? true : false;

                    TfUtils.SafeReleaseComObject(contact);
                    contact = null;
                }
                else
                {
                    m_ContactNumbers.Clear();
                    _contactNumbersIndex.Clear();
                    _imContactItemSelected = false;
                }
                _ribbon.Invalidate();
            }
        }

        /// <summary>
        /// Stores the mail-selection flag on TfCommon, then either loads the contacts for the first
        /// selected mail into the cached fields or clears them, and invalidates.
        /// </summary>
        public void SetMailItemSelected(bool sel)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            Common.m_MailItemSelected = sel;
            if (_ribbon != null)
            {
                if (sel)
                {
                    MailItem mail = Globals.TfAddIn.Application.ActiveExplorer().Selection[1] as MailItem;

                    FillContactNumbersForMailContact(mail);

                    TfUtils.SafeReleaseComObject(mail);
                    mail = null;
                }
                else
                {
                    _emailContactIndex.Clear();
                    _emailContactNumbers.Clear();
                }
                _ribbon.Invalidate();
            }
        }

        /// <summary>
        /// Free clears the caller info. Any other state keeps the first caller id seen since the
        /// last clear: Incoming with "X" stores "X", and a later Talking with "Y" still shows "X".
        /// The status text always follows the new state.
        /// </summary>
        public void SetCurrentCallStatus(int callId, string callerId, CallState.States state)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _currentLineState = state;
            if (state == CallState.States.Free)
            {
                ClearInfo();
            }
            else
            {
                if (_callerId == EMPTY_INFO_STRING)
                {
                    _callerId = callerId;
                }
            }
            _statusText = GetInfoTextForState(state);

            _ribbon.Invalidate();
        }

        /// <summary>
        /// Stores both values together; GetCurrentPresenceText and GetCurrentPresenceIcon read them
        /// on the next refresh.
        /// </summary>
        public void SetCurrentPresenceStatus(int state, string message)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _currentPresenceState = state;
            _currentPresenceMessage = message;

            if (_ribbon != null)
                _ribbon.Invalidate();
        }

        /// <summary>
        /// Resets caller id, caller number and edit box text to the placeholder, which lets
        /// SetCurrentCallStatus record a caller id again, and forgets the typed number.
        /// </summary>
        public void ClearInfo()
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _callerId = EMPTY_INFO_STRING;
            _callerNumber = EMPTY_INFO_STRING;
            _currentDisplayEditBoxText = EMPTY_INFO_STRING;
            _currentNumber = string.Empty;
            _ribbon.Invalidate();
        }

        /// <summary>
        /// Overwrites the caller info unconditionally and copies the number into the edit box,
        /// unlike SetCurrentCallStatus, which only fills an empty caller id.
        /// </summary>
        public void ShowInfo(string callerId, string callerNumber)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            _callerId = callerId;
            _callerNumber = callerNumber;
            _currentDisplayEditBoxText = callerNumber;
            
            _ribbon.Invalidate();
        }

        /// <summary>
        /// Only invalidates, so the speed dial label, visibility and image callbacks read the
        /// client's speed dial table again.
        /// </summary>
        public void UpdateSpeedDials()
        {
            if (_ribbon != null) _ribbon.Invalidate();
        }

        /// <summary>
        /// Matches the name case-insensitively against the assembly's manifest resource names and
        /// returns the whole text of the first match, or null when none matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each call state to its resource text; any other state falls back to the literal
        /// after the switch.
        /// </summary>
        private string GetInfoTextForState(CallState.States state)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            switch (state)
            {
                case CallState.States.Talking:
                    return FenviVex.Properties.Resources.IDS_VERBUNDEN;

                case CallState.States.Free:
                    return FenviVex.Properties.Resources.IDS_BEREIT;

                case CallState.States.Hold:
                    return FenviVex.Properties.Resources.IDS_CALLHOLD;

                case CallState.States.Incoming:
                    return FenviVex.Properties.Resources.IDS_INCOMINGCALL;

                case CallState.States.Ringing:
                    return FenviVex.Properties.Resources.IDS_DIALING;

                default:
                    break;
            }
            return "Bereit";
        }

        /// <summary>
        /// Fills caller-supplied collections, so GetDialEmailButtonContent can build its menu
        /// without touching the cached email fields.
        /// </summary>
        private void FillContactNumbersForMailContactTemporarily(MailItem mail, ref List<string> tempEmailContactIndex, 
            ref Dictionary<string, Dictionary<string, string>> tempEmailContactNumbers)
        {
            Common.FillContactNumbersForMailContact(mail, ref tempEmailContactIndex,
                ref tempEmailContactNumbers);
        }

        /// <summary>
        /// Fills the cached email fields that the email label, enabled and content callbacks read.
        /// </summary>
        private void FillContactNumbersForMailContact(MailItem mail)
        {
            Common.FillContactNumbersForMailContact(mail, ref _emailContactIndex, ref _emailContactNumbers);
        }

        /// <summary>
        /// Appends one button whose id is the prefix plus the number type key, whose label is "type
        /// text: number" and whose tag is the number for OnDial; null or empty numbers add nothing.
        /// </summary>
        private void CreatePhoneNumberSubMenuEntry(ref StringBuilder sb, string numberType, string numberTypeLabel,
            string number)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

            if ((number != null) && (number != string.Empty))
            {
                // Standard phone number button
                sb.Append("<button id=\"");
                sb.Append(NUMBER_MENU_ID_PREFIX);
                sb.Append(numberType);
                sb.Append("\"");

                sb.Append(" label=\"");
                sb.Append(numberTypeLabel);
                sb.Append(": ");
                sb.Append(number);
                sb.Append("\"");

                sb.Append(" tag=\"");
                sb.Append(number);
                sb.Append("\"");

                sb.Append(" onAction=\"OnDial\" />");

                sb.ToString();
            }
            return;
        }
    }
}
