using System;
using QUAROZO.Domain.Models.Contacts;
using log4net;
using System.Windows;



namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// Base for entries shown in the timeline, holding direction and sent time and tracking unsaved
    /// changes.
    /// </summary>
    public class TimelineItem : ContactDataHolder
    {
        public enum FilterType
        {
            All,
            AllCalls,
            MissedCalls,
            Chats,
            Voicemail
        }

        protected bool _dirty;
        private DirectionType _direction;
        private DateTime _sentTime;

        /// <summary>
        /// Gets a value indicating whether this Message has unsaved changes. Use OnPropertyChanged to mark a message as dirty.
        /// </summary>
        public bool Dirty
        {
            // Set by every property change and never cleared in this class, so only a subclass can
            // reset it.
            get { return this._dirty; }
        }

        /// <summary>
        /// Gets or sets the Direction of this Message.
        /// </summary>
        public DirectionType Direction
        {
            get { return this._direction; }
            set
            {
                this._direction = value;

                this.OnPropertyChanged("Direction");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this Message was successfully sent to the other party.
        /// </summary>
        public bool Sent
        {
            // DateTime.MinValue means not sent, so a stored null sent time must be mapped to
            // MinValue.
            get { return this._sentTime != DateTime.MinValue; }
        }

        /// <summary>
        /// Gets or sets the DateTime on which this Message was successfully sent to the other party.
        /// </summary>
        public DateTime SentTime
        {
            get { return this._sentTime; }
            set
            {
                this._sentTime = value;

                // Sent, Error and SendState are derived from SentTime, so bindings to them are
                // refreshed here as well.
                this.OnPropertyChanged("SentTime");
                this.OnPropertyChanged("Sent");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("SendState");
            }
        }



        public TimelineItem()
            : base()
        {

        }

        /// <summary>
        /// Copies only direction and sent time; the dirty flag starts cleared on the copy.
        /// </summary>
        public TimelineItem(TimelineItem timelineItem)
        {
            this._direction = timelineItem._direction;
            this._sentTime = timelineItem._sentTime;
        }

        #region Event Handler

        /// <summary>
        /// Marks this Message as dirty after any modification.
        /// </summary>
        /// <param name="propertyName">The name of the modified Property.</param>
        public override void OnPropertyChanged(string propertyName)
        {
            // Every change notification marks the item dirty, including those fired only to
            // refresh derived values.
            this._dirty = true;

            base.OnPropertyChanged(propertyName);
        }

        #endregion
    }
}
