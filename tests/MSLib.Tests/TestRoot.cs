using System;
using System.IO;
using MSLib.MSInfo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MSLib.Tests
{
    /// <summary>
    /// Every test runs against one install root of its own, set before MSLib is used, as the
    /// services' own root is.
    /// </summary>
    public abstract class RootTest
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "mslib-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id) + "/";

        protected RootTest()
        {
            Directory.CreateDirectory(Root + "Config");
            MSInfoManager.Path = Root;
            ClientInfoManager.Path = Root;
        }

        protected static string Env(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            Assert.False(string.IsNullOrEmpty(value), name + " is not set: run the tests with the README's command");
            return value;
        }
    }
}
