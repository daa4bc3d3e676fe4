/*
 * Checks two domain rules that need no network or Outlook. File validation runs over what
 * FileUtils.GetFilesInfo reads from real temporary files, and ApplicationConfiguration picks
 * between its defaults and the user's debug values.
 */
using System;
using System.IO;
using Xunit;
using ZallaTo.OfsOutlookAddin.Domain.Properties;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    public class DomainRulesTests
    {
        [Fact]
        public void FileValidation_RefusesFoldersMissingEmptyAndTooManyFiles()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var file = Path.Combine(dir, "a.txt");
                var empty = Path.Combine(dir, "empty.txt");
                File.WriteAllText(file, "abc");
                File.WriteAllText(empty, "");
                string error;

                // By these cases, the second count adds to the files given: one file with 1 passes
                // a limit of 2, and one file with 2 fails it.
                Assert.True(FileUtils.GetFilesInfo(new[] { file }).Validate(2, 1, out error));
                // A folder among the paths fails with the folder error, even with room for more
                // files.
                Assert.False(FileUtils.GetFilesInfo(new[] { file, dir }).Validate(5, 0, out error));
                Assert.Equal(Resources.FileValidationService_Validate_FolderExists, error);
                Assert.False(FileUtils.GetFilesInfo(new[] { Path.Combine(dir, "gone") }).Validate(5, 0, out error));
                Assert.Equal(Resources.FileValidationService_Validate_FileNotExists, error);
                Assert.False(FileUtils.GetFilesInfo(new[] { empty }).Validate(5, 0, out error));
                Assert.Equal(Resources.FileValidationService_Validate_ZeroSizeFileExists, error);
                Assert.False(FileUtils.GetFilesInfo(new[] { file }).Validate(2, 2, out error));
                Assert.Equal(string.Format(Resources.FileValidationService_Validate_MaxFilesCountExceeded, 2), error);
                // The limit is formatted into the message, so the number shows up in it.
                Assert.Contains("2", error);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ApplicationConfiguration_UsesDebugValuesOnlyInDebugMode()
        {
            var ac = new ApplicationConfiguration { APIDomainDefault = "default.example.com", MaxChunkSizeBytes = 100 };
            var debug = new UserConfiguration { DebugAPIDomain = "dev.example.com", DebugMaxChunkSizeBytes = 5 };

            Assert.Equal(("default.example.com", 100L), (ac.GetAPIDomain(debug), ac.GetMaxChunkSizeBytes(debug)));
            ac.IsDebugMode = true;
            // In debug mode the user's debug domain and chunk size win over the defaults.
            Assert.Equal(("dev.example.com", 5L), (ac.GetAPIDomain(debug), ac.GetMaxChunkSizeBytes(debug)));
            // A UserConfiguration with no debug values falls back to the defaults even in debug
            // mode.
            Assert.Equal(("default.example.com", 100L), (ac.GetAPIDomain(new UserConfiguration()), ac.GetMaxChunkSizeBytes(new UserConfiguration())));
        }
    }
}
