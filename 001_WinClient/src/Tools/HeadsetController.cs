/*
 * Answers the application's headset request event by calling SetConnected on the headset wrapper
 * with -1 and two empty strings.
 */
using System;
using WinClient.Model;
using QUAROZO.Domain.Models.Others;
using PhoneCallStatus = QUAROZO.Domain.Models.Others.PhoneCallInfo.PhoneCallStatus;

namespace WinClient.Tools
{
    public class HeadsetController
    {
        private ApplicationBaseX _applicationBase;

        public HeadsetController(ApplicationBaseX applicationBase)
        {
            _applicationBase = applicationBase;
            _applicationBase.EVENTS.RequestHeadset += OnRequestHeadset;
        }

        private void OnRequestHeadset()
        {
            // Without a headset wrapper the request is silently ignored.
            if (_applicationBase.HeadsetWrapper != null)
            {
                _applicationBase.HeadsetWrapper.SetConnected(-1, String.Empty, "");
            }
        }
    }
}
