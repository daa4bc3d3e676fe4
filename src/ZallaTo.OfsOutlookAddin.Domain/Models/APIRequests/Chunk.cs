using System.IO;
using System.Threading;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests
{
    public class Chunk
    {
        private long _progressUploadedBytes;

        public int FileIndex { get; set; }
        public int ChunkNo { get; set; }
        /// <summary>チャンクの先頭バイト位置</summary>
        public long BeginByte { get; set; }
        /// <summary>チャンクの終端バイト位置 (このバイトは含まない)</summary>
        public long EndByte { get; set; }

        public long GetProgressUploadedBytes()
        {
            return Interlocked.Read(ref _progressUploadedBytes);
        }

        public void SetProgressUploadedBytes(Stream stream)
        {
            Interlocked.Exchange(ref _progressUploadedBytes, stream.Position);
        }
    }
}
