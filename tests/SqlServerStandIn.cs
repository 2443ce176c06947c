using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Meta.Tests
{
    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer) built and run with mono, as the start command runs it, on a free
    /// port with a fresh data folder; the connection string "metasql" of this process points at it until Dispose.
    /// </summary>
    public class SqlServerStandIn : IDisposable
    {
        public readonly string ConnectionString;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sqlserver-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public SqlServerStandIn()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string bin = Path.Combine(dir, "bin");
            Process build = Process.Start(new ProcessStartInfo("dotnet", "build \"" + root + "/stubs/SqlServer/SqlServer.csproj\" -nologo -v q -o \"" + bin + "\"") { UseShellExecute = false });
            build.WaitForExit();
            if (build.ExitCode != 0) throw new Exception("stubs/SqlServer does not build");

            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            process = Process.Start(new ProcessStartInfo("mono", "\"" + bin + "/SqlServer.exe\" --port " + port + " --data \"" + dir + "/data\"") { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();

            ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=meta;User ID=sa;Password=sa";
            SetConnectionString(ConnectionString);
        }

        /// <summary>
        /// Mono keeps the connection strings read from the configuration file writable in memory. The web
        /// runtime (the program's cache) replaces the configuration system when first used, so it starts first.
        /// </summary>
        private static void SetConnectionString(string value)
        {
            System.Web.HttpRuntime.Cache.Get("");
            if (value != null)
                ConfigurationManager.ConnectionStrings.Add(new ConnectionStringSettings("metasql", value));
            else
                ConfigurationManager.ConnectionStrings.Remove("metasql");
        }

        public void Dispose()
        {
            SetConnectionString(null);
            process.Kill();
            process.WaitForExit();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
