using System;

namespace QUAROZO.Domain.Models.IPC.Messages
{
    /// <summary>
    /// Message asking to dial Number.
    /// </summary>
    public class InviteCall
    {
        public static String ID = "InviteCall";

        /// <summary>
        /// Gets or sets Number.
        /// </summary>
        public String Number { get; set; }

        public InviteCall()
        {
        }
    }
}
