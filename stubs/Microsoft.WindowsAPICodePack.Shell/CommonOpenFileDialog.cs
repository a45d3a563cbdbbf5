// Stand-in for Microsoft.WindowsAPICodePack.Shell (the Windows API Code Pack shell dialogs, not served by
// NuGet): only the folder picker the call-recording settings use, handed on to the WinForms folder dialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            if (!IsFolderPicker)
                throw new NotSupportedException("Only the folder picker is available.");
            using var dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog(new NativeWindowOwner(ownerWindowHandle)) != DialogResult.OK)
                return CommonFileDialogResult.Cancel;
            FileName = dialog.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        private sealed class NativeWindowOwner : IWin32Window
        {
            public NativeWindowOwner(IntPtr handle) => Handle = handle;

            public IntPtr Handle { get; }
        }
    }
}
