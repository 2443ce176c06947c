using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Meta.Tests
{
    /// <summary>
    /// A stand-in of stubs/ built with dotnet and run with mono on a free port of this machine (its other arguments may
    /// name its folder as {0}) until Dispose; it has started once it has written its first line.
    /// </summary>
    public class StandInProcess : IDisposable
    {
        public readonly int Port;
        private readonly string dir;
        protected readonly Process Process;

        public StandInProcess(string name, string args)
        {
            dir = Path.Combine(Path.GetTempPath(), name.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N"));
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            Process build = Process.Start(new ProcessStartInfo("dotnet", "build \"" + root + "/stubs/" + name + "/" + name + ".csproj\" -nologo -v q -o \"" + dir + "/bin\"") { UseShellExecute = false });
            build.WaitForExit();
            if (build.ExitCode != 0) throw new Exception("stubs/" + name + " does not build");
            for (int attempt = 1; ; attempt++)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                Process = Process.Start(new ProcessStartInfo("mono", "\"" + dir + "/bin/" + name + ".exe\" --port " + Port + " " + string.Format(args, dir)) { UseShellExecute = false, RedirectStandardOutput = true });
                // Another socket can take the free port before the stand-in listens on it: the stand-in then ends unstarted.
                if (Process.StandardOutput.ReadLine() != null) break;
                if (attempt == 5) throw new Exception("stubs/" + name + " does not start");
            }
        }

        public virtual void Dispose()
        {
            Process.Kill();
            Process.WaitForExit();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer), as the start command runs it, with a fresh data folder; the
    /// connection string "metasql" of this process points at it until Dispose.
    /// </summary>
    public class SqlServerStandIn : StandInProcess
    {
        public readonly string ConnectionString;

        public SqlServerStandIn() : base("SqlServer", "--data \"{0}/data\"")
        {
            ConnectionString = "Data Source=127.0.0.1," + Port + ";Initial Catalog=meta;User ID=sa;Password=sa";
            SetConnectionString(ConnectionString);
        }

        /// <summary>
        /// Mono keeps the connection strings read from the configuration file writable in memory. The web
        /// runtime (the program's cache) replaces the configuration system when first used, so it starts first.
        /// </summary>
        private static void SetConnectionString(string value)
        {
            System.Web.HttpRuntime.Cache.Get("");
            // A fixture that failed after its stand-in started leaves its connection string: it is replaced.
            ConfigurationManager.ConnectionStrings.Remove("metasql");
            if (value != null)
                ConfigurationManager.ConnectionStrings.Add(new ConnectionStringSettings("metasql", value));
        }

        public override void Dispose()
        {
            SetConnectionString(null);
            base.Dispose();
        }
    }
}
