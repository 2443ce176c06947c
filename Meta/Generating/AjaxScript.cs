/*
 * Collects Script entries for a page and writes them out as one inline script block through the
 * template. Add keeps at most one script per method name, ignoring case. It names each unnamed
 * script "__Startup_0", "__Startup_1" and so on. Register then writes every script's function and,
 * after all of them, calls the functions of scripts marked Startup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Generating.Tags;

namespace Meta.Generating
{
	public class AjaxScript :IDisposable
	{
		List<Script> tracks = new List<Script>();

		public AjaxScript()
		{

		}
		/// <summary>
		/// Counter for generated names; it advances only when an unnamed script is added.
		/// </summary>
		int index = 0;

		public void Add(Script track)
		{
			if (string.IsNullOrEmpty(track.Method))
			{
				track.Method = "__Startup_" + index.ToString();
				index++;
				tracks.Add(track);
				return;
			}

			foreach (Script t in tracks)
			{
				// Later scripts with an already used name are dropped silently, so the first one
				// added wins.
				if (t.Method.ToLower() == track.Method.ToLower())
					return;
			}
				
			tracks.Add(track);
		}

		public void Register(Template template)
		{
			// With no scripts, neither the ajax include nor the script block is registered.
			if (tracks.Count == 0)
				return;

			template.Script.RegisterAjaxScriptInclude();

			StringBuilder sb=new StringBuilder();
			sb.AppendLine("<script type='text/javascript'>");

			string startscript="";
			foreach (Script t in tracks)
			{
				string s = t.Register();
				if (!string.IsNullOrEmpty(s))
				{
					sb.AppendLine(s);
		

					// Startup calls are gathered only for scripts whose Register produced output.
					if (t.Startup)
					{
						startscript += t.GetFunction() + ";\r\n";
					}
				}
	
			}
			sb.AppendLine(startscript);
			sb.AppendLine("</script>");
			template.Script.RegisterScript("____track", sb.ToString());
		}

		#region IDisposable 成员

		public void Dispose()
		{
			if (tracks != null)
			{
				tracks.Clear();
				tracks = null;
			}
		}

		#endregion
	}
}
