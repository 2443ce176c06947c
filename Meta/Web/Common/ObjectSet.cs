/*
 * Holds a list of objects together with a TotalCount that is set separately from the list's size.
 * HasData is true only when the list itself is non-empty.
 */
using System;
using System.Collections.Generic;
namespace Meta.Web.Common
{
    public class ObjectSet
    {
        private List<Object> list = new List<Object>();
        private int total;

        public int TotalCount
        {
            get { return total; }
            set { total = value; }
        }

        public List<Object> List
        {
            get
            {
                return this.list;
            }
        }

        public bool HasData
        {
            get
            {
                return this.list.Count > 0;
            }
        }
    }
}
