using Xunit;

// The program's container (VelbebexIoC.Default) and GTK are process-wide and single-threaded, so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
