/*
 * Calls a remote HTTP API. `Invoke` signs the `ApiArgs` with the server name, API key and shared
 * secret through `ApiArgs.Sign`, posts `args.PostData()` as a form-encoded body to `Url`, and
 * returns the response text. The generic `Invoke` then XML-deserializes that text into `T` with a
 * serializer from `SerializationHelper`. `GetResponse` is static, uses a 20-second timeout, and
 * decodes the body with the response charset, or `Encoding.Default` when none is given.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Net;

namespace Meta
{
	public class RemoteHelper
	{
		private string apikey; 
		private string secret;
		private string url;

		public RemoteHelper(string key, string secret, string url)
		{
			apikey=key;
			this.secret=secret;
			this.url=url;
		}

		internal string SharedSecret
		{
			get{ return secret; }
			set{ secret = value; }
		}

		internal string ApiKey
		{get{ return apikey; }}

		internal string Url
		{
			get{ return url; }
			set{ url=value; }
		}
		
		public T Invoke<T>(string server,ApiArgs args)
		{
			ApiArgs.Sign(args,server, apikey, secret);
			// The decoded response text is turned back into UTF-8 bytes so the `XmlSerializer` can
			// read it from a stream.
			byte[] buffer =Encoding.UTF8.GetBytes(GetResponse(Url, args.PostData()));
			XmlSerializer ser = SerializationHelper.GetXmlSerializer(typeof(T));
			try
			{
				return (T)ser.Deserialize(new MemoryStream(buffer));
			}
			catch(Exception err)
			{
				throw err;
			}

		}

		public string Invoke(string server,ApiArgs args)
		{
			ApiArgs.Sign(args, server, apikey, secret);
			return GetResponse(Url, args.PostData());
		}



		public static string GetResponse(string apiUrl, string postData)
		{
			// 请求对象
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(apiUrl);//创建对Uri的请求
			request.Method = "POST";//设置问问请求的方法post get
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = postData.Length;
			request.Timeout = 20000;
			HttpWebResponse response = null;
			try
			{
				StreamWriter writer = new StreamWriter(request.GetRequestStream());
				writer.Write(postData);
				if (writer != null) writer.Close();

				response = (HttpWebResponse)request.GetResponse();
				// 取得响应流
				Encoding encoding = string.IsNullOrEmpty(response.CharacterSet) ? Encoding.Default : Encoding.GetEncoding(response.CharacterSet);
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
				{
					return reader.ReadToEnd();
				}
			}
			finally
			{
				// The response is closed in `finally`, so it is released even when reading the
				// body throws.
				if (response != null) response.Close();
			}
		}
	}
}
