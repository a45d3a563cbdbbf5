/*
 * Base class of the history entries: timestamp, direction, action and counter, plus a Jid, a name
 * and an avatar that raise PropertyChanged when set. The subclasses shown set Action in their
 * constructors.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Utilities;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace QUAROZO.Domain.Models.CallHistory;

public class VerlaufItem : INotifyPropertyChanged
{
    #region MemberVariables

    private Jid _jid;
    private string _name;
    private ImageSource _avatarImage;
    #endregion

    #region Properties

    public DateTime Timestamp { get; set; }
    public DirectionType Direction { get; set; }
    public ActionType Action { get; set; }
    public int Counter { get; set; }

    public Jid Jid
    {
        get { return _jid; }
        set
        {
            _jid = value;
            OnPropertyChanged("Jid");
        }
    }
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            OnPropertyChanged("Name");
        }
    }
    public ImageSource AvatarImage
    {
        get
        {
            return _avatarImage;
        }
        set
        {
            _avatarImage = value;
            OnPropertyChanged("AvatarImage");
        }
    }

    /// <summary>
    /// Read-only, taken from the Jid's user part, or empty when there is no Jid. It raises no event
    /// of its own when Jid changes.
    /// </summary>
    public string Number => _jid?.User ?? string.Empty;
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Unknown is what VerlaufKontaktItem reports as its last action when it has no last item.
    /// </summary>
    public enum ActionType
    {
        Chat,
        UnreadChat,
        IncomingCall,
        OutgoingCall,
        MissedCall,
        Voicemail,
        Contact,
        Unknown,
    }
}
