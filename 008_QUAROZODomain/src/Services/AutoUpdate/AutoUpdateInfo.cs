/*
 * Immutable record describing an available client update: its version, download location,
 * pre-release flag and release notes.
 */
namespace QUAROZO.Domain.Services.AutoUpdate
{
    public record AutoUpdateInfo (
        string ClientVersion,
        string DownloadPath,
        bool PreRelease,
        string ReleaseNotesFormat,
        string ReleaseNotes,
        string ReleaseNotesUrl
    );
}
