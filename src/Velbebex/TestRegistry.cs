/*
 * Accepts diagnostic tests to add or remove; both methods have empty bodies and store nothing.
 */
namespace Velbebex {
    using System;
    internal partial class TestRegistry : ITestTracker, IDisposable {
        public event Action TestsComplete;

        public void AddTest(DiagnosticTest test) {
        }

        public void RemoveTest(DiagnosticTest test) {
        }
    }
}
