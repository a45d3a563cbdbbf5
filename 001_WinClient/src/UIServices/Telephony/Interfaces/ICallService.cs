/*
 * Disposable service that places a call to a number, optionally with a caller id and call data.
 */
using QUAROZO.Domain.Models.Datev;
using Datev.Cti.Buddylib;
using System;
using System.Threading.Tasks;

namespace WinClient.UIServices.Telephony.Interfaces
{
    public interface ICallService : IDisposable
    {
        Task<int> MakeCallAsync(string number, string callerId = "", CallData datevCallData = null);
    }
}
