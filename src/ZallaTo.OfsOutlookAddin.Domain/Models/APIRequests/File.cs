using System.Collections.Generic;
using System.Linq;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests
{
    public class File
    {
        public string Path { get; set; }
        public string Name => System.IO.Path.GetFileName(Path);
        public long Size { get; set; }
        public bool Notify { get; set; }
        public long ChunkCount { get; set; }

        public long GetChunkCount(long maxChunkSizeBytes)
        {
            return (Size + maxChunkSizeBytes - 1) / maxChunkSizeBytes;
        }

        public List<Chunk> CreateChunkList(int fileIndex, long maxChunkSizeBytes)
        {
            return Enumerable.Range(0, (int)GetChunkCount(maxChunkSizeBytes))
                .Select(chunkNo => new Chunk
                {
                    FileIndex = fileIndex,
                    ChunkNo = chunkNo,
                    BeginByte = chunkNo * maxChunkSizeBytes,
                    EndByte = System.Math.Min((chunkNo + 1) * maxChunkSizeBytes, Size)
                })
                .ToList();
        }
    }
}
