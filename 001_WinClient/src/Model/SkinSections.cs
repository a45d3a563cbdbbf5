/*
 * Declares the XML-bound skin sections that colour each area of the client and its shared input
 * controls. Every class is a plain data holder whose public properties XmlSerializer fills from
 * child elements of the same name, mostly as raw colour text that nothing here parses or checks.
 * Sections are independent, except that TelephonySkin nests a CallControlItemSkin and Controls
 * groups the combo box, text box, check box and radio button skins. The only logic is in the combo
 * box and text box skins, which turn their corner-radius text into a WPF CornerRadius on each
 * read.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace WinClient.Model
{
    // ####################### Sections ####################### //
    public class ContactSkin
    {
        /// <summary>
        /// Each property binds to the child element named in its XmlElement attribute, and the
        /// match is case-sensitive. An element missing from the skin file leaves the property null
        /// rather than empty. The XML name, not the property name, is what existing skin files
        /// depend on, so renaming a property is harmless but editing the attribute text orphans old
        /// files.
        /// </summary>
        [XmlElement("ContactNameColor")]
        public string ContactNameColor { get; set; }
        [XmlElement("ContactAddressColor")]
        public string ContactAddressColor { get; set; }
        [XmlElement("ContactNameActiveColor")]
        public string ContactNameActiveColor { get; set; }
        [XmlElement("ContactAddressActiveColor")]
        public string ContactAddressActiveColor { get; set; }
        /// <summary>
        /// The contact state colours come in background/foreground pairs for the Active, Inactive
        /// and NoJid states, so a consumer can read both halves of a state together.
        /// </summary>
        [XmlElement("ContactStateActiveBackgroundColor")]
        public string ContactStateActiveBackgroundColor { get; set; }
        [XmlElement("ContactStateActiveForegroundColor")]
        public string ContactStateActiveForegroundColor { get; set; }
        [XmlElement("ContactStateInactiveBackgroundColor")]
        public string ContactStateInactiveBackgroundColor { get; set; }
        [XmlElement("ContactStateInactiveForegroundColor")]
        public string ContactStateInactiveForegroundColor { get; set; }
        [XmlElement("ContactStateNoJidBackgroundColor")]
        public string ContactStateNoJidBackgroundColor { get; set; }
        [XmlElement("ContactStateNoJidForegroundColor")]
        public string ContactStateNoJidForegroundColor { get; set; }
        /// <summary>
        /// Unlike the paired states above, the unknown state carries a single colour, so nothing
        /// here supplies a separate background and foreground for it.
        /// </summary>
        [XmlElement("ContactStateUnknownColor")]
        public string ContactStateUnknownColor { get; set; }
        [XmlElement("ContactInitialColor")]
        public string ContactInitialColor { get; set; }
        /// <summary>
        /// The three text box colours for a new contact are kept here rather than taken from
        /// TextBoxSkin, so changing the shared text box skin does not change them.
        /// </summary>
        [XmlElement("NewContactIconColor")]
        public string NewContactIconColor { get; set; }
        [XmlElement("NewContactTextBoxForegroundColor")]
        public string NewContactTextBoxForegroundColor { get; set; }
        [XmlElement("NewContactTextBoxBackgroundColor")]
        public string NewContactTextBoxBackgroundColor { get; set; }
        [XmlElement("NewContactTextBoxBorderColor")]
        public string NewContactTextBoxBorderColor { get; set; }
        [XmlElement("PresenceMarkerForegroundColor")]
        public string PresenceMarkerForegroundColor { get; set; }
        [XmlElement("PresenceMarkerBackgroundColor")]
        public string PresenceMarkerBackgroundColor { get; set; }
    }
    public class VerlaufSkin
    {
        /// <summary>
        /// VerlaufSkin keeps its own list background, item background and text colours, and nothing
        /// inherits from the other sections. A value set in ContactSkin or CallHistorySkin
        /// therefore has no effect here.
        /// </summary>
        [XmlElement("VerlaufListBackgroundColor")]
        public string VerlaufListBackgroundColor { get; set; }
        [XmlElement("VerlaufBackgroundColor")]
        public string VerlaufBackgroundColor { get; set; }
        /// <summary>
        /// The missed-call and unread-chat text colours sit beside the normal text colour, so a
        /// consumer picks one of the three per item.
        /// </summary>
        [XmlElement("VerlaufMissedCallTextColor")]
        public string VerlaufMissedCallTextColor { get; set; }
        [XmlElement("VerlaufTextColor")]
        public string VerlaufTextColor { get; set; }
        [XmlElement("VerlaufUnreadChatTextColor")]
        public string VerlaufUnreadChatTextColor { get; set; }
        /// <summary>
        /// The action button has a normal and a highlight colour only, with no disabled variant in
        /// this section.
        /// </summary>
        [XmlElement("ItemActionButtonColor")]
        public string ItemActionButtonColor { get; set; }
        [XmlElement("ItemActionButtonHighlightColor")]
        public string ItemActionButtonHighlightColor { get; set; }
    }
    public class KurzwahlenSkin
    {
        /// <summary>
        /// Element names such as BackgroundColor recur across many sections. They do not clash
        /// because XmlSerializer matches them only among the children of this section's own
        /// element.
        /// </summary>
        [XmlElement("KurzwahlenListBackgroundColor")]
        public string KurzwahlenListBackgroundColor { get; set; }
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
    }
    public class MessageSkin
    {
        /// <summary>
        /// This is the only corner radius typed as int, so XmlSerializer parses it as an XML
        /// integer. For example, "6" gives 6, while "4.5" or an empty element fails deserialization
        /// of the whole skin, and a missing element leaves 0. The string radii in LoginSkin and the
        /// control skins are not checked until something converts them.
        /// </summary>
        [XmlElement("MessageCornerRadius")]
        public int MessageCornerRadius { get; set; }
        [XmlElement("MessageIncomingBackgroundColor")]
        public string MessageIncomingBackgroundColor { get; set; }
        [XmlElement("MessageIncomingForegroundColor")]
        public string MessageIncomingForegroundColor { get; set; }
        [XmlElement("MessageIncomingBorderColor")]
        public string MessageIncomingBorderColor { get; set; }
        [XmlElement("MessageOutgoingBackgroundColor")]
        public string MessageOutgoingBackgroundColor { get; set; }
        [XmlElement("MessageOutgoingForegroundColor")]
        public string MessageOutgoingForegroundColor { get; set; }
        [XmlElement("MessageOutgoingBorderColor")]
        public string MessageOutgoingBorderColor { get; set; }
        /// <summary>
        /// Incoming and outgoing messages each have a normal and a mouseover hyperlink colour, four
        /// values in all. A consumer has to choose by both direction and hover state.
        /// </summary>
        [XmlElement("MessageIncomingHyperlinkForegroundColor")]
        public string MessageIncomingHyperlinkForegroundColor { get; set; }
        [XmlElement("MessageIncomingHyperlinkMouseoverForegroundColor")]
        public string MessageIncomingHyperlinkMouseoverForegroundColor { get; set; }
        [XmlElement("MessageOutgoingHyperlinkForegroundColor")]
        public string MessageOutgoingHyperlinkForegroundColor { get; set; }
        [XmlElement("MessageOutgoingHyperlinkMouseoverForegroundColor")]
        public string MessageOutgoingHyperlinkMouseoverForegroundColor { get; set; }
        /// <summary>
        /// The message button has a mouseover background but no mouseover foreground, so its text
        /// colour is the same in both states.
        /// </summary>
        [XmlElement("MessageButtonBackgroundColor")]
        public string MessageButtonBackgroundColor { get; set; }
        [XmlElement("MessageButtonForegroundColor")]
        public string MessageButtonForegroundColor { get; set; }
        [XmlElement("MessageButtonMouseoverBackgroundColor")]
        public string MessageButtonMouseoverBackgroundColor { get; set; }
    }
    public class PresenceSkin
    {
        /// <summary>
        /// The presence colours are kept apart from ContactSkin's presence marker colours, so the
        /// two can differ.
        /// </summary>
        [XmlElement("PresenceAvailableColor")]
        public string PresenceAvailableColor { get; set; }
        [XmlElement("PresenceAwayColor")]
        public string PresenceAwayColor { get; set; }
        [XmlElement("PresenceDndColor")]
        public string PresenceDndColor { get; set; }
        [XmlElement("PresenceOnPhoneColor")]
        public string PresenceOnPhoneColor { get; set; }
        /// <summary>
        /// The element name has no "Color" suffix, unlike its neighbours, and skin files must spell
        /// it exactly this way or the value stays null.
        /// </summary>
        [XmlElement("PresenceUnknown")]
        public string PresenceUnknown { get; set; }
        [XmlElement("ChatStateComposingColor")]
        public string ChatStateComposingColor { get; set; }
        /// <summary>
        /// Despite its Message prefix, this value is read from inside the presence section's
        /// element, not the message section's.
        /// </summary>
        [XmlElement("MessageContrastBackground")]
        public string MessageContrastBackground { get; set; }
    }
    public class SettingsSkin
    {
        /// <summary>
        /// SettingsSkin has three foreground levels (normal, discreet, disabled) and three
        /// background layers (explorer, panel, sub-panel), plus content and highlight colours.
        /// </summary>
        [XmlElement("ExplorerBackgroundColor")]
        public string ExplorerBackgroundColor { get; set; }
        [XmlElement("ActiveMarkerColor")]
        public string ActiveMarkerColor { get; set; }
        [XmlElement("CategoryForegroundColor")]
        public string CategoryForegroundColor { get; set; }
        [XmlElement("CategoryHighlightColor")]
        public string CategoryHighlightColor { get; set; }
        [XmlElement("ContentBackgroundColor")]
        public string ContentBackgroundColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("ForegroundDiscreetColor")]
        public string ForegroundDiscreetColor { get; set; }
        [XmlElement("ForegroundDisabledColor")]
        public string ForegroundDisabledColor { get; set; }
        [XmlElement("PanelBackgroundColor")]
        public string PanelBackgroundColor { get; set; }
        [XmlElement("SubPanelBackgroundColor")]
        public string SubPanelBackgroundColor { get; set; }
        [XmlElement("ItemHighlightColor")]
        public string ItemHighlightColor { get; set; }
    }
    public class TelephonySkin
    {
        /// <summary>
        /// TelephonySkin holds plain colour strings apart from one nested object, CallControlItem,
        /// at the end.
        /// </summary>
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        /// <summary>
        /// The phone buttons are a two-by-two grid of on/off and enabled/disabled, each with a fill
        /// and a text colour, so eight values must all be present for every combination to be
        /// coloured.
        /// </summary>
        [XmlElement("PhoneOnEnabledColor")]
        public string PhoneOnEnabledColor { get; set; }
        [XmlElement("PhoneOnEnabledTextColor")]
        public string PhoneOnEnabledTextColor { get; set; }
        [XmlElement("PhoneOnDisabledColor")]
        public string PhoneOnDisabledColor { get; set; }
        [XmlElement("PhoneOnDisabledTextColor")]
        public string PhoneOnDisabledTextColor { get; set; }
        [XmlElement("PhoneOffEnabledColor")]
        public string PhoneOffEnabledColor { get; set; }
        [XmlElement("PhoneOffEnabledTextColor")]
        public string PhoneOffEnabledTextColor { get; set; }
        [XmlElement("PhoneOffDisabledColor")]
        public string PhoneOffDisabledColor { get; set; }
        [XmlElement("PhoneOffDisabledTextColor")]
        public string PhoneOffDisabledTextColor { get; set; }
        /// <summary>
        /// The number buttons have one fill and one font colour and no mouseover or disabled
        /// variants.
        /// </summary>
        [XmlElement("NumberButtonColor")]
        public string NumberButtonColor { get; set; }
        [XmlElement("NumberButtonFontColor")]
        public string NumberButtonFontColor { get; set; }
        [XmlElement("DisplayBackgroundColor")]
        public string DisplayBackgroundColor { get; set; }
        [XmlElement("LineIconBackgroundColor")]
        public string LineIconBackgroundColor { get; set; }
        [XmlElement("LineIconColor")]
        public string LineIconColor { get; set; }
        /// <summary>
        /// Five line states each have one colour: idle, active, ringing, transfer and hold. A state
        /// outside these five has no colour here.
        /// </summary>
        [XmlElement("LineIdleColor")]
        public string LineIdleColor { get; set; }
        [XmlElement("LineActiveColor")]
        public string LineActiveColor { get; set; }
        [XmlElement("LineRingingColor")]
        public string LineRingingColor { get; set; }
        [XmlElement("LineTransferColor")]
        public string LineTransferColor { get; set; }
        [XmlElement("LineHoldColor")]
        public string LineHoldColor { get; set; }
        [XmlElement("DisplayTextColor")]
        public string DisplayTextColor { get; set; }
        [XmlElement("DisplayInfoLineColor")]
        public string DisplayInfoLineColor { get; set; }
        [XmlElement("ButtonIconColor")]
        public string ButtonIconColor { get; set; }
        /// <summary>
        /// XmlSerializer builds this nested object from a child element with its own colour
        /// children. If that element is absent the property stays null, so code reading
        /// CallControlItem.BackgroundColor must check for null first.
        /// </summary>
        [XmlElement("CallControlItem")]
        public CallControlItemSkin CallControlItem { get; set; }
    }
    public class CallControlItemSkin
    {
        /// <summary>
        /// CallControlItemSkin has the same five element names as NotifierSkin but is a separate
        /// type. A change to one class or its XML leaves the other untouched.
        /// </summary>
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("HeaderColor")]
        public string HeaderColor { get; set; }
        [XmlElement("ItemBackgroundColor")]
        public string ItemBackgroundColor { get; set; }
        [XmlElement("IconBackgroundColor")]
        public string IconBackgroundColor { get; set; }
        [XmlElement("IconForegroundColor")]
        public string IconForegroundColor { get; set; }
    }
    public class NotifierSkin
    {
        /// <summary>
        /// NotifierSkin is a top-level section, not nested under TelephonySkin like the call
        /// control item, so its values come from its own element.
        /// </summary>
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("HeaderColor")]
        public string HeaderColor { get; set; }
        [XmlElement("ItemBackgroundColor")]
        public string ItemBackgroundColor { get; set; }
        [XmlElement("IconBackgroundColor")]
        public string IconBackgroundColor { get; set; }
        [XmlElement("IconForegroundColor")]
        public string IconForegroundColor { get; set; }
    }
    public class CallHistorySkin
    {
        /// <summary>
        /// CallHistorySkin repeats the three background layers used by SettingsSkin and
        /// ContactsSkin as separate properties. Each section's values are read only from its own
        /// element.
        /// </summary>
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("PanelBackgroundColor")]
        public string PanelBackgroundColor { get; set; }
        [XmlElement("SubPanelBackgroundColor")]
        public string SubPanelBackgroundColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        /// <summary>
        /// This missed-call colour is independent of VerlaufSkin's missed-call colour, so the two
        /// lists can show missed calls differently.
        /// </summary>
        [XmlElement("MissedCallTextColor")]
        public string MissedCallTextColor { get; set; }
        /// <summary>
        /// The filter's active and inactive foregrounds let a consumer mark which filter is
        /// selected. There is no filter background colour in this section.
        /// </summary>
        [XmlElement("FilterActiveForegroundColor")]
        public string FilterActiveForegroundColor { get; set; }
        [XmlElement("FilterInactiveForegroundColor")]
        public string FilterInactiveForegroundColor { get; set; }
        [XmlElement("ItemHighlightColor")]
        public string ItemHighlightColor { get; set; }
    }
    public class ContactsSkin
    {
        /// <summary>
        /// ContactsSkin is a different type from ContactSkin, with its own element set. Values
        /// placed under one section's element are not visible through the other.
        /// </summary>
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("PanelBackgroundColor")]
        public string PanelBackgroundColor { get; set; }
        [XmlElement("SubPanelBackgroundColor")]
        public string SubPanelBackgroundColor { get; set; }
        [XmlElement("MarkerColor")]
        public string MarkerColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("ItemHighlightColor")]
        public string ItemHighlightColor { get; set; }
    }
    public class CallCenterSkin
    {
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("PanelBackgroundColor")]
        public string PanelBackgroundColor { get; set; }
        [XmlElement("DividerColor")]
        public string DividerColor { get; set; }
        /// <summary>
        /// The five agent state colours (offline, active, paused, reworking, unknown) are separate
        /// strings. A consumer maps each state to one of them, with unknown as the remaining case.
        /// </summary>
        [XmlElement("AgentOfflineColor")]
        public string AgentOfflineColor { get; set; }
        [XmlElement("AgentActiveColor")]
        public string AgentActiveColor { get; set; }
        [XmlElement("AgentPausedColor")]
        public string AgentPausedColor { get; set; }
        [XmlElement("AgentReworkingColor")]
        public string AgentReworkingColor { get; set; }
        [XmlElement("AgentUnknownColor")]
        public string AgentUnknownColor { get; set; }
    }
    public class ConferenceSkin
    {
        /// <summary>
        /// The conference section holds only the start button's two colours.
        /// </summary>
        [XmlElement("StartButtonBackgroundColor")]
        public string StartButtonBackgroundColor { get; set; }
        [XmlElement("StartButtonForegroundColor")]
        public string StartButtonForegroundColor { get; set; }
    }
    public class LoginSkin
    {
        /// <summary>
        /// The login header has its own background and foreground, separate from the body colours
        /// below.
        /// </summary>
        [XmlElement("HeaderBackgroundColor")]
        public string HeaderBackgroundColor { get; set; }
        [XmlElement("HeaderForegroundColor")]
        public string HeaderForegroundColor { get; set; }
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("ErrorMessageForegroundColor")]
        public string ErrorMessageForegroundColor { get; set; }
        /// <summary>
        /// Login buttons have three states, normal, mouseover and disabled. Normal and disabled
        /// each set background, foreground and border; mouseover sets background and border, so the
        /// normal foreground still applies on hover.
        /// </summary>
        [XmlElement("ButtonBackgroundColor")]
        public string ButtonBackgroundColor { get; set; }
        [XmlElement("ButtonForegroundColor")]
        public string ButtonForegroundColor { get; set; }
        [XmlElement("ButtonBorderColor")]
        public string ButtonBorderColor { get; set; }
        [XmlElement("ButtonMouseoverBackgroundColor")]
        public string ButtonMouseoverBackgroundColor { get; set; }
        [XmlElement("ButtonMouseoverBorderColor")]
        public string ButtonMouseoverBorderColor { get; set; }
        [XmlElement("ButtonDisabledBackgroundColor")]
        public string ButtonDisabledBackgroundColor { get; set; }
        [XmlElement("ButtonDisabledForegroundColor")]
        public string ButtonDisabledForegroundColor { get; set; }
        [XmlElement("ButtonDisabledBorderColor")]
        public string ButtonDisabledBorderColor { get; set; }
        /// <summary>
        /// This radius is kept as text and, unlike the combo box and text box skins, has no
        /// property that converts it. Any consumer must do its own conversion and handle null or
        /// non-numeric text.
        /// </summary>
        [XmlElement("ButtonCornerRadius")]
        public string ButtonCornerRadius { get; set; }
    }

    // ####################### Controls ####################### //
    public class Controls
    {
        /// <summary>
        /// Controls groups the four shared control skins, each deserialized from a same-named child
        /// element. Any of them can be null when its element is missing, independently of the
        /// others.
        /// </summary>
        [XmlElement("ComboBoxSkin")]
        public ComboBoxSkin ComboBoxSkin { get; set; }
        [XmlElement("TextBoxSkin")]
        public TextBoxSkin TextBoxSkin { get; set; }
        [XmlElement("CheckBoxSkin")]
        public CheckBoxSkin CheckBoxSkin { get; set; }
        [XmlElement("RadioButtonSkin")]
        public RadioButtonSkin RadioButtonSkin { get; set; }
    }
    public class ComboBoxSkin
    {
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        /// <summary>
        /// The drop-down list has three item states, normal, mouseover and selected, each with a
        /// background and a foreground.
        /// </summary>
        [XmlElement("DropDownBackgroundColor")]
        public string DropDownBackgroundColor { get; set; }
        [XmlElement("DropDownForegroundColor")]
        public string DropDownForegroundColor { get; set; }
        [XmlElement("DropDownMouseoverBackgroundColor")]
        public string DropDownMouseoverBackgroundColor { get; set; }
        [XmlElement("DropDownMouseoverForegroundColor")]
        public string DropDownMouseoverForegroundColor { get; set; }
        [XmlElement("DropDownSelectedBackgroundColor")]
        public string DropDownSelectedBackgroundColor { get; set; }
        [XmlElement("DropDownSelectedForegroundColor")]
        public string DropDownSelectedForegroundColor { get; set; }
        [XmlElement("ArrowColor")]
        public string ArrowColor { get; set; }
        /// <summary>
        /// The border has normal, mouseover and opened colours, so an open drop-down can keep its
        /// own border while the pointer moves away.
        /// </summary>
        [XmlElement("BorderColor")]
        public string BorderColor { get; set; }
        [XmlElement("MouseoverBorderColor")]
        public string MouseoverBorderColor { get; set; }
        [XmlElement("OpenedBorderColor")]
        public string OpenedBorderColor { get; set; }
        /// <summary>
        /// The XML element is named CornerRadius but binds to CornerRadiusAsValue, leaving the name
        /// CornerRadiusAsType free for the typed form below.
        /// </summary>
        [XmlElement("CornerRadius")]
        public string CornerRadiusAsValue { get; set; }
        /// <summary>
        /// This property has only a getter, so XmlSerializer neither writes nor reads it, and it
        /// exists only in memory, derived from CornerRadiusAsValue.
        /// </summary>
        public CornerRadius CornerRadiusAsType
        {
            // The value is converted with the current culture's number format and used for the
            // top-left and top-right corners, while both bottom corners are fixed at 0. For
            // example, "6" yields CornerRadius(6, 6, 0, 0). A null value converts to 0, giving all
            // square corners, and non-numeric text throws FormatException on every read, because
            // nothing is cached.
            get { return new CornerRadius(Convert.ToDouble(CornerRadiusAsValue), Convert.ToDouble(CornerRadiusAsValue), 0, 0); }
        }
    }
    public class TextBoxSkin
    {
        /// <summary>
        /// TextBoxSkin has normal, mouseover, focused and disabled border colours, plus disabled
        /// foreground and background, watermark and selection colours.
        /// </summary>
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("BorderColor")]
        public string BorderColor { get; set; }
        [XmlElement("MouseoverBorderColor")]
        public string MouseoverBorderColor { get; set; }
        [XmlElement("DisabledForegroundColor")]
        public string DisabledForegroundColor { get; set; }
        [XmlElement("DisabledBackgroundColor")]
        public string DisabledBackgroundColor { get; set; }
        [XmlElement("WatermarkForegroundColor")]
        public string WatermarkForegroundColor { get; set; }
        [XmlElement("DisabledBorderColor")]
        public string DisabledBorderColor { get; set; }
        [XmlElement("FocusedBorderColor")]
        public string FocusedBorderColor { get; set; }
        [XmlElement("SelectionColor")]
        public string SelectionColor { get; set; }
        /// <summary>
        /// As in ComboBoxSkin, the XML element CornerRadius binds to this text property, which the
        /// typed property below converts.
        /// </summary>
        [XmlElement("CornerRadius")]
        public string CornerRadiusAsValue { get; set; }
        public CornerRadius CornerRadiusAsType
        {
            // This repeats ComboBoxSkin's conversion exactly, with the top corners taken from the
            // text and the bottom corners at 0. A change to how radii are parsed or applied has to
            // be made in both classes to keep the two controls alike.
            get { return new CornerRadius(Convert.ToDouble(CornerRadiusAsValue), Convert.ToDouble(CornerRadiusAsValue), 0, 0); }
        }
    }
    public class CheckBoxSkin
    {
        /// <summary>
        /// CheckBoxSkin holds three families of colours: the plain check box, the toggle check box
        /// and the reverse toggle check box. Each property is read from its own element.
        /// </summary>
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("BackgroundColor")]
        public string BackgroundColor { get; set; }
        [XmlElement("BorderColor")]
        public string BorderColor { get; set; }
        [XmlElement("MouseoverBackgroundColor")]
        public string MouseoverBackgroundColor { get; set; }
        [XmlElement("MouseoverBorderColor")]
        public string MouseoverBorderColor { get; set; }
        /// <summary>
        /// The plain check box has normal, mouseover, checked, mouseover-checked, disabled and
        /// disabled-checked border and background colours. The checked icon has a normal and a
        /// disabled colour.
        /// </summary>
        [XmlElement("CheckedBorderColor")]
        public string CheckedBorderColor { get; set; }
        [XmlElement("CheckedBackgroundColor")]
        public string CheckedBackgroundColor { get; set; }
        [XmlElement("MouseoverCheckedBorderColor")]
        public string MouseoverCheckedBorderColor { get; set; }
        [XmlElement("MouseoverCheckedBackgroundColor")]
        public string MouseoverCheckedBackgroundColor { get; set; }
        [XmlElement("DisabledBackgroundColor")]
        public string DisabledBackgroundColor { get; set; }
        [XmlElement("DisabledBorderColor")]
        public string DisabledBorderColor { get; set; }
        [XmlElement("DisabledForegroundColor")]
        public string DisabledForegroundColor { get; set; }
        [XmlElement("DisabledCheckedBackgroundColor")]
        public string DisabledCheckedBackgroundColor { get; set; }
        [XmlElement("DisabledCheckedBorderColor")]
        public string DisabledCheckedBorderColor { get; set; }
        [XmlElement("CheckedIconColor")]
        public string CheckedIconColor { get; set; }
        [XmlElement("DisabledCheckedIconColor")]
        public string DisabledCheckedIconColor { get; set; }
        /// <summary>
        /// The toggle family adds a suffix colour and a separate colour for the disabled button.
        /// Its checked and unchecked backgrounds are distinct values, not derived from the plain
        /// check box colours.
        /// </summary>
        [XmlElement("ToggleCheckboxForegroundColor")]
        public string ToggleCheckboxForegroundColor { get; set; }
        [XmlElement("ToggleCheckboxSuffixColor")]
        public string ToggleCheckboxSuffixColor { get; set; }
        [XmlElement("ToggleCheckboxCheckedBackgroundColor")]
        public string ToggleCheckboxCheckedBackgroundColor { get; set; }
        [XmlElement("ToggleCheckboxUncheckedBackgroundColor")]
        public string ToggleCheckboxUncheckedBackgroundColor { get; set; }
        [XmlElement("ToggleCheckboxMouseoverBackgroundColor")]
        public string ToggleCheckboxMouseoverBackgroundColor { get; set; }
        [XmlElement("ToggleCheckboxMouseoverCheckedBackgroundColor")]
        public string ToggleCheckboxMouseoverCheckedBackgroundColor { get; set; }
        [XmlElement("ToggleCheckboxDisabledBackgroundColor")]
        public string ToggleCheckboxDisabledBackgroundColor { get; set; }
        [XmlElement("ToggleCheckboxDisabledForegroundColor")]
        public string ToggleCheckboxDisabledForegroundColor { get; set; }
        [XmlElement("ToggleCheckboxDisabledButtonColor")]
        public string ToggleCheckboxDisabledButtonColor { get; set; }
        /// <summary>
        /// The reverse toggle family has a base background but no disabled background or disabled
        /// button colour. Its disabled look comes only from the foreground colour at the end of
        /// this class.
        /// </summary>
        [XmlElement("ReverseToggleCheckboxForegroundColor")]
        public string ReverseToggleCheckboxForegroundColor { get; set; }
        [XmlElement("ReverseToggleCheckboxBackgroundColor")]
        public string ReverseToggleCheckboxBackgroundColor { get; set; }
        [XmlElement("ReverseToggleCheckboxCheckedBackgroundColor")]
        public string ReverseToggleCheckboxCheckedBackgroundColor { get; set; }
        [XmlElement("ReverseToggleCheckboxUncheckedBackgroundColor")]
        public string ReverseToggleCheckboxUncheckedBackgroundColor { get; set; }
        [XmlElement("ReverseToggleCheckboxMouseoverBackgroundColor")]
        public string ReverseToggleCheckboxMouseoverBackgroundColor { get; set; }
        [XmlElement("ReverseToggleCheckboxMouseoverCheckedBackgroundColor")]
        public string ReverseToggleCheckboxMouseoverCheckedBackgroundColor { get; set; }
        [XmlElement("ReverseToggleCheckboxDisabledForegroundColor")]
        public string ReverseToggleCheckboxDisabledForegroundColor { get; set; }
    }
    public class RadioButtonSkin
    {
        /// <summary>
        /// The radio button has no background colour. Its state shows through the bullet colours
        /// for mouseover, checked and disabled, alongside the border and foreground.
        /// </summary>
        [XmlElement("ForegroundColor")]
        public string ForegroundColor { get; set; }
        [XmlElement("BorderColor")]
        public string BorderColor { get; set; }
        [XmlElement("MouseoverBulletColor")]
        public string MouseoverBulletColor { get; set; }
        [XmlElement("CheckedBulletColor")]
        public string CheckedBulletColor { get; set; }
        [XmlElement("DisabledForegroundColor")]
        public string DisabledForegroundColor { get; set; }
        [XmlElement("DisabledBulletColor")]
        public string DisabledBulletColor { get; set; }
    }
    public class FilterSkin
    {
        /// <summary>
        /// No property in Controls has the FilterSkin type, so this skin is deserialized wherever
        /// its own property is declared, not as part of the Controls group. It has closed, opened
        /// and mouseover colours plus a label colour.
        /// </summary>
        [XmlElement("ClosedColor")]
        public string ClosedColor { get; set; }
        [XmlElement("OpenedColor")]
        public string OpenedColor { get; set; }
        [XmlElement("MouseoverColor")]
        public string MouseoverColor { get; set; }
        [XmlElement("LabelColor")]
        public string LabelColor { get; set; }
    }
}
