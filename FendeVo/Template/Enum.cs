/*
 * Lists whatever Enumerations.GetEnums returns for the tag's type attribute. Inside this namespace
 * the name Enum refers to this class, not System.Enum.
 */
using System;
using FendeVo.Configuration;
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace FendeVo.Template
{
    public class Enum : DataList
    {
        public Enum(string expression) : base(expression) { }
        public Enum(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            string type=Attributes["type"];
            return Enumerations.GetEnums(type);
        }
    } 
}
