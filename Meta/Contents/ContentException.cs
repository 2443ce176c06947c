/*
 * Exception raised for content publishing errors; it carries no message or data of its own.
 */
using System;
using Meta.Passport;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 发布内容异常
    /// </summary>
    public class ContentException : ApplicationException
    {
        public ContentException()
        {
        }
    }
}
