/*
 * Answers tag requests. It turns off caching, applies the configured charset to both request and
 * response, then branches on the "tag" parameter. "js" returns generated text with CR turned into
 * <br/> and LF dropped, and "page" wraps that text in an XHTML page with an encoded title. "img"
 * draws the text as a JPEG, "dat" streams bytes from an IPageStream, "fun" writes a JavaScript
 * call, and any other value writes the raw text. All text comes from DynamicCreater, which
 * resolves the handler class from the encrypted "key" parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Meta.Formatting;
using Meta.Generating;
using Meta.Security;
using Meta.Generating.Tags;

namespace Meta.Generating
{
	/// <summary>
	/// TagHandler 的摘要说明。
	/// </summary>
	public class TagHandler : IHttpHandler, IRequiresSessionState
	{

		#region IHttpHandler 成员

		/// <summary>
		/// Returning false means ASP.NET creates a new handler instance for each request.
		/// </summary>
		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			context.Response.Expires = 0;
			context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			context.Response.ContentEncoding = System.Text.Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
			context.Response.ContentType = "text/html";
			context.Request.ContentEncoding = System.Text.Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
			
			// Lowered for every comparison except "page", which is checked against the raw value,
			// so only the exact lowercase "page" matches.
			string tagKey = context.Request["tag"];
			if (!string.IsNullOrEmpty(tagKey))
				tagKey = tagKey.ToLower();

			if (tagKey == "js")
			{
				// For example, "a\r\nb" becomes "a<br/>b".
				context.Response.Write(DynamicCreater.Generat(context.Request).Replace("\r", "<br/>").Replace("\n", ""));
			}
			else if (context.Request["tag"] == "page")
			{
				context.Response.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" " +
				        "\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head><title>");
				context.Response.Write(HttpUtility.HtmlEncode(context.Request["title"]));
				context.Response.Write("</title><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" +
				     GeneratConfig.GetConfig().Charset + "\">");
				context.Response.Write("</head><body>");
			
				context.Response.Write(DynamicCreater.Generat(context.Request));
				context.Response.Write("</body></html>");
				// Ends the response here, so the closing tags are the last output.
				context.Response.End();
			}
			else if (tagKey == "img")
			{
				WriteImage(DynamicCreater.Generat(context.Request));
			}
			else if (tagKey == "dat")
			{
				using (Stream stream = DynamicCreater.GetPageStream(context.Request))
				{
					if (stream != null)
					{
					    // ToArray copies the whole buffer regardless of position; other streams
					    // are read from their current position by StreamToBytes.
					    if (stream.GetType() == typeof (MemoryStream))
					    {
					        context.Response.BinaryWrite(((MemoryStream) stream).ToArray());
					    }
					    else
					        context.Response.BinaryWrite(StreamToBytes(stream));
					}
				}
			}
			else if (tagKey == "fun")
			{
				string method = context.Request["fun"];
				string args = context.Request["args"];
				if (args == null)
					args = "";


				// Writes nothing unless fun is a dotted identifier. Both args and content are
				// escaped to sit inside single-quoted literals, giving method('args','content').
				if (IsScriptName(method))
				{
					context.Response.Write(method + "('"
						+ HttpUtility.JavaScriptStringEncode(args) + "','"
						+ HttpUtility.JavaScriptStringEncode(DynamicCreater.Generat(context.Request).Replace("\r", "<br/>").Replace("\n", ""))
						+ "')");
				}

			}
			else
			{
				context.Response.Write(DynamicCreater.Generat(context.Request));
			}

			context.Response.End();
		}

		private static bool IsScriptName(string name)
		{
			// Accepts identifiers made of letters, digits, "_" and "$" that do not start with a
			// digit, joined by dots: "app.show" matches, while "show()" and "1a" do not.
			return !string.IsNullOrEmpty(name)
				&& Regex.IsMatch(name, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$");
		}

		private byte[] StreamToBytes(Stream stream)
		{
		    // The buffer is sized from Length, so the stream must report its length. Afterwards
		    // the position is reset to the start.
		    byte[] bytes = new byte[stream.Length];
		    stream.Read(bytes, 0, bytes.Length);

		    // 设置当前流的位置为流的开始 
		    stream.Seek(0, SeekOrigin.Begin);
		    return bytes;
		}
		private void WriteImage(string text)
		{
			Bitmap image = null;
			Graphics graphics = null;
			// Defaults to black. A value that TypeParse counts as numeric, such as "000000", gets
			// a leading "#" so that ColorTranslator reads it as hex. An unparsable colour leaves
			// black.
			string color = MContext.GetQueryString("color");
			if (string.IsNullOrEmpty(color))
				color = "000000";
			if (TypeParse.IsNumeric(color))
				color = "#" + color;
			Color c = Color.Black;
			try
			{
				c = ColorTranslator.FromHtml(color);
			}
			catch
			{ }

			string family = MContext.GetQueryString("family");
			if (string.IsNullOrEmpty(family))
				family = "Arial";

			System.Drawing.Font font = new Font(family, MContext.GetIntFromQueryString("size", 12));

			int width = MContext.GetIntFromQueryString("w");
			int height = MContext.GetIntFromQueryString("h");

			// If w or h is missing or below 1, the text is measured on a 10x10 scratch bitmap and
			// each size is truncated and given one pixel more: 40.6 x 18.2 becomes 41 x 19.
			if (width < 1 || height < 1)
			{
				image = new Bitmap(10, 10);

				graphics = Graphics.FromImage(image);
				SizeF sf = graphics.MeasureString(text, font);

				width = (int) sf.Width + 1;
				height = (int) sf.Height + 1;
			}

			image = new Bitmap(width, height);

			graphics = Graphics.FromImage(image);

			graphics.CompositingQuality = CompositingQuality.HighQuality;
			graphics.InterpolationMode = InterpolationMode.High;
			graphics.SmoothingMode = SmoothingMode.HighQuality;

			try
			{
				graphics.Clear(Color.White);

				StringFormat drawFormat = new StringFormat();
				// The "align" integer is cast to StringAlignment (0 Near, 1 Center, 2 Far) for
				// horizontal placement; vertical placement is always centred.
				drawFormat.Alignment = (StringAlignment) MContext.GetIntFromQueryString("align", 0);

				drawFormat.LineAlignment = StringAlignment.Center;
			
				using (Brush b = new SolidBrush(c))
				{
					graphics.DrawString(text, font, b,
					                    new Rectangle(0, 0, width, height), drawFormat);
				}

				drawFormat.Dispose();

				// Clears the headers set earlier before declaring the JPEG type. Any drawing or
				// encoding error is swallowed, leaving the response without the image.
				HttpContext.Current.Response.ClearHeaders();
				HttpContext.Current.Response.ContentType = "image/jpeg";

				using (MemoryStream ms = new MemoryStream())
				{
					image.Save(ms, ImageFormat.Jpeg);

					HttpContext.Current.Response.BinaryWrite(ms.ToArray());
				}
			}
			catch
			{ }
			finally
			{
				image.Dispose();
				graphics.Dispose();
			}
		}

		#endregion
	}

}
