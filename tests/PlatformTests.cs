using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Meta.Platform;
using Meta.Platform.ComponentModel;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Runs alone: the stand-in's connection string "metasql" is process-wide.
    /// </summary>
    [CollectionDefinition("PatchDatabase", DisableParallelization = true)]
    public class PatchDatabase
    {
    }

    [Collection("PatchDatabase")]
    public class PlatformTests
    {
        [Fact]
        public void PatchIsUnpackedItsSqlScriptRunAndItsFilesRemoved()
        {
            string code = "p" + Guid.NewGuid().ToString("N");
            string src = Path.Combine(Path.GetTempPath(), code);
            Directory.CreateDirectory(Path.Combine(src, "sql"));
            File.WriteAllText(Path.Combine(src, "update.xml"), "<root><SqlFile>sql/update_{0}.sql</SqlFile></root>");
            // {0} is the database type; statements are split at GO lines; {prefix} is the table prefix.
            File.WriteAllText(Path.Combine(src, "sql", "update_SqlServer.sql"),
                "create table {prefix}patched (id int)\r\ngo\r\ninsert into {prefix}patched values (7)\r\ninsert into {prefix}patched values (8)\r\n");
            // The installer's folder: the site root (with its closing slash in the web host) + "update".
            string update = AppDomain.CurrentDomain.BaseDirectory + "update";
            Directory.CreateDirectory(update);
            new FastZip().CreateZip(Path.Combine(update, code + ".zip"), src, true, null);
            Directory.Delete(src, true);

            Patch patch = new Patch { Code = code };
            using (SqlServerStandIn server = new SqlServerStandIn())
            {
                // As the install control's callbacks do: unpack, then a new installer reads update.xml and updates.
                new PatchInstaller(patch).UnCompress();
                PatchInstaller installer = new PatchInstaller(patch);
                List<string> progress = new List<string>();
                installer.UpdateProgressChanged += (percent, message) => progress.Add(message);
                installer.Update();

                using (SqlConnection conn = new SqlConnection(server.ConnectionString))
                {
                    conn.Open();
                    Assert.Equal(15, Convert.ToInt32(new SqlCommand("select sum(id) from meta_patched", conn).ExecuteScalar()));
                }
                Assert.Equal(PatchInstaller.UpdateCompleted, progress[progress.Count - 1]);
                Assert.False(Directory.Exists(Path.Combine(update, code)));
                Assert.False(File.Exists(Path.Combine(update, code + ".zip")));
            }
        }
    }
}
