/*
 * Declares how an XMPP account is connected or reconnected, how connection events reach the
 * service, and which IM feature mode applies.
 */
namespace QUAROZO.Domain.Services.Xmpp.Interfaces
{
    #region Using directives

    using System.Threading.Tasks;

    using QUAROZO.Domain.Models.Messaging;
    using static QUAROZO.Domain.Services.Messaging.ChatHandler;

    #endregion

    public interface IXmppLoginService
    {
        /// <summary>
        /// ImFeatureMode is reached through the static using of ChatHandler.
        /// </summary>
        ImFeatureMode ImFeatureMode { get; set; }

        #region Public Methods and Operators

        void Disconnected(string reason, int reasonCode);

        void ConnectionFailed(string reason);

        void Connected(string jid);

        Task ConnectAsync(XmppAccount xmppAccount);

        Task ReConnectAsync();

        #endregion
    }
}
