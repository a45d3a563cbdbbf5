/*
 * Exception that ConnectAsync throws when no Graph client is available; Init, OpenSettings and the
 * options dialog catch it.
 */
using System;

namespace MicrosoftCloudPhoneBookConnector
{
    class ConnectionFailedException : Exception
    {
        public ConnectionFailedException()
        {
        }

        public ConnectionFailedException(string message)
            : base(message)
        {
        }

        public ConnectionFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
