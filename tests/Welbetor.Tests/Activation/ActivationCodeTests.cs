using System;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.ActivationView;
using Xunit;

namespace Welbetor.Tests
{
    public class ActivationCodeTests
    {
        /// <summary>A code as another product (SS2000) would carry it.</summary>
        private class OtherProductCode : CQVActivationCode
        {
            /// <summary>
            /// Overriding the target writes another product's application code into the binary.
            /// </summary>
            protected override EApplicationCode TargetSoftware { get; set; } = EApplicationCode.SS2KSoftware;
        }

        public ActivationCodeTests()
        {
            // The running product is read from the main assembly; the test assembly names none,
            // so codes are judged as CQ1Software codes.
            Welbetor.LS.ICM.Util.VersionInfoCollecter.MainAssembly = typeof(ActivationCodeTests).Assembly;
        }

        [Fact]
        public void EndedCodeOfAnotherProduct_IsNotUsable_AndItsOptionsAreNotTaken()
        {
            var issued = new OtherProductCode
            {
                ID = new byte[] { 1, 2, 3, 4, 5, 6 },
                Start = new DateTime(2018, 1, 1),
                End = new DateTime(2019, 1, 1),
                Version = new Version(1, 2, 3, 4),
                UseOffline = true,
            };

            var read = new CQVActivationCode();
            read.FromBinary(issued.ToBinary());

            // The code ended long ago and names SS2000, not the running product, so it is not
            // usable either way.
            Assert.False(read.IsUsable());
            // UseOffline was written as true, but a code for another product does not carry its
            // options over.
            Assert.False(read.UseOffline);
            Assert.Equal((byte)EApplicationCode.SS2KSoftware, read.ApplicationCode);
            Assert.Equal(new DateTime(2019, 1, 1), read.End);
            // This depends on the clock and holds on any run after the end date.
            Assert.True(read.End < DateTime.Now);
            Assert.Equal(new Version(1, 2, 3, 4), read.Version);
            // Only the last three of the six ID bytes survive the round trip, as ShortGUID.
            Assert.Equal(new byte[] { 4, 5, 6 }, read.ShortGUID);
        }

        [Fact]
        public void CodeStartingBeforeTheDayOrigin_CannotBeWritten()
        {
            var code = new CQVActivationCode
            {
                ID = new byte[6],
                Start = new DateTime(2015, 12, 31),
                End = new DateTime(2030, 1, 1),
                Version = new Version(1, 0, 0, 0),
            };

            // The start lies before the origin the binary counts days from, so it cannot be
            // encoded and ToBinary throws instead of writing.
            Assert.Throws<ArgumentException>(() => code.ToBinary());
        }

        [Fact]
        public void Statuses_SortFromLicensedToLocked()
        {
            var statuses = new[] { EActivationStatus.Locked, EActivationStatus.Expired, EActivationStatus.Licensed, EActivationStatus.WillBeExpired };

            // The comparer orders Licensed, WillBeExpired, Expired, Locked, whatever the input
            // order.
            var sorted = statuses.OrderBy(s => s, new ActivationStatusComparer()).ToArray();

            Assert.Equal(new[] { EActivationStatus.Licensed, EActivationStatus.WillBeExpired, EActivationStatus.Expired, EActivationStatus.Locked }, sorted);
        }

        [Fact]
        public void ContinueNeedsTheDataOfTheMode()
        {
            // Each mode needs its own data: Unlock the licensed data, RemoveLicense the removal
            // data.
            var vm = new ActivationModeViewModel { HasLicensedData = true, HasRemovalData = false };

            vm.ActivationMode = EActivationSettingMode.Unlock;
            Assert.True(vm.CanContinueExecute());
            // The activation text is writable in Unlock mode but not in RemoveLicense mode.
            Assert.True(vm.IsActivationTextWritable);

            vm.ActivationMode = EActivationSettingMode.RemoveLicense;
            Assert.False(vm.CanContinueExecute());
            Assert.False(vm.IsActivationTextWritable);

            vm.ActivationMode = EActivationSettingMode.EnterApplication;
            vm.HasLicensedData = false;
            // EnterApplication also needs licensed data, so clearing it blocks continuing.
            Assert.False(vm.CanContinueExecute());
        }

        [Fact]
        public void LicenceFile_IsSavedEncrypted_WithoutItsTempPartner()
        {
            string dir = Path.Combine(Path.GetTempPath(), "act-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var info = new LicenseInfo { FilePath = Path.Combine(dir, "license.dat"), MID = "MID-0123456789" };
                Exception e = null;

                // The save goes through a temp file; copied reports that it reached the final
                // path.
                bool saved = info.SaveWithTempFile(new byte[] { 9, 8, 7 }, out bool copied, ref e);

                Assert.True(saved);
                Assert.True(copied);
                Assert.Null(e);
                // The temp partner is gone afterwards, so only license.dat remains in the folder.
                Assert.Equal(new[] { "license.dat" }, Directory.GetFiles(dir).Select(Path.GetFileName).ToArray());
                string text = File.ReadAllText(info.FilePath);
                Assert.Contains("<EncryptedData>", text);
                // The MID appears only inside the encrypted block, never as plain text.
                Assert.DoesNotContain("MID-0123456789", text);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LicenceFile_InMissingFolder_IsNotSaved()
        {
            string path = Path.Combine(Path.GetTempPath(), "act-" + Guid.NewGuid().ToString("N"), "license.dat");
            var info = new LicenseInfo { FilePath = path };
            Exception e = null;

            // The missing folder is not created, so nothing is written and both flags stay false.
            bool saved = info.SaveWithTempFile(new byte[] { 1 }, out bool copied, ref e);

            Assert.False(saved);
            Assert.False(copied);
            Assert.False(File.Exists(path));
        }
    }
}
