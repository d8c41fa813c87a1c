/*
 * Checks the handshake between handlers that share a name and a folder. The first one to Start
 * becomes the listening instance. A later handler sees it as existing, and its Start returns false
 * and passes its arguments across, which arrive through the NewInstanceStarted event. Each test
 * uses a new temp folder, so runs never see each other's instance.
 */
using System;
using System.IO;
using System.Threading;
using Velbebex.Interfaces.Application;
using Velbebex.Interop.Common.SingleApplicationInstanceHandling;
using Xunit;

namespace GarraRio.Tests.Common
{
    public class SingleApplicationInstanceHandlerTests
    {
        [Fact]
        public void SecondLaunchHandsItsArgumentsToTheFirst()
        {
            // A new GUID folder for each test keeps left-over state from earlier or parallel runs
            // from counting as an existing instance.
            var folder = Path.Combine(Path.GetTempPath(), "GarraRioTests-" + Guid.NewGuid().ToString("N"));
            using var first = new SingleApplicationInstanceHandler("GarraRioTest", folder);
            using var second = new SingleApplicationInstanceHandler("GarraRioTest", folder);
            string[] received = null;
            using var arrived = new ManualResetEventSlim();
            first.NewInstanceStarted += (sender, e) =>
            {
                received = e.Args;
                arrived.Set();
            };

            Assert.False(first.HasExistingInstance());
            Assert.True(first.Start(new string[0]));
            Assert.True(second.HasExistingInstance());

            // The arguments hold a space and a newline, to show they arrive whole rather than
            // split or joined.
            Assert.False(second.Start(new[] { "/tmp/a file.grdata", "line\nbreak" }));
            // The event arrives asynchronously, so the test waits up to five seconds on the reset
            // event before reading what was received.
            Assert.True(arrived.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal(new[] { "/tmp/a file.grdata", "line\nbreak" }, received);
        }

        [Fact]
        public void WithNoRunningInstanceStartBecomesTheInstance()
        {
            var folder = Path.Combine(Path.GetTempPath(), "GarraRioTests-" + Guid.NewGuid().ToString("N"));
            using var handler = new SingleApplicationInstanceHandler("GarraRioTest", folder);
            Assert.False(handler.HasExistingInstance());
            Assert.True(handler.Start(new[] { "x" }));
            Assert.True(handler.IsListening);
        }
    }
}
