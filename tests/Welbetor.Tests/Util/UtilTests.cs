using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Welbetor.LS.ICM;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Load refuses types without [Serializable], as XmlLoadRefusesTypeWithoutSerializableAttribute
    /// shows.
    /// </summary>
    [Serializable]
    public class UtilSample
    {
        public string Name { get; set; }
        public int Count { get; set; }

        public static UtilSample Load(string path) => XMLUtil.Load<UtilSample>(path);
        /// <summary>
        /// The "default" asserts in ReadAndCreateDefaultFile's test match this Name.
        /// </summary>
        public static UtilSample GenDefault() => new UtilSample { Name = "default", Count = 1 };
        public void Save(string path) => XMLUtil.SerializeXML(path, this, "s", "urn:sample");
    }

    public class UtilNotSerializable
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Each test gets a fresh folder under the temp path, deleted with its contents afterwards.
    /// </summary>
    public class UtilTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "util-tests-" + Guid.NewGuid().ToString("N"));

        public UtilTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void XmlSerializedObjectLoadsBack()
        {
            var path = Path.Combine(dir, "sample.xml");
            new UtilSample { Name = "abc", Count = 7 }.Save(path);

            var loaded = XMLUtil.Load<UtilSample>(path);

            Assert.Equal("abc", loaded.Name);
            Assert.Equal(7, loaded.Count);
        }

        [Fact]
        public void XmlLoadRefusesTypeWithoutSerializableAttribute()
        {
            var path = Path.Combine(dir, "plain.xml");
            // Serializing works without the attribute; only Load checks for it.
            XMLUtil.SerializeXML(path, new UtilNotSerializable { Name = "x" }, "s", "urn:sample");

            Assert.Throws<ArgumentException>(() => XMLUtil.Load<UtilNotSerializable>(path));
        }

        [Fact]
        public void SchemaElementSavedIntoNewFolderLoadsBack()
        {
            // The "sub" folder does not exist yet, so Save has to create it.
            var path = Path.Combine(dir, "sub", "setting.xml");
            ICMSchemaUtil.Save(path, new XElement(ICMSchemaUtil.NS + "Setting", new XElement(ICMSchemaUtil.NS + "Value", "42")));

            var root = ICMSchemaUtil.Load(path);

            Assert.Equal("42", root.Element(ICMSchemaUtil.NS + "Value").Value);
            // The root must declare the default namespace under its prefix.
            Assert.Equal(ICMSchemaUtil.Default_Namespace, root.GetNamespaceOfPrefix(ICMSchemaUtil.Default_Namespace_Prefix).NamespaceName);
        }

        [Fact]
        public void SchemaLoadReportsMissingAndBrokenFiles()
        {
            Assert.Throws<FileNotFoundException>(() => ICMSchemaUtil.Load(Path.Combine(dir, "none.xml")));

            var broken = Path.Combine(dir, "broken.xml");
            File.WriteAllText(broken, "<a><b></a>");
            // Malformed XML comes out as FileLoadException. The message names the file, and the
            // parse error is kept as InnerException.
            var e = Assert.Throws<FileLoadException>(() => ICMSchemaUtil.Load(broken));
            Assert.Contains(broken, e.Message);
            Assert.NotNull(e.InnerException);
        }

        [Fact]
        public void ReadAndCreateDefaultFileCreatesDefaultThenReadsFileAndFallsBackWhenBroken()
        {
            var path = Path.Combine(dir, "default.xml");

            // There is no file yet, so the default is returned and also written out.
            var created = ICMSchemaUtil.ReadAndCreateDefaultFile<UtilSample>(path, true);
            Assert.Equal("default", created.Name);
            Assert.True(File.Exists(path));

            new UtilSample { Name = "saved", Count = 3 }.Save(path);
            Assert.Equal("saved", ICMSchemaUtil.ReadAndCreateDefaultFile<UtilSample>(path, true).Name);

            File.WriteAllText(path, "not xml");
            // A broken file yields the default but is left as it was rather than overwritten.
            Assert.Equal("default", ICMSchemaUtil.ReadAndCreateDefaultFile<UtilSample>(path, true).Name);
            Assert.Equal("not xml", File.ReadAllText(path));
        }

        [Fact]
        public void SchemaValidationThrowsFirstErrorAndMissingSchemaGivesNull()
        {
            var xsd = Path.Combine(dir, "s.xsd");
            File.WriteAllText(xsd,
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:s' xmlns='urn:s' elementFormDefault='qualified'>" +
                "<xs:element name='N' type='xs:int'/></xs:schema>");
            var set = XMLUtil.GetXmlSchemaSet(xsd, "urn:s");
            XNamespace ns = "urn:s";

            XMLUtil.Validate(new XDocument(new XElement(ns + "N", "5")), set);
            // "five" is not an xs:int, so Validate has to throw.
            Assert.ThrowsAny<Exception>(() => XMLUtil.Validate(new XDocument(new XElement(ns + "N", "five")), set));
            // A missing .xsd gives null rather than an exception.
            Assert.Null(XMLUtil.GetXmlSchemaSet(Path.Combine(dir, "none.xsd"), "urn:s"));
        }

        [Fact]
        public void PasswordEncryptedStringDecryptsOnlyWithSamePassword()
        {
            var enc = PasswordEncording.EncryptString("secret text", "pw1");

            Assert.NotEqual("secret text", enc);
            Assert.Equal("secret text", PasswordEncording.DecryptString(enc, "pw1"));
            string other = null;
            // A wrong password may throw or return other text. Either way the original must not
            // come back.
            try { other = PasswordEncording.DecryptString(enc, "pw2"); } catch (CryptographicException) { }
            Assert.NotEqual("secret text", other);
        }

        [Fact]
        public void RegressionAndFunctionsPassThroughTheirEndPoints()
        {
            // The points lie on y = 2x + 1. Item1 is the slope 2 and Item2 the intercept 1.
            var ab = LinearRegression.CalcSlopeAndIntercept(new double[] { 0, 1, 2, 3 }, new double[] { 1, 3, 5, 7 });
            Assert.Equal(2.0, ab.Item1, 9);
            Assert.Equal(1.0, ab.Item2, 9);

            // Each function maps x from 10..20 onto y from 100..300. CalcX must undo CalcY at the
            // midpoint 15.
            IFunction[] functions = { new LinerFunction(10, 20, 100, 300), new PowerFunction(10, 20, 100, 300), new SquareFunction(10, 20, 100, 300) };
            foreach (var f in functions)
            {
                Assert.Equal(100, f.CalcY(10), 6);
                Assert.Equal(300, f.CalcY(20), 6);
                Assert.Equal(15, f.CalcX(f.CalcY(15)), 6);
            }
        }

        [Fact]
        public void LinerFunctionFollowsChangedEndPointsAndFallsBackToXMinWhenNotRising()
        {
            var f = new LinerFunction(0, 10, 0, 10);
            // Raising YMax recomputes the slope: (20 - 0) / (10 - 0) = 2, so CalcY(5) = 10.
            f.YMax = 20;
            Assert.Equal(2.0, f.Slope, 9);
            Assert.Equal(10, f.CalcY(5), 9);

            // Y falls from 10 to 0, so CalcX returns XMin, 3, instead of inverting.
            var falling = new LinerFunction(3, 10, 10, 0);
            Assert.Equal(3, falling.CalcX(5));
        }

        [Fact]
        public void IdGeneratorHandsOutConsecutiveIdsAndReservesBlocks()
        {
            var gen = new IDGenerator();
            Assert.Equal(1, gen.Create());
            // Create(5) returns 2 and reserves 2 to 6, so the next id is 7.
            Assert.Equal(2, gen.Create(5));
            Assert.Equal(7, gen.Create());

            // Reset sets the next id itself, so 100 is handed out next, not 101.
            gen.Reset(100);
            Assert.Equal(100, gen.NextID);
            Assert.Equal(100, gen.Create());
        }

        [Fact]
        public void SiValueScalesToPrefix()
        {
            // The decimal separator follows the current culture. The invariant culture pins ".",
            // and the old culture is restored in finally.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // 2500 becomes 2.5 with "k", and 12 needs no prefix.
                Assert.Equal(Tuple.Create("2.5", "k"), SIValue.GetFormedText(2500));
                Assert.Equal(Tuple.Create("5", "m"), SIValue.GetFormedText(0.005));
                Assert.Equal(Tuple.Create("12", ""), SIValue.GetFormedText(12));
                Assert.Equal(Tuple.Create("0", ""), SIValue.GetFormedText(0));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FileNameIsCleanedAndCutToByteLengthWithoutSplittingSurrogates()
        {
            // true means the name is usable. "/" and the empty name both fail.
            Assert.False(FileUtil.CheckInvalidCharInFileName("a/b"));
            Assert.True(FileUtil.CheckInvalidCharInFileName("ab"));
            Assert.False(FileUtil.CheckInvalidCharInFileName(""));

            Assert.Equal("ab", FileUtil.RemoveInvalidCharAndCheckLength("a/b"));
            // 7 is a byte limit. These kana take three bytes each, as in UTF-8, so two fit in 6
            // and a third would make 9.
            Assert.Equal("\u3042\u3044", FileUtil.RemoveInvalidCharAndCheckLength("\u3042\u3044\u3046", 7));
            // "a" plus a four-byte surrogate pair makes 5 bytes. With a limit of 3, the pair is
            // dropped whole and never split.
            Assert.Equal("a", FileUtil.RemoveInvalidCharAndCheckLength("a\uD840\uDC0B", 3));
        }

        [Fact]
        public async Task QueueRunsTasksAndReportsCancelAndFault()
        {
            using (var q = new PCQueue(1))
            {
                var ran = false;
                await q.EnqueueTask(() => ran = true);
                Assert.True(ran);

                var cts = new CancellationTokenSource();
                cts.Cancel();
                // A token cancelled before enqueueing ends the task as cancelled. ThrowsAny also
                // accepts TaskCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => q.EnqueueTask(() => { }, cts.Token));
                // The action's own exception surfaces through the awaited task.
                await Assert.ThrowsAsync<InvalidOperationException>(() => q.EnqueueTask(() => throw new InvalidOperationException()));
            }
        }

        [Fact]
        public async Task QueueWithHeldWorkersWaitsUntilReleased()
        {
            // With 0 as the second argument, the workers stay held until ForceAllEventTrue
            // releases them.
            using (var q = new PCQueue(1, 0))
            {
                var task = q.EnqueueTask(() => { });
                // The task must still be unfinished after 200 ms.
                Assert.NotSame(task, await Task.WhenAny(task, Task.Delay(200)));

                q.ForceAllEventTrue();
                Assert.Same(task, await Task.WhenAny(task, Task.Delay(5000)));
            }
        }
    }
}
