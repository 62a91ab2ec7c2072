[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using System.IO;
    using Torvoza.Common.Dal;

    /// <summary>
    /// Makes one SQLite database from the shipped schema in a temporary folder, which the config
    /// file's connection string finds through |DataDirectory|. Every test that runs the library's
    /// data access or System.Web derives from it, so that the data access reads the config file
    /// before System.Web's first use replaces the test domain's configuration under Mono.
    /// </summary>
    public abstract class DatabaseTest
    {
        static DatabaseTest()
        {
            string folder = Path.Combine(Path.GetTempPath(), "kingshop-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            Commons.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
        }
    }
}
