/*
 * Wraps a WaveStream so that reads restart from the beginning when the source runs out, giving
 * endless playback while EnableLooping is true. Format, length and position are passed straight
 * through to the source. Read keeps filling the requested count across rewinds. It stops early
 * only when looping is off or the source yields nothing even from position 0.
 */
using NAudio.Wave;

namespace QUAROZO.Domain.Services.Audio
{
    public class LoopStream : WaveStream
    {
        private WaveStream _sourceStream;
        public LoopStream(WaveStream sourceStream)
        {
            this._sourceStream = sourceStream;
            // Looping is on by default; setting it false lets Read return a short count at the end
            // of the source.
            this.EnableLooping = true;
        }

        public bool EnableLooping { get; set; }

        public override WaveFormat WaveFormat
        {
            get
            {
                return _sourceStream.WaveFormat;
            }
        }

        public override long Length
        {
            get { return _sourceStream.Length; }
        }

        public override long Position
        {
            get { return _sourceStream.Position; }
            set { _sourceStream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var totalBytesRead = 0;

            // Example: with count 1000 and 300 bytes left, Read returns those 300, rewinds, reads
            // 700 from the start and returns 1000.
            while (totalBytesRead < count)
            {
                var bytesRead = _sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
                if (bytesRead == 0)
                {
                    // A zero read at position 0 means the source yields nothing, and rewinding
                    // again would loop forever, so the read stops.
                    if (_sourceStream.Position == 0 || !EnableLooping)
                    {
                        // something wrong with the source stream
                        break;
                    }
                    // loop
                    _sourceStream.Position = 0;
                }
                // On a rewind bytesRead is 0, so the total is unchanged and the loop reads again
                // from the start.
                totalBytesRead += bytesRead;
            }
            return totalBytesRead;
        }
    }
}
