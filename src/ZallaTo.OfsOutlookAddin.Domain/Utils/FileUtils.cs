/*
 * Gathers existence, folder and size facts for paths, then checks a batch against selection rules
 * and returns the message of the first failing rule. GetFilesInfo is lazy, so Validate, which
 * enumerates its input several times, repeats the file-system checks on each pass unless given a
 * materialized collection.
 */
using System.Collections.Generic;
using System.Linq;
using Properties = ZallaTo.OfsOutlookAddin.Domain.Properties;
using ZallaTo.OfsOutlookAddin.Domain.Models.IO;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class FileUtils
    {
        public static IEnumerable<FileInfo> GetFilesInfo(IEnumerable<string> filePaths) {
            foreach(var path in filePaths)
            {
                // File.Exists is false for directories, so a folder gets Exists false and IsFolder
                // true; Size keeps its default for folders and missing paths.
                FileInfo result = new FileInfo { 
                    Path = path, 
                    Exists = System.IO.File.Exists(path),
                    IsFolder = System.IO.Directory.Exists(path),
                };

                if (result.Exists && !result.IsFolder)
                {
                    var f = new System.IO.FileInfo(path);
                    result.Size = f.Length;
                }

                yield return result;
            }
        }

        public static bool Validate(
            this IEnumerable<FileInfo> fileInfos,
            int maxFilesCount,
            int currentSelectedFilesCount,
            out string errorText
        )
        {
            // Rules run in a fixed order: folder, missing, zero size, then count. A folder is
            // therefore reported as a folder, not as missing, and empty input passes with empty
            // text.
            long fileCount = fileInfos.LongCount();

            errorText = "";
            if (fileCount == 0) { return true; }
            if (fileInfos.Any(fi => fi.IsFolder))
            {
                errorText = Properties.Resources.FileValidationService_Validate_FolderExists;
                return false;
            }

            if (fileInfos.Any((fi) => { return !fi.Exists; }))
            {
                errorText = Properties.Resources.FileValidationService_Validate_FileNotExists;
                return false;
            }
            if (fileInfos.Any((fi) => { return fi.Size == 0; }))
            {
                errorText = Properties.Resources.FileValidationService_Validate_ZeroSizeFileExists;
                return false;
            }
            // Example: max 10 with 8 already selected; adding 3 gives 11 and fails, adding 2
            // passes.
            if (fileCount + currentSelectedFilesCount > maxFilesCount)
            {
                errorText = string.Format(Properties.Resources.FileValidationService_Validate_MaxFilesCountExceeded, maxFilesCount);
                return false;
            }
            return true;
        }

    }
}
