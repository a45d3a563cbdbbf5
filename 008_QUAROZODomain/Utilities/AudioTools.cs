using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace QUAROZO.Utilities
{
    public static class AudioTools
    {
        private const uint SND_SYNC = 0x0000;
        private const uint SND_NODEFAULT = 0x0002;
        private const uint SND_FILENAME = 0x00020000;

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern bool PlaySound(string pszSound, IntPtr hmod, uint fdwSound);

        /// <summary>
        /// Plays a .wav file on the default output device; the task ends when playing has ended. It
        /// gives false when the file could not be played.
        /// </summary>
        public static Task<bool> PlayWavAsync(string fileName)
        {
            return Task.Run(() => PlaySound(fileName, IntPtr.Zero, SND_SYNC | SND_NODEFAULT | SND_FILENAME));
        }
    }
}
