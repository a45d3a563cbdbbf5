/*
 * Static helpers for the DATEV link: detect whether the DATEV telephony type library is registered
 * and loadable, fill a CallData from a phone Call, map call states and history statuses onto DATEV
 * enums, and decide on automatic DATEV actions. DatevController calls IsDatevTelefonieInstalled
 * once in its constructor; if it returns false, the controller does nothing further. Within this
 * class, only BuildDatevCallData uses TranslateCallState. DatevController.UpdateCallhistory calls
 * TranslateCallHistoryItemStatus and casts the result to long.
 */
using Datev.Cti.Buddylib;
using QUAROZO.Domain.Models.Phone;
using Microsoft.Win32;
using QUAROZO.Utilities;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QUAROZO.Domain.Services.Datev;

public class DatevHelper
{
    private static readonly Logging.LoggerService log = Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public static readonly string DATASOURCE_ADRESSATEN = "DATEV_Adressaten";
    public static readonly string DATASOURCE_INSTITUTIONEN = "DATEV_Institutionen";

    /// <summary>
    /// Passed to LoadTypeLibEx; RegKind_None loads the library without changing its registration.
    /// </summary>
    public enum RegKind
    {
        RegKind_Default = 0,
        RegKind_Register = 1,
        RegKind_None = 2
    }

    /// <summary>
    /// Filled by Marshal.PtrToStructure from the pointer that GetLibAttr returns; only the two
    /// version fields are read, and only for logging.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct TLibAttr
    {
        public Guid guid;
        public UInt16 lcid;
        public UInt16 syskind;
        public UInt16 majorVerNum;
        public UInt16 minorVerNum;
        public UInt16 wLibFlags;
    };

    /// <summary>
    /// With PreserveSig false, a failing HRESULT becomes an exception, which
    /// IsDatevTelefonieInstalled catches and turns into false.
    /// </summary>
    [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
    public static extern void LoadTypeLibEx(string typelib, RegKind regKind, [MarshalAs(UnmanagedType.Interface)] out object pptlib);

    public static bool IsDatevTelefonieInstalled()
    {
        try
        {
            string foundPath = string.Empty;

            // GUID is verified.
            using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"TypeLib\{7B4140CC-B0A3-4766-A412-AC7BB5EE85B1}\1.0\0\win32"))
            {
                if (key != null)
                {
                    // The key's unnamed default value holds the path of the type library file.
                    foundPath = (string)(RegistryUtils.ReadValue(key, string.Empty) ?? string.Empty);
                }
            }

            if (string.IsNullOrEmpty(foundPath))
            {
                log.Debug($"DATEV buddy library not found for GUID 7B4140CC-B0A3-4766-A412-AC7BB5EE85B1");
                return false;
            }

            // Loading the file checks that the registered path points to a readable type library,
            // not merely that the key exists.
            LoadTypeLibEx(foundPath, RegKind.RegKind_None, out var instance);

            var library = (System.Runtime.InteropServices.ComTypes.ITypeLib)instance;

            library.GetLibAttr(out IntPtr typeRef);

            var type = Marshal.PtrToStructure(typeRef, typeof(TLibAttr));

            if (type != null)
            {
                TLibAttr typedef = (TLibAttr)type;

                log.Debug(
                    $"DATEV buddy library found with following version: {typedef.majorVerNum}.{typedef.minorVerNum}");
                // The attribute pointer is released before the library object that owns it.
                library?.ReleaseTLibAttr(typeRef);
                Marshal.ReleaseComObject(instance);
                return true;
            }

            Marshal.ReleaseComObject(instance);
        }
        catch (Exception ex)
        {
            // Any failure in the lookup or load ends up here, and the method then returns false.
            Console.WriteLine("Error loading type library: " + ex.Message);
        }

        log.Debug($"DATEV buddy library not found");
        return false;
    }

    public static CallData BuildDatevCallData(Call call)
    {
        // When the call already has CallData, that same object is modified and returned, so the
        // changes also show on call.DatevCallData; otherwise the new object is not attached to the
        // call.
        CallData callData = call.DatevCallData;

        if (callData == null)
        {
            callData = new CallData();
        }

        // Begin and CallState are always overwritten; the other fields are only filled when blank,
        // so an existing CallID, direction or contact is kept.
        callData.Begin = call.StartTime;

        if (string.IsNullOrWhiteSpace(callData.CalledNumber))
        {
            callData.CalledNumber = call.Number;
        }

        if (string.IsNullOrWhiteSpace(callData.CallID))
        {
            callData.CallID = Guid.NewGuid().ToString();
        }

        callData.CallState = TranslateCallState(call.CallState);

        if (callData.Direction == ENUM_DIRECTION.CTI_ENUM_INIT)
        {
            callData.Direction = call.CallDirection == Services.Phone.Telephony.CallDirectionType.Incoming
                ? ENUM_DIRECTION.CTI_Eingehend
                : ENUM_DIRECTION.CTI_Ausgehend;
        }

        if (string.IsNullOrWhiteSpace(callData.Note))
        {
            callData.Note = string.Empty;
        }


        // Only the first match supplies contact fields, and only the fields that are still blank.
        var list = Services.Contacts.ContactRepository.Instance().FindDatevAdressat(call.Number);

        if (list != null)
        {
            if (string.IsNullOrWhiteSpace(callData.AdressatenId))
            {
                callData.AdressatenId = list[0].DatevAdressatId;
            }

            if (string.IsNullOrWhiteSpace(callData.Adressatenname))
            {
                callData.Adressatenname = list[0].DatevAdressatName;
            }

            if (string.IsNullOrWhiteSpace(callData.DataSource))
            {
                callData.DataSource = list[0].DatevDataSource;
            }
        }

        return callData;
    }

    /// <summary>
    /// For example, Hold maps to CTI_TELEPHONIELAEUFT and Alerting to CTI_TELEPHONIESTART; any
    /// state not listed maps to CTI_TELEPHONIEEND.
    /// </summary>
    private static ENUM_CALLSTATE TranslateCallState(Models.Phone.CallStateType callState)
    {
        switch (callState)
        {
            case Models.Phone.CallStateType.Ringing:
            case Models.Phone.CallStateType.Alerting:
                return ENUM_CALLSTATE.CTI_TELEPHONIESTART;
            case Models.Phone.CallStateType.Busy:
            case Models.Phone.CallStateType.Transfer:
            case Models.Phone.CallStateType.Hold:
            case Models.Phone.CallStateType.TransferRequestTarget:
            case Models.Phone.CallStateType.Congestion:
                return ENUM_CALLSTATE.CTI_TELEPHONIELAEUFT;
            default:
                return ENUM_CALLSTATE.CTI_TELEPHONIEEND;
        }
    }

    /// <summary>
    /// Example: with autoCommit true and autoCommitOnlyAdressaten true, a null call or one without
    /// AdressatenId gives false; with autoCommit false the result is always false.
    /// </summary>
    public static bool DecideForAutoDatevAction(bool autoCommit, bool autoCommitOnlyAdressaten, Call? call)
    {
        if (autoCommit)
        {
            return autoCommitOnlyAdressaten ? !string.IsNullOrEmpty(call?.DatevCallData?.AdressatenId) : true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Missed gives the enum's default value; every other status gives CTI_TELEPHONIEEND.
    /// </summary>
    public static ENUM_CALLSTATE TranslateCallHistoryItemStatus(Models.Others.CallStatusType callStatus)
    {
        switch (callStatus)
        {
            case Models.Others.CallStatusType.Outgoing:
            case Models.Others.CallStatusType.Incoming:
                return ENUM_CALLSTATE.CTI_TELEPHONIEEND;
            case Models.Others.CallStatusType.Missed:
                return default(ENUM_CALLSTATE);
            default:
                return ENUM_CALLSTATE.CTI_TELEPHONIEEND;
        }
    }

    /// <summary>
    /// Sets only times, direction and number; End is SentTime plus Dauer seconds, so 10:00:00 with
    /// Dauer 90 gives 10:01:30. CallID stays unset.
    /// </summary>
    public static CallData TranslateCallHistoryItemToDatevCallData(Models.CallHistory.CallHistoryItem item)
    {
        return new CallData()
        {
            Begin = item.SentTime,
            End = item.SentTime.AddSeconds(item.Dauer),
            Direction = item.Direction == Models.Others.DirectionType.In ? ENUM_DIRECTION.CTI_Eingehend : ENUM_DIRECTION.CTI_Ausgehend,
            CalledNumber = item.Number
        };
    }
}
