// Stand-in for SfTechGrp.Headsets (the headset SDK that drives the call buttons and lights of USB/DECT headsets of
// several vendors): only the members the client calls. The headset devices are not rebuilt: this stand-in finds
// no attached headset, so the client's call states go nowhere and no headset button is ever pressed.
using System.Collections.Generic;

namespace SfTechGrp.Headsets.Interfaces
{
    public delegate void HeadsetActionEventHandler(Headsets.HeadsetAction headsetAction, int pjCallId, string digits);

    /// <summary>One attached headset: shows the call state and reports its buttons.</summary>
    public interface IHeadset
    {
        event HeadsetActionEventHandler HeadsetAction;

        void SetRinging(int pjCallId, string number, string name);
        void SetConnected(int pjCallId, string number, string name);
        void SetIdle();
    }
}

namespace SfTechGrp.Headsets
{
    public class Headsets
    {
        public enum HeadsetAction
        {
            Answer,
            Decline,
            Hold,
            Redial,
            Callto,
            DTMF
        }

        /// <summary>The headsets attached to this machine.</summary>
        public static List<Interfaces.IHeadset> FindHeadsets()
        {
            return new List<Interfaces.IHeadset>();
        }
    }
}
