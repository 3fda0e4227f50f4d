using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EFT_Proj.Tests
{
    // Each test of a class deriving from this starts on a fresh database made from src/App_Data/eft.sql.
    public class Database
    {
        public Database()
        {
            var dir = Path.Combine(Path.GetTempPath(), "eft-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var sh = Process.Start(new ProcessStartInfo("sh", "-c \"sqlite3 -bail eft.db < '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eft.sql") + "'\"")
                { WorkingDirectory = dir, UseShellExecute = false });
            sh.WaitForExit();
            Assert.Equal(0, sh.ExitCode);
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
        }
    }
}
