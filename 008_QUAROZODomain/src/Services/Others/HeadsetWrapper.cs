/*
 * Keeps every headset found at construction in step with one shared call state and raises a single
 * HeadsetAction for button presses from any of them. Each Set method first replaces CurrentCall
 * with a fresh PhoneCallInfo and then tells each headset in turn, so CurrentCall already holds the
 * new state while the headsets are being updated.
 */
using System.Collections.Generic;
using QUAROZO.Domain.Models.Others;
using SfTechGrp.Headsets;
using SfTechGrp.Headsets.Interfaces;
using PhoneCallStatus = QUAROZO.Domain.Models.Others.PhoneCallInfo.PhoneCallStatus;

namespace QUAROZO.Domain.Services.Others
{
    /// <summary>
    /// Shows the current call on every attached headset and passes their button presses on as
    /// HeadsetAction.
    /// </summary>
    public class HeadsetWrapper
    {
        private readonly List<IHeadset> _headsets;

        public event HeadsetActionEventHandler HeadsetAction;

        public PhoneCallInfo CurrentCall { get; private set; } = new PhoneCallInfo();

        public HeadsetWrapper()
        {
            // The list is filled once here, so later calls only ever reach the headsets found at
            // this moment.
            _headsets = Headsets.FindHeadsets();
            foreach (IHeadset headset in _headsets)
            {
                // Passes each press on with its call id and digits; with no subscriber, the
                // null-conditional drops the press.
                headset.HeadsetAction += (action, pjCallId, digits) => HeadsetAction?.Invoke(action, pjCallId, digits);
            }
        }

        public void SetRinging(int pjCallId, string number, string name)
        {
            CurrentCall = new PhoneCallInfo { CallId = pjCallId, Number = number, Name = name, Status = PhoneCallStatus.Ringing };
            _headsets.ForEach(h => h.SetRinging(pjCallId, number, name));
        }

        public void SetConnected(int pjCallId, string number, string name)
        {
            CurrentCall = new PhoneCallInfo { CallId = pjCallId, Number = number, Name = name, Status = PhoneCallStatus.Connected };
            _headsets.ForEach(h => h.SetConnected(pjCallId, number, name));
        }

        public void SetIdle()
        {
            // Resets to a default PhoneCallInfo rather than null, matching the initial value of
            // the property.
            CurrentCall = new PhoneCallInfo();
            _headsets.ForEach(h => h.SetIdle());
        }
    }
}
