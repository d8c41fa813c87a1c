/*
 * Sets up GTK once per process and provides a localizer over two small string files; a lock and a
 * flag make repeated Init calls from many test classes start GTK only once.
 */
using System.IO;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Xunit;

namespace GarraRio.Tests.Framework
{
    /// <summary>Starts GTK once (TestIsolation gives each test a synchronizer whose main thread is the test's thread).</summary>
    public static class GtkFixture
    {
        private static readonly object Sync = new object();
        private static bool _initialised;

        public static void Init()
        {
            lock (Sync)
            {
                if (!_initialised)
                {
                    // Initialised only once; the flag is set only after Init returns.
                    Gtk.Application.Init();
                    _initialised = true;
                }
            }
        }

        /// <summary>A localizer reading English and German strings from a temporary folder.</summary>
        public static Localizer TwoLanguageLocalizer()
        {
            var root = Path.Combine(Path.GetTempPath(), "garrario-fw-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "strings"));
            // The English file has both keys and the German file only Test.Samples, so the two
            // languages differ in the keys they hold.
            File.WriteAllText(Path.Combine(root, "strings", "en.txt"), "Test.Samples=Samples: {0}\nTest.Title=Title\n");
            File.WriteAllText(Path.Combine(root, "strings", "de.txt"), "Test.Samples=Abtastwerte: {0}\n");
            var localizer = new Localizer(root);
            // Registered through a factory that returns this instance, so every resolve during the
            // test gets it.
            VelbebexIoC.Default.Register<Localizer>().Factory(_ => localizer);
            return localizer;
        }
    }

    /// <summary>
    /// Test classes marked [Collection("Gtk")] share this collection, and xunit runs its tests one
    /// after another.
    /// </summary>
    [CollectionDefinition("Gtk", DisableParallelization = true)]
    public class GtkCollection
    {
    }
}
