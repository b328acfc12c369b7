// The parts share process-wide state (Mono's certificate stores, KeyAccess.sPIN, ServicePointManager): test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
