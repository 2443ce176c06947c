/*
 * Packs a folder tree into a zip with SharpZipLib and unpacks a zip into a working folder.
 * Compress walks the tree recursively, reads each file whole and writes an entry named relative to
 * the source folder's parent. UnCompress skips entries that would resolve outside the working
 * folder, creates directories as it meets them and streams each file out in 2 KB blocks.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Meta.Platform
{
    /// <summary>
    /// ZIP压缩操作
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="srcpath">被压缩的文件夹</param>
        /// <param name="zipfile">得到的文件名,包括路径及文件名</param>
        public static void Compress(string srcpath, string zipfile)
        {
            ZipOutputStream zipoutputstream = new ZipOutputStream(File.Create(zipfile));
            zipoutputstream.SetLevel(6);  //压缩质量和压缩速度的平衡点
            CompressZip(srcpath, zipoutputstream, srcpath);
            zipoutputstream.Finish();
            zipoutputstream.Close();           
        }
        private static void CompressZip(string srcPath, ZipOutputStream ostr, string staticFile)
        {
            ICSharpCode.SharpZipLib.Checksum.Crc32 crc32 = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            string[] filenames = Directory.GetFileSystemEntries(srcPath);
            foreach (string file in filenames)
            {
                // A folder gets no entry of its own, so empty folders are left out of the archive.
                if (Directory.Exists(file))
                {
                    ///递归调用
                    CompressZip(file, ostr, staticFile);//加载文件夹
                }
                else
                {
                    FileStream fs = File.OpenRead(file);
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    // Entry names keep the source folder's own name; for example, with srcpath
                    // C:\site\plugin, the file C:\site\plugin\bin\a.dll becomes plugin\bin\a.dll.
                    string tempfile = file.Substring(staticFile.LastIndexOf(Path.DirectorySeparatorChar)+1);
                    ZipEntry entry = new ZipEntry(tempfile);
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    crc32.Reset();
                    crc32.Update(buffer);
                    // Size and CRC are set before PutNextEntry, computed from the whole file read
                    // into memory.
                    entry.Crc = crc32.Value;
                    ostr.PutNextEntry(entry);
                    ostr.Write(buffer, 0, buffer.Length);
                }
            }           
        }
        //--------解压ZIP文件程序
        /// <summary>
        /// 所有的文件和路径和组织结构是先要读出他的组织结构再分离出文件和路径,便于创建文件流，默认组织结构
        /// 是创建的工作目录（FileDir）
        /// </summary>
        /// <param name="zipFile">要解压的.zip的文件</param>
        /// <param name="fileDir">工作目录</param>
        /// <returns>解压后的文件或路径名</returns>
        public static string UnCompress(string zipFile, string fileDir)
        {
            // Starts as a single space and is changed only in the branch for files at the archive
            // root.
            string Result = " ";
            try
            {
                //实例化ZIP对象
                ZipInputStream s = new ZipInputStream(File.OpenRead(zipFile.Trim()));
                ZipEntry theEntry;
                string PathS = fileDir;
                string PathP=" ";
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    //只解压位于工作目录内的条目
                    if (!IsInsideDirectory(fileDir, fileDir + "/" + theEntry.Name))
                    {
                        // Entries whose path resolves outside fileDir, such as ..\web.config, are
                        // skipped without an error.
                        continue;
                    }
                    //分离子母目录所在f:\aa\
                    PathP=Path.GetDirectoryName(theEntry.Name);
                    // PathP keeps the directory up to and including its first backslash; for
                    // example, a\b gives a\, while a directory with no backslash is kept whole.
                    if (PathP.IndexOf("\\")>=0)
                    { PathP = PathP.Substring(0, PathP.IndexOf("\\")+1); }                 
                    //文件或路径所在处，在f:\aa\bb\cc=> bb\cc
                    string fileDirectory = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Any directory name other than a single space takes this branch, including
                    // the empty name of a root entry. A directory not yet present under fileDir is
                    // created and becomes the write target.
                    if (fileDirectory!=" ")
                    {
                        //创建子目录
                        if (!Directory.Exists(fileDir + "/" + fileDirectory))
                        {                           
                            PathS = fileDir + "/" + fileDirectory;
                            Directory.CreateDirectory(PathS);
                        }
                    }
                    else if(fileDirectory == " " && fileName != "")
                    {
                       //根目录中创建
                        PathS = fileDir ;
                        Result = fileName;
                    }
                    else if (fileDirectory != " " && fileName != "" && fileDirectory.IndexOf("\\") > 0)
                    {
                        // 多级目录先建子目录 => bb, 后建子目录=> cc
                        PathS = fileDir + "/" + fileDirectory;                        
                    }
                    //将数据写进子文件
                    if (fileDirectory == PathP)
                    {
                        // When the directory equals PathP (no backslash, or a root entry's empty
                        // name), the target is reset from PathP. For example, entry bin/a.dll
                        // writes to fileDir/bin/a.dll, and a root entry x.txt writes to
                        // fileDir//x.txt. Otherwise PathS keeps the value set by this entry or an
                        // earlier one.
                        PathS = fileDir+"/" + PathP ;
                    }
                    if (fileName != String.Empty)
                    {
                        // File.Create overwrites any existing file of that name.
                        FileStream fw = File.Create((PathS) + "/" + fileName);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read returns only the bytes of the current entry, and returns 0 at
                            // the end of that entry.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                fw.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        fw.Close();
                    }
                }
                s.Close();
                return Result;
            }
            catch (Exception e)
            {
                // Any failure is rethrown to the caller.
                throw e;
            }
        }

        private static bool IsInsideDirectory(string baseDir, string target)
        {
            // Both paths are made absolute and the root is given a trailing separator, so a
            // sibling such as update2 does not pass as inside update; the prefix test ignores
            // case.
            string root = Path.GetFullPath(baseDir + "/");
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(target);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
