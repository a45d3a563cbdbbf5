/*
 * Event data that holds one Kontakt, passed in at construction, as the other party.
 */
using System;
using QUAROZO.Domain.Models.Messaging;

namespace WinClient.UserControls
{
	public class ChatMessageEventArgs : EventArgs
	{
		public ChatMessageEventArgs(Kontakt otherParty)
		{
			OtherParty = otherParty;
		}

        public Kontakt OtherParty { get; set; }
    }
}
