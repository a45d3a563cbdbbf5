/*
 * Exposes a COM-visible object that receives dial, drop and call-data requests through the CTI
 * control and history interfaces. Each request is forwarded to the controller given to the
 * constructor.
 */
using Datev.Cti.Buddylib;
using System;
using System.Runtime.InteropServices;

namespace QUAROZO.Domain.Services.Datev
{
    [ClassInterface(ClassInterfaceType.None), Guid("D8CA0C15-8585-494A-93DF-07D706629793"), ProgId("TeamSIP.BuddyAdapter"), ComVisible(true)]
    class BuddyAdapter : IDatevCtiControl, IDatevCtiHistory, IDisposable
    {
        private DatevController _datevController;

        public BuddyAdapter(DatevController datevController)
        {
            _datevController = datevController;
        }

        public void Dial(object pCallData)
        {
            // COM passes the argument as a plain object. The as-cast yields null when it does not
            // implement the call-data interface, and that null is forwarded unchanged.
            var callData = pCallData as IDatevCtiData;
            _datevController.OnDial(callData);
        }

        public void Drop(object pCallData)
        {
            var callData = pCallData as IDatevCtiData;
            _datevController.OnDrop(callData);
        }

        public void GetCallData(object pCallData)
        {
            var callData = pCallData as IDatevCtiData;
            _datevController.OnGetCallData(callData);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After disposal the controller reference is gone, so a later Dial, Drop or
                // GetCallData call throws NullReferenceException.
                _datevController = null;
            }
        }
    }
}
