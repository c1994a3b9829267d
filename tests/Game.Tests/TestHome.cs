using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one scene per process: tests run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Points HOME at a fresh temporary folder before any test runs, so saves and settings stay there.</summary>
static class TestHome
{
    [ModuleInitializer]
    internal static void Init()
    {
        string home = Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("HOME", home);
    }
}
