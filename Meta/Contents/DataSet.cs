/*
 * Holds an in-memory table of DataRow objects. An IAdapter, CsvAdapter by default, loads the table
 * from a stream and writes it back out. Columns must be added before any row is created: AddCol is
 * ignored once rows exist, and NewRow returns null while there are no columns. Convert creates one
 * object per row through Activator and copies values into it with DataRow.Fill. The class is its
 * own enumerator, so every foreach over one instance shares a single cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Meta.Contents
{
    /// <summary>
    /// 数据交换格式接入
    /// </summary>
    public class DataSet : IEnumerator, IEnumerable
    {
        private IAdapter adap;
        public DataSet()
        {
            this.adap = new CsvAdapter();
        }

        public DataSet(IAdapter adapter)
        {
            this.adap = adapter;
        }

        private ArrayList rows = new ArrayList();
        private List<string> cols = new List<string>();

        public void AddCol(string name)
        {
            // Ignoring columns added late keeps every existing row's column array in step with
            // cols.
            if (rows.Count > 0)
            {
                return;
            }
            cols.Add(name);
        }

        public DataRow NewRow()
        {
            if (cols.Count == 0)
            {
                return null;
            }
            // Each row gets an array of the columns as they are at the moment it is created.
            DataRow row = new DataRow(cols.ToArray());
            rows.Add(row);
            return row;
        }

        public DataRow this[int rowIndex]
        {
            get
            {
                // An out-of-range index gives null instead of throwing.
                if (rowIndex < 0 || rowIndex >= rows.Count)
                {
                    return null;
                }
                return rows[rowIndex] as DataRow;
            }
        }
        /// <summary>
        /// 将数据表转换成对象列表，数据表的每一行转换成对象列表的一个元素，
        /// 表的列明必须与对象属性名相同(忽略大小写)
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <returns></returns>
        public List<Object> Convert(Type type)
        {
            List<Object> os = new List<object>();
            object o;
            foreach (DataRow row in rows)
            {
                // Activator.CreateInstance(Type) needs a public parameterless constructor and
                // throws without one.
                o = Activator.CreateInstance(type);
                row.Fill(o);
                os.Add(o);
            }
            return os;
        }
        /// <summary>
        /// 从流加载数据
        /// </summary>
        /// <param name="stream"></param>
        public void Load(Stream stream)
        {
            adap.Load(stream, this);
        }

  

        public Stream Write()
        {
            return adap.Write(this);
        }


        public int Count
        {
            get { return this.rows.Count; }
        }

        public string[] Columns
        {
            get { return cols.ToArray(); }
        }

        #region IEnumerator 成员

        public object Current
        {
            get
            {
                return this.rows[index];
            }
        }

        /// <summary>
        /// The cursor starts at -1, so the first MoveNext moves to row 0.
        /// </summary>
        private int index = -1;
        public bool MoveNext()
        {
            index++;
            if (index < this.rows.Count)
            {
                return true;
            }
            // The cursor goes back to -1 at the end, so the next loop starts again from the first
            // row.
            index = -1;
            return false;
        }

        public void Reset()
        {
            index = -1;
        }

        #endregion

        #region IEnumerable 成员

        public IEnumerator GetEnumerator()
        {
            // This returns the instance itself, reset, so a new enumeration restarts the shared
            // cursor.
            this.Reset();
            return this;
        }

        #endregion
    }
}
