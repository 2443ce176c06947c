using System;
using System.Diagnostics;
using Meta.Diagnostics;

namespace Meta.Contents
{
    /// <summary>
    /// Ffmpeg格式转换器
    /// </summary>
    public class FfmpegConvert:IFlvConvert
    {
        #region IFlvConvert 成员
        /// <summary>
        /// Returns true once ffmpeg is started, not when conversion finishes; the process is not
        /// awaited or checked.
        /// </summary>
        public bool Convert(string srcfile, string size)
        {
            try
            {
                if (string.IsNullOrEmpty(srcfile))
                    return false;

                string ffmpeg = GetFfmpeg();

                if (string.IsNullOrEmpty(ffmpeg)) return false;

                if (string.IsNullOrEmpty(size))
                    size = "480x360";

                // Assumes a four-character extension such as ".avi"; a shorter path makes
                // Substring throw, which the catch turns into false.
                string targetfile = srcfile.Substring(0, srcfile.Length - 4) + ".flv";

                // The size is inserted unquoted, so it must be one token like "480x360".
                string cmd = "-i \"" + srcfile + "\" -ab 56 -ar 22050 -b 500 -r 15 -s " + size + " \"" + targetfile + "\"";

                ProcessStartInfo start = new ProcessStartInfo(ffmpeg, cmd);

                Process.Start(start);

                // Runs at once, possibly before the flv file exists, since the conversion above is
                // still running.
                CreateTumbnail(targetfile, size);

                return true;
            }
            catch (Exception ex)
            {
                Log.WriteErrorX(ex.ToString());
                return false;
            }
        }

        private string GetFfmpeg()
        {
            string dir = Locations.Fomat("~/[ffmpegpath]/ffmpeg.exe");
            if (string.IsNullOrEmpty(dir))
                return null;

            // The relative path from Locations.Fomat is mapped to a physical file path.
            return MContext.MapPath(dir);
        }

        private void CreateTumbnail(string srcfile, string size)
        {
            try
            {
                // The thumbnail name keeps the flv extension, e.g. "a.flv" becomes "a.flv.jpg".
                string tfile = srcfile + ".jpg";

                string cmd = "-i \"" + srcfile + "\" -ab 56 -ar 22050 -b 500 -r 15 -s " + size + " \"" + tfile + "\"";

                ProcessStartInfo start = new ProcessStartInfo(GetFfmpeg(), cmd);

                Process.Start(start);

            }
            catch (Exception ex)
            {
                Log.WriteErrorX(ex.ToString());
            }

        }

        #endregion
    }
}
