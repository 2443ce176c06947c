/*
 * Bootstraps .NET Remoting for the content services and supplies ZIP helpers. Globals registers an
 * HTTP channel and a singleton RemoteProcessor endpoint once a caller presents the configured
 * service key, and returns a shared secret for an API key. Invoke is the entry point that gates
 * Register, and registration state is a static flag shared by every Globals instance. ZipHelper
 * uses SharpZipLib to pack a directory tree into a ZIP archive and to unpack an archive into a
 * target folder.
 */
using System;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using Meta.Passport;
using Meta;

namespace Meta.Contents.Services
{
	//
	// 公共类
	//
	public class Globals:IService
	{
		/// <summary>
		/// Static, so registration happens at most once per application domain no matter how many
		/// Globals objects exist.
		/// </summary>
		private static bool registed = false;
		public void Register()
		{
			if (!registed)
			{
				// An HTTP channel is added only when no channel is registered yet, so an existing
				// channel is reused.
				if (ChannelServices.RegisteredChannels.Length == 0)
				{
					ChannelServices.RegisterChannel(new HttpChannel(),false);
				}
				// RemoteProcessor is exposed at RemoteProcessor.rem in Singleton mode, so all
				// remote calls share one server object.
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteProcessor),
					"RemoteProcessor.rem",
					WellKnownObjectMode.Singleton);

				registed = true;
			}
		}

		#region IService 成员

		public string Invoke(ApiArgs args)
		{
			string key = args.GetString("skey");
			// The supplied skey must equal the MD5 of the configured serviceskey setting. A match
			// registers remoting and returns "1"; a mismatch returns "-10".
			if (key == StringHelper.MD5(MetaConfig.GetSection("appsettings").Get("serviceskey")))
			{
				this.Register();
				return "1";
			}
			return "-10";
		}

		#endregion
		 
		/// <summary>
		/// 得到授权密钥
		/// </summary>
		public string SharedSecret(string apikey)
		{
			// An admin-group user gets the stored password. Any other or unknown key gets a new
			// random GUID string, which differs on every call.
			User user = BasePassportDataProvider.Instance.GetUser(-1,apikey);
			if (user != null && UserGroups.InAdminGroups(user.GroupId))
			{
				return user.Password;
			}
			else
			{
				return Guid.NewGuid().ToString();
			}
		}
	}

	/// <summary>
	/// ZIP压缩帮助类
	/// </summary>
	public class ZipHelper
	{
		/// <summary>
		/// 压缩文件
		/// </summary>
		/// <param name="srcpath">要被压缩的文件夹</param>
		/// <param name="zipfile">要把文件压缩到的路径</param>
		public static void Compress(string srcpath, string zipfile)
		{
			// A missing source directory raises MException before the zip file is created.
			if (!System.IO.Directory.Exists(srcpath))
			{
				throw new MException("目录不存！");
			}
			ICSharpCode.SharpZipLib.Zip.ZipOutputStream ostr = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(System.IO.File.Create(zipfile));

			ostr.SetLevel(6);//设置压缩级别0-9
			// srcpath is passed twice: once as the folder to walk and once as the base whose last
			// segment starts every entry name.
			CompressZip(srcpath, ostr, srcpath);

			// Finish writes the archive's closing records before the underlying file is closed.
			ostr.Finish();
			ostr.Close();
		}
		/// <summary>
		/// 压缩文件或者文件夹
		/// </summary>
		/// <param name="srcPath">原文件或文件夹</param>
		/// <param name="ostr">压缩之后的输出流</param>
		private static void CompressZip(string srcPath, ICSharpCode.SharpZipLib.Zip.ZipOutputStream ostr, string staticFile)
		{
			//创建该文件的实例
			ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
			//得到srcPath的所有文件以及目录
			string[] filename = System.IO.Directory.GetFileSystemEntries(srcPath);
			//判断srcPath是文件还是目录
			foreach (string file in filename)
			{
				if (System.IO.Directory.Exists(file))
				{
					CompressZip(file, ostr, staticFile);
				}
				else
				{
					System.IO.FileStream fstr = System.IO.File.OpenRead(file);
					// Each file is read into memory in one pass, and its CRC is computed from that
					// buffer before the entry header is written.
					byte[] buffer = new byte[fstr.Length];
					fstr.Read(buffer, 0, buffer.Length);
					// Entry names start at the root's last segment. Root C:\a\site and file
					// C:\a\site\img\x.png give site\img\x.png. With a trailing separator on the
					// root, the name is img\x.png.
					string tempfile = file.Substring(staticFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
					ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(tempfile);
					entry.DateTime = DateTime.Now;
					entry.Size = fstr.Length;
					fstr.Close();
					crc.Reset();
					crc.Update(buffer);
					entry.Crc = crc.Value;
					ostr.PutNextEntry(entry);
					ostr.Write(buffer, 0, buffer.Length);
				}
			}
		}
		/// <summary>
		/// 解压缩
		/// </summary>
		/// <param name="zipFile">目标文件</param>
		/// <param name="fileDir">解压路径</param>
		public static string UnCompress(string zipFile, string fileDir)
		{
			// Returns the name of the last root-level file extracted, or a single space if there
			// was none.
			string rootFile = " ";
			try
			{
				System.IO.FileStream fstr = System.IO.File.OpenRead(zipFile.Trim());
				ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(fstr);
				
				ICSharpCode.SharpZipLib.Zip.ZipEntry entry;
				string rootDir = fileDir;
				string temp = " ";
				// The target's full path gets a trailing backslash so the prefix test matches only
				// paths inside it. An entry such as ..\x.txt resolves above the target and is
				// skipped.
				string baseDir = System.IO.Path.GetFullPath(fileDir).TrimEnd('\\', '/') + "\\";
				while ((entry = s.GetNextEntry()) != null)
				{
					//只解压位于解压路径之内的条目
					if (!System.IO.Path.GetFullPath(System.IO.Path.Combine(fileDir, entry.Name)).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					// temp is cut to the first directory segment with its backslash, so a\b
					// becomes a\.
					temp = System.IO.Path.GetDirectoryName(entry.Name);
					if (temp.IndexOf("\\") >= 0)
					{
						//获取根目录下的第一个子文件夹的目录  
						temp = temp.Substring(0, temp.IndexOf("\\") + 1);
					}

					//获取根文件目录
					string tempDir = System.IO.Path.GetDirectoryName(entry.Name);

					//获取根文件
					string tempFile = System.IO.Path.GetFileName(entry.Name);

					// Entries with a directory part get that folder created under fileDir.
					// Root-level files also update the value returned at the end.
					if (tempDir != "")//如果 tempDir 文件夹名 不为空,则进一步判断是不是存在该文件夹,不存在则在当前目录下创建一个tempDir的文件夹
					{
						//在当前目录下创建文件夹 
						rootDir = fileDir + "\\" + tempDir;//在当前目录下创建一个压缩文件内第一个文件夹名称一样的文件夹
						if (!System.IO.Directory.Exists(rootDir))
						{
							System.IO.Directory.CreateDirectory(rootDir);
						}
					}
					else if (tempDir == "" && tempFile != "")//如果 tempDir 文件夹名为空,说明该文件为根目录下的文件
					{
						rootDir = fileDir;//根目录即要解压到的指定目录 
						rootFile = tempFile;
					}
					else if (tempDir != " " && tempFile != "" && tempDir.IndexOf("\\") > 0)//如果根目录和子目录下都有文件
					{
						rootDir = fileDir + "\\" + tempDir;
					}

					//根据temp的值判断要解压到代码路径是在根目录下还是在子目录下
					if (tempDir == temp)//如果temp与压缩文件夹目录一样,则文件解压到子目录下
					{
						rootDir = fileDir + "\\" + temp;
					}

					//写入文件
					if (tempFile != String.Empty)
					{
						// File.Create overwrites any existing file. Data is copied in 2048-byte
						// chunks until Read returns zero at the end of the current entry.
						System.IO.FileStream fstr1 = System.IO.File.Create(rootDir + "\\" + tempFile);
						int size = 2048;
						byte[] data = new byte[2048];

						while (true)
						{
			           size = s.Read(data, 0, data.Length);
					  	if (size <= 0) break;
					   fstr1.Write(data, 0, size);						
						}
						
						fstr1.Close();
					}
				}
				s.Close();
				return rootFile;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
	}
}
