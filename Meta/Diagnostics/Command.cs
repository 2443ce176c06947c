/*
 * Starts a child process, `cmd` by default, with standard input and output redirected and no
 * window. `GetStream` sends that process one command line and returns its whole output as an
 * in-memory reader. `Dispose` releases the `Process`, while the finalizer only marks the object
 * disposed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Meta.Diagnostics
{
	public class Command : IDisposable
	{
		private Process _process;
		private StreamWriter _writer;
		private StreamReader _reader;
		private bool disposed; 
		
		public Command()
		{
			this._process = new Process();
			this._process.StartInfo = new ProcessStartInfo("cmd");
			this._process.StartInfo.CreateNoWindow =true;
			this._process.StartInfo.RedirectStandardOutput =true;
			this._process.StartInfo.RedirectStandardInput =true;
			this._process.StartInfo.UseShellExecute =false;
			this._process.Start();
		}


		public Command(string process)
		{
			this._process = new Process();
			this._process.StartInfo = new ProcessStartInfo(process);
			this._process.StartInfo.CreateNoWindow =true;
			this._process.StartInfo.RedirectStandardOutput =true;
			this._process.StartInfo.RedirectStandardInput =true;
			this._process.StartInfo.UseShellExecute =false;
			this._process.Start();
		}

		public StreamReader GetStream(string cmd)
		{
			this._writer = this._process.StandardInput;
			this._writer.AutoFlush=true;
			this._reader  = this._process.StandardOutput;
			this._writer.WriteLine(cmd);
			// Closing standard input ends the child's input, so it can exit and `ReadToEnd` can
			// return; input stays closed for any later call.
			this._writer.Close();
			// Output is read to the end before `WaitForExit`, so the child is never left blocked
			// on a full output pipe while this thread waits.
			string output = this._reader.ReadToEnd();
			this._process.WaitForExit();
			// The text is re-encoded into a `MemoryStream` with the same encoding, so the returned
			// reader no longer depends on the process pipe.
			this._reader = new StreamReader(new MemoryStream(this._reader.CurrentEncoding.GetBytes(output)), this._reader.CurrentEncoding);
			return this._reader;
		}

		~Command() 
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing) 
		{
			if (!disposed) 
			{
				if (disposing) {
					_process.Dispose();
				} 
				disposed = true;
			}
		}
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this); 
		}

	}//end class
}//end namespace
