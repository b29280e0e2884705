using Xunit;

// The GPS tests share static settings (Devices, NmeaStream.DefaultReadTimeout): run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
