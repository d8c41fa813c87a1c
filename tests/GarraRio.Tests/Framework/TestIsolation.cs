using System;
using System.Collections;
using System.Reactive.Concurrency;
using System.Reflection;
using GarraRio.Tests.Framework;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Xunit.Sdk;

[assembly: TestIsolation]

namespace GarraRio.Tests.Framework
{
    /// <summary>
    /// Around every test: the program's container (VelbebexIoC.Default) gets back the registrations it had
    /// before the test; the test gets its own application disposables (a shut-down disposes them), and a
    /// synchronizer whose main thread is its own thread, so that work for the main thread runs inline
    /// (xunit may run consecutive tests on different threads).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class TestIsolationAttribute : BeforeAfterTestAttribute
    {
        private static readonly FieldInfo Registrations =
            typeof(VelbebexIoC).GetField("_registrations", BindingFlags.NonPublic | BindingFlags.Instance);

        private static readonly FieldInfo Sync = typeof(VelbebexIoC).GetField("_sync", BindingFlags.NonPublic | BindingFlags.Instance);

        private IDictionary _saved;

        public override void Before(MethodInfo methodUnderTest)
        {
            var table = (IDictionary)Registrations.GetValue(VelbebexIoC.Default);
            lock (Sync.GetValue(VelbebexIoC.Default))
            {
                _saved = Copy(table);
            }

            VelbebexIoC.Default.Register<IApplicationDisposables, ApplicationDisposables>();
            VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>()
                .Factory(_ => new Synchronizer(new GLibScheduler(), ThreadPoolScheduler.Instance))
                .PreCreateInstance();
        }

        public override void After(MethodInfo methodUnderTest)
        {
            var table = (IDictionary)Registrations.GetValue(VelbebexIoC.Default);
            lock (Sync.GetValue(VelbebexIoC.Default))
            {
                table.Clear();
                foreach (DictionaryEntry entry in Copy(_saved))
                {
                    table.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>A copy of the name -> (type -> registration) tables, the inner tables copied too.</summary>
        private static IDictionary Copy(IDictionary tables)
        {
            var copy = (IDictionary)Activator.CreateInstance(tables.GetType());
            foreach (DictionaryEntry entry in tables)
            {
                copy.Add(entry.Key, Activator.CreateInstance(entry.Value.GetType(), entry.Value));
            }

            return copy;
        }
    }
}
