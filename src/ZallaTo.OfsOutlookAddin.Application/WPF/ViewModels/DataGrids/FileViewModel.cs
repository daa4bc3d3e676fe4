/*
 * Represents one attached file as a grid row. It keeps the path and size, derives the file name
 * and a readable size text, and gives the row a new Id.
 */
using System.IO;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using Reactive.Bindings;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids
{
    class FileViewModel : ViewModelBase
    {
        public ReactivePropertySlim<string> Id { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> Path { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> Name { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<long> Size { get; } = new ReactivePropertySlim<long>();
        public ReactivePropertySlim<string> SizeDisp { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<bool> IsNotify { get; } = new ReactivePropertySlim<bool>();

        public FileViewModel(string filePath, long fileSize)
        {
            // Each instance gets a fresh GUID as its row identity.
            Id.Value = System.Guid.NewGuid().ToString();
            Path.Value = filePath;
            // Only the last path segment is kept for display; the full path stays in Path.
            Name.Value = System.IO.Path.GetFileName(filePath);
            Size.Value = fileSize;
            SizeDisp.Value = StringUtils.ToHumanReadableByteSize(fileSize);
            // Every new file row starts with the notify flag on.
            IsNotify.Value = true;
        }
    }
}
