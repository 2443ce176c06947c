/*
 * Serializable description of a task, with XML attributes for its type name, thread mode,
 * interval, hour, minute, timing flag and a comments string. `TaskInstance` creates the `ITask`
 * lazily by reflection from the type name, only while `Enabled`, passes `Comments` to its
 * `Deserialize`, and caches it for later calls.
 */
using System;
using System.Xml.Serialization;
using System.Xml;


namespace Meta.Tasking
{
	[Serializable]
	public class TaskNode
	{
		private string type;
		private TaskThreadType thread;
		private string name;
		private bool enabled;
		private string comments="";
		/// <summary>
		/// Default interval of 15 when the XML gives no `Interval` attribute.
		/// </summary>
		private int interval=0x000f;
		private bool timing;
		private int hour;
		private int minute;
		private ITask itask;

		[XmlAttribute("Interval")]
		public int Interval
		{
			get{ return interval; }
			set{ interval = value; }
		}
		[XmlAttribute("Hour")]
		public int Hour
		{
			// A negative stored hour reads back as 0; `Minute` does the same.
			get{ return hour>=0 ? hour : 0; }
			set{ hour=value; }
		}
		[XmlAttribute("Minute")]
		public int Minute
		{
			get{ return minute>=0 ? minute : 0; }
			set{ minute=value; }
		}
		[XmlAttribute("Timing")]
		public bool Timing
		{
			get{ return timing; }
			set{ timing = value; }
		}
		[XmlAttribute("Name")]
		public string Name
		{
			get{return name; }
			set{ name= value; }
		}
		[XmlAttribute("TaskType")]
		public string TaskType
		{
			get{ return type; }
			set{ type=value; }
		}
		[XmlAttribute("ThreadType")]
		public TaskThreadType ThreadType
		{
			get{ return thread; }
			set{ thread = value; }
		}
		
		[XmlAttribute("Enabled")]
		public bool Enabled
		{
			get{ return enabled;}
			set{ enabled = value;}
		}
		[XmlAttribute("Comments")]
		public string Comments
		{
			get{ return comments; }
			set{ comments=value;}
		}

		public ITask TaskInstance()
		{
			if(Enabled && itask==null)
			{
				// `Type.GetType` returns null for a name it cannot resolve; the node then stays
				// enabled and creation is tried again on the next call.
				Type ty = Type.GetType(TaskType);
				if(ty!=null)
				{
					itask = Activator.CreateInstance(ty) as ITask;
					// The assignment switches the node off when the created object is not an
					// `ITask`, so later calls skip creation and return null.
					if(Enabled = (itask!=null))
					{
						itask.Deserialize(comments);
					}
				}
			}
			return itask;
		}


	}
}
