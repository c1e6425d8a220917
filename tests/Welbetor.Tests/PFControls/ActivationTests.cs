/*
 * Checks the licence activation pieces without the view model's window: empty or blank codes are
 * refused, a licence record survives protected saving and loading only with the same entropy, an
 * activation code packs into 16 bytes and back, and statuses sort in a fixed order. The shared
 * Entropy array ties the protect and unprotect calls together.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Welbetor.LS.PF.ControlLibrary;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The licence activation beneath ActivationSettingViewModel (which holds a WPF Window and so
    /// does not load under Mono): codes, licence records and the rules the view model applies.
    /// </summary>
    public class PFActivationTests
    {
        /// <summary>
        /// Extra bytes mixed into Protect and Unprotect; the round-trip test uses this same array
        /// both ways, while a different array makes Unprotect throw.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("test entropy");

        [Fact]
        public void Activation_WithNoLicence_IsRefused()
        {
            // No code typed: nothing to load.
            Assert.False(new CodeHolder().SetFromHifenedMrHBase64(string.Empty));
            // A blank code names no application, so it is not a code of this program.
            Assert.False(new PFActivationCode().FromBinary(new byte[16]));
            // With no licensed data, as UpdateActivationMode builds it, the dialog cannot continue.
            Assert.False(new ActivationModeViewModel { ActivationMode = EActivationSettingMode.Unlock }.CanContinueExecute());
        }

        [Fact]
        public void LicenceRecord_SavedProtected_LoadsBack()
        {
            var created = new DateTime(2020, 5, 6, 7, 8, 9);
            // LastUpdateDate is one day after CreatedDate, so a swap of the two fields on the way
            // back fails the asserts below; IsRemoved is left at its default and must still be
            // false after loading.
            var info = new LicenseInfo { CreatedDate = created, LastUpdateDate = created.AddDays(1), IsValid = true, MID = "mid", ActivationCode = "code", RemovalCode = "removal" };

            // As SaveActivationInfo writes the file and LoadLicenceInfos reads it.
            var saved = new DataProtection { UserData = info.Serialize() };
            saved.Protect(Entropy);
            string file = saved.Serialize();
            // The removal code sits in the record as plain text, so its absence from the saved
            // file shows Protect hid UserData's readable content.
            Assert.DoesNotContain("removal", file);

            // Loading reverses saving step by step: parse the file, unprotect with the same
            // entropy, then parse the record from UserData.
            var loaded = DataProtection.Deserialize(file);
            loaded.Unprotect(Entropy);
            var back = LicenseInfo.Deserialize(loaded.UserData);

            Assert.Equal(created, back.CreatedDate);
            Assert.Equal(created.AddDays(1), back.LastUpdateDate);
            Assert.True(back.IsValid);
            Assert.False(back.IsRemoved);
            Assert.Equal("code", back.ActivationCode);
            Assert.Equal("removal", back.RemovalCode);
        }

        [Fact]
        public void LicenceRecord_OtherEntropy_IsNotRead()
        {
            var saved = new DataProtection { UserData = new LicenseInfo { ActivationCode = "code" }.Serialize() };
            saved.Protect(Entropy);

            var loaded = DataProtection.Deserialize(saved.Serialize());
            // ThrowsAny also accepts a subclass of CryptographicException, so the test holds
            // whichever kind Unprotect raises on wrong entropy.
            Assert.ThrowsAny<CryptographicException>(() => loaded.Unprotect(Encoding.UTF8.GetBytes("other entropy")));
        }

        [Fact]
        public void ActivationCode_Binary_KeepsIdTermVersionAndOptions()
        {
            // Six ID bytes go in; after the round trip the first three come back as ShortMID and
            // the last three as ShortGUID.
            var code = new PFActivationCode
            {
                ID = new byte[] { 1, 2, 3, 4, 5, 6 },
                Start = new DateTime(2020, 1, 1),
                End = new DateTime(2021, 12, 31),
                Version = new Version(1, 2, 3, 4),
                EnableGate = true,
                EnableDeepImageGate = true,
            };
            byte[] bin = code.ToBinary();
            // The binary form is fixed at 16 bytes, the same length the blank-code check feeds to
            // FromBinary.
            Assert.Equal(16, bin.Length);

            var back = new PFActivationCode();
            Assert.True(back.FromBinary(bin));
            Assert.Equal(new byte[] { 1, 2, 3 }, back.ShortMID);
            Assert.Equal(new byte[] { 4, 5, 6 }, back.ShortGUID);
            Assert.Equal(code.Start, back.Start);
            Assert.Equal(code.End, back.End);
            Assert.Equal(code.Version, back.Version);
            // ApplicationCode is not set above, so the expected value is one the binary round trip
            // supplies by itself.
            Assert.Equal(2, back.ApplicationCode);
            Assert.True(back.EnableGate && back.EnableDeepImageGate);
            // Options left unset must stay false, so one enabled flag does not turn on another.
            Assert.False(back.IsUndefineTermEnabled || back.EnableDeepLearning || back.Enable3DViewer);

            // Dates are days since 2016-01-01; an earlier start cannot be written.
            code.Start = new DateTime(2015, 12, 31);
            // One day before the start of the day count would give a negative count, which
            // ToBinary rejects.
            Assert.Throws<ArgumentException>(() => code.ToBinary());
        }

        [Fact]
        public void StatusOrder_PutsLicensedFirstAndLockedLast()
        {
            var order = new[] { EActivationStatus.Locked, EActivationStatus.Expired, EActivationStatus.WillBeExpired, EActivationStatus.Licensed }
                .OrderBy(s => s, new ActivationStatusComparer()).ToArray();
            // The input runs in the reverse of the expected order, so a comparer that left items
            // in place would fail.
            Assert.Equal(new[] { EActivationStatus.Licensed, EActivationStatus.WillBeExpired, EActivationStatus.Expired, EActivationStatus.Locked }, order);
        }
    }
}
