/*
 * Stores and looks up a message's attachment data through SettingsController, and runs every call
 * behind one static lock so that saves and lookups from different threads never overlap. Failures
 * are logged instead of thrown.
 */
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;

namespace QUAROZO.Domain.Services.Messaging;

public class AttachmentHandler
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Shared by both methods and by every caller. It is held for the whole SettingsController
    /// call.
    /// </summary>
    private static readonly object s_attachmentLock = new();


    public static void SaveAttachment(string messageId, string filename, string localFilePath, string attachmentDescriptor)
    {
        lock (s_attachmentLock)
        {
            try
            {
                SettingsController.SaveAttachment(messageId, filename, localFilePath, attachmentDescriptor);
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }
    }

    public static string GetAttachmentDescriptor(string messageId)
    {
        lock (s_attachmentLock)
        {
            try
            {
                return SettingsController.GetAttachmentDescriptor(messageId);
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                // A failed lookup returns an empty string instead of throwing.
                return string.Empty;
            }
        }
    }

}
