/*
 * Exception without message or data; Chat.SetDisplayed handles it like any other failure.
 */
using System;



namespace QUAROZO.Domain.Models.Others.Exceptions
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException()
            : base()
        {

        }
    }
}
