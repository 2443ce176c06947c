/*
 * Keeps pending change notices: CheckNotify consumes the first notice matching a file name and
 * returns true, otherwise it drops notices older than ChangingTimeout seconds and returns false.
 */
using System;
using System.Collections;

namespace Meta.Watching.ComponentModel
{
	public class ChangeInfoCollection:CollectionBase
	{
		/// <summary>
		/// In seconds, shared by every instance.
		/// </summary>
		public static int ChangingTimeout = 60;		// 过期时间

		public ChangeInfoCollection()
		{
		}

		public ChangeInfo this[int index]
		{
			get { return (ChangeInfo)List[index]; }
		}

		public ChangeInfo this[Guid id]
		{
			get
			{
				foreach(ChangeInfo info in List)
				{
					if(info.ID==id)
						return info;
				}
				return null;
			}
		}

		public void Add(ChangeInfo notify)
		{
			this.List.Add(notify);
		}

		public bool Contains(int index)
		{
			return index>=0 && index<List.Count && this[index]!=null;
		}

		public void Remove(ChangeInfo notify)
		{
			this.List.Remove(notify);
		}

		public void Refurbish()
		{
			ArrayList array=new ArrayList();
			// Iterating a copy lets entries be removed from List without breaking the loop.
			array.AddRange(this);

			foreach(ChangeInfo info in array)
			{
				// With NotifyTime 10:00:00 and a timeout of 60, the entry goes once the clock
				// passes 10:01:00.
				if(info.NotifyTime.AddSeconds(ChangingTimeout)<DateTime.Now)
				{
					this.List.Remove(info);
				}
			}

			array.Clear();
			array=null;
		}

		public bool CheckNotify(string fileName)
		{
			try
			{
				foreach(ChangeInfo info in this.List)
				{
					if(info.FileEquals(fileName))
					{
						// Returning right after the removal stops the loop before it enumerates
						// the changed list.
						Remove(info);
						return true;
					}
				}
				Refurbish();
				return false;
			}
			catch
			{
                // Any exception is reported as a match.
                return true;
            }
		}
	}
}
