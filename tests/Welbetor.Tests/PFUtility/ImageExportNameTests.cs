using System;
using Welbetor.LS.PF.Utility;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The file-name check the image and movie save dialog runs on each edit of the name
    /// (ImageExportSettingViewModel raises its changes through WPF, so the check is reached here
    /// through FileUtil, as the view model calls it).
    /// </summary>
    public class ImageExportNameTests
    {
        [Fact]
        public void SaveName_WithInvalidCharOrEmpty_IsRefused()
        {
            // The name Initialize gives the dialog.
            Assert.True(FileUtil.CheckInvalidCharInFileName(DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_Movie"));

            Assert.False(FileUtil.CheckInvalidCharInFileName("well/A01"));
            // An empty or missing name is refused too.
            Assert.False(FileUtil.CheckInvalidCharInFileName(""));
            Assert.False(FileUtil.CheckInvalidCharInFileName(null));
        }
    }
}
