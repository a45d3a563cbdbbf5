/*
 * Event data that holds the Jid passed at construction, which can also be replaced afterwards.
 */
using System;
using QUAROZO.Domain.Models.Messaging;

namespace WinClient.UserControls
{
    public class ShowChatEventArgs : EventArgs
	{
		public ShowChatEventArgs(Jid jid) 
		{
			Jid = jid;
		}

        public Jid Jid { get; set; }
    }
}
