using System;

namespace Meta.Contents
{
    /// <summary>
    /// Size is written as width*height, and the source file is given as a relative path.
    /// </summary>
    public interface IFlvConvert
    {
       /// <summary>
       ///转换处理
       /// </summary>
       /// <param name="srcfile">源文件，相对路径</param>
       /// <param name="size">视频的宽度*高度</param>
       /// <returns></returns>
       bool Convert(string srcfile,string size);
    }
}
