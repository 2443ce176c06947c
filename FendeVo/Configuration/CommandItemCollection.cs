/*
 * Typed list of CommandItem objects built on CollectionBase. Items can be added at the end or at a
 * position, removed, and found by index or by their Text.
 */
using System;
using System.Collections.Generic;

using System.Collections;

namespace FendeVo.Configuration
{
    [Serializable]
    public class CommandItemCollection : System.Collections.CollectionBase
    {
        public virtual void Add(CommandItem item)
        {
            InnerList.Add(item);
        }

        public virtual void Add(int index, CommandItem item)
        {
            InnerList.Insert(index, item);
        }

        public CommandItem this[string name]
        {

            get
            {
                // Linear search that ignores case and returns the first item whose Text matches,
                // or null when none matches. A null name throws when it is lowercased.
                foreach (CommandItem v in List)
                {
                    if (v.Text.ToLower() == name.ToLower())
                    {
                        return v;
                    }
                }
                return null;
            }
        }

        public void Remove(CommandItem item)
        {
            InnerList.Remove(item);
        }

        public CommandItem this[int index]
        {
            get { return (CommandItem)InnerList[index]; }
            set { InnerList[index] = value; }
        }

    }
}
