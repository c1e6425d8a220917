using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welbetor.LS.ICM.ImageLib.Images;
using Xunit.Sdk;

[assembly: Welbetor.Tests.MonoHostLeftovers]

namespace Welbetor.Tests
{
    /// <summary>
    /// Two things that Mono, which runs the tests here, leaves behind from one test to the next;
    /// neither happens on .NET Framework.
    /// - Its WCF opens a TransactionScope on the thread that opens a channel factory or listener
    ///   and only completes it when that closes, so the thread keeps a completed ambient
    ///   transaction and every SQLite connection opened on it later fails ("The current
    ///   TransactionScope is already complete"). Tests run on pool threads, where the services'
    ///   code also runs, so each test starts with that left-over cleared.
    /// - It has no WPF, so ImageDescription (its PixelFormat is WPF's) cannot be laid out, and a
    ///   class laid out after that with an ImageDescription field fails as well: YCVImage is laid
    ///   out before any test, whichever test runs first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    class MonoHostLeftovers : BeforeAfterTestAttribute
    {
        static readonly FieldInfo ambient;

        static MonoHostLeftovers()
        {
            RuntimeHelpers.RunClassConstructor(typeof(YCVImage).TypeHandle);
            ambient = Type.GetType("System.Transactions.Transaction, System.Transactions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")
                ?.GetField("ambient", BindingFlags.NonPublic | BindingFlags.Static);
        }

        public override void Before(MethodInfo methodUnderTest) => ambient?.SetValue(null, null);
    }
}
