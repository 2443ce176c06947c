/*
 * Converts a media file to flv by running the ffmpeg executable found under the configured ffmpeg
 * path and waiting for it to exit. It then starts a second ffmpeg run that writes a jpg next to
 * the flv. Any exception is logged and turns into a false result.
 */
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
        /// Returns true once the ffmpeg conversion has exited; its exit code is not
        /// checked.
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

                // Drops the last four characters and appends .flv, so upload.avi becomes
                // upload.flv; a path shorter than four characters throws and is reported as false.
                string targetfile = srcfile.Substring(0, srcfile.Length - 4) + ".flv";

                string cmd = "-i \"" + srcfile + "\" -ab 56 -ar 22050 -b 500 -r 15 -s " + size + " \"" + targetfile + "\"";

                ProcessStartInfo start = new ProcessStartInfo(ffmpeg, cmd);

                using (Process process = Process.Start(start))
                {
                    process.WaitForExit();
                }

                // Runs after the conversion above has exited, so the flv file has been written.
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
            // Returns null when the formatted location is empty, which makes Convert stop with
            // false.
            string dir = Locations.Fomat("~/[ffmpegpath]/ffmpeg.exe");
            if (string.IsNullOrEmpty(dir))
                return null;

            return MContext.MapPath(dir);
        }

        private void CreateTumbnail(string srcfile, string size)
        {
            try
            {
                // The image name keeps the flv extension, so upload.flv yields upload.flv.jpg.
                string tfile = srcfile + ".jpg";

                string cmd = "-i \"" + srcfile + "\" -ab 56 -ar 22050 -b 500 -r 15 -s " + size + " \"" + tfile + "\"";

                ProcessStartInfo start = new ProcessStartInfo(GetFfmpeg(), cmd);

                // The process is not awaited, so the image may still be being written after
                // Convert has returned.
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
