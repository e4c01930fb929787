// The tests run one at a time. Many of them compile QuickScript, which creates, calls into and
// unloads script application domains (001 ScriptImports); under Mono, doing that from several
// test threads at once now and then crashed the runtime (SIGSEGV in a cross-domain unmarshal),
// hung two tests creating domains together, or let a parser enumerate a dynamic assembly
// another thread was still emitting.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
