/*
 * Declares how a SIP account is connected or reconnected, and how registration and unregistration
 * results are reported back.
 */
namespace QUAROZO.Domain.Services.Sip.Interfaces
{
    #region Using directives

    using System.Threading.Tasks;

    using QUAROZO.Domain.Models.Others;

    #endregion

    public interface ISipLoginService
    {
        #region Public Methods and Operators

        Task ConnectAsync(SipAccount sipAccount);

        Task ReconnectAsync();

        /// <summary>
        /// isReregister marks a repeated registration; state and reason carry a numeric code and
        /// its text.
        /// </summary>
        void Registered(bool successful, int state, string reason,
            bool isReregister);

        void Unregistered(bool successful, int state, string reason);

        #endregion
    }
}
