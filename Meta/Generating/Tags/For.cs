/*
 * Builds the items for a DataList loop. It gives integer keys from start toward end by step, or,
 * when a comma-separated "value" attribute is set, one item per element.
 */
using System;

namespace Meta.Generating.Tags
{
    public class For : DataList
    {
        public For(string expression)
            : base(expression)
        { }

        public For(string att, string par)
            : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            int step = this.Attributes.GetInt("step",1);
            int start = this.Attributes.GetInt("start",0);
            int end = this.Attributes.GetInt("end",1);
            // A step of 0 becomes 1, which keeps the division below defined.
            if (step == 0)
                step = 1;


			string str = this.Attributes.GetString("value");

			string[] strs = new string[] { };
			if (!string.IsNullOrEmpty(str))
			{
				strs = str.Split(',');

				// A value list overrides the range: "a,b,c" gives keys 0, 1, 2 with values "a",
				// "b", "c".
				step = 1;
				start = 0;
				end = strs.Length;
			}

            // Counts the keys in the half-open range. Start 0, end 10, step 3 gives (10+3-1)/3 = 4
            // (0, 3, 6, 9), and start 5, end 0, step -2 gives (-5-2+1)/-2 = 3 (5, 3, 1).
            int total = (end - start + step - (step > 0 ? 1 : -1)) / step;
            if (total < 0)
                total = 0;

            ForItem[] items = new ForItem[total];

            for (int i = 0; i < total; i++)
            {
                int key = start + i * step;
                // Without a value list, Value is the same number as Key.
                ForItem a = new ForItem(key,key);
				if(strs.Length>0)
				{
					a.Value=strs[i];
				}
                items[i] = a;
            }

            return items;
        }

        public class ForItem
        {
            int key;
            object _value;

            public ForItem()
            {
            }

            public ForItem(int i, object k)
            {
                key=i;
                _value=k;
            }

            public int Key
			{
				get { return key; }
				set { key = value; }
			}

			public object Value
			{
				get { return _value; }
				set { _value = value; }
			}
        }
    }
}
