namespace ZallaTo.OfsOutlookAddin.Domain.Models.IO
{
    public class FileInfo
    {
        public string Path { get; set; }
        public bool Exists { get; set; }
        public bool IsFolder { get; set; }
        public long Size { get; set; }
    }
}
