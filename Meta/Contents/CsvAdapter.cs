/*
 * Reads and writes comma-separated text as a DataSet. Load takes physical lines and joins them
 * while a record has an odd number of quote characters, so quoted line breaks stay inside one
 * record. The first complete record supplies the column names and every later record fills a new
 * row. Write emits an unquoted header line, then one line per row with every cell quoted.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Meta.Contents
{
	public class CsvAdapter:IAdapter
	{
		#region IAdapter membe
		public void Load(System.IO.Stream stream,DataSet dataset)
		{
			// Input is decoded with Encoding.Default, while Write produces UTF-8.
			StreamReader reader=new StreamReader(stream,Encoding.Default);
			string last="";
			while(!reader.EndOfStream)
			{
				string line=reader.ReadLine();
				if(!String.IsNullOrEmpty(last))
				{
					last+="\r\n"+line;
				}
				else
				{
					last=line;
				}
				// For the pair of lines 'x,"a' and 'b"', the first holds one quote and stays
				// pending; joined with the second it holds two, so the record closes.
				if(!IsPart(last))
				{
					string[] items=GetCols(last);
					// With no columns yet, this record is the header; after that, each record
					// becomes a row filled by position.
					if(dataset.Columns.Length>0)
					{
						DataRow row=dataset.NewRow();
						for(int i=0;i<items.Length;i++)
						{
							row[i]=items[i];
						}
					}
					else
					{
						foreach(string item in items)
						{
							dataset.AddCol(item);
						}
					}
					last="";
				}
			}
		}

		/// <summary>
		/// Splits on commas but rejoins pieces while the quotes are unbalanced, so a quoted comma
		/// stays inside one field; a quoted field loses its quotes and its doubled inner quotes are undone.
		/// </summary>
		private string[] GetCols(string str)
		{
			string[] arr=str.Split(',');
			string last="";
			List<string> items=new List<string>();
			foreach(string item in arr)
			{
				if(String.IsNullOrEmpty(last))
				{
					last=item;
				}
				else
				{
					last+=","+item;
				}
				if(!IsPart(last))
				{
					// For 'a,"b,c"', the split gives a, "b and c"; "b is odd and waits, "b,c" is
					// even, and the quotes are stripped to give b,c.
					Match quoted=Regex.Match(last,"^\"(.*)\"$",RegexOptions.Singleline);
					items.Add(quoted.Success?quoted.Groups[1].Value.Replace("\"\"","\""):last);
					last="";
				}
			}
			return items.ToArray();
		}

		private bool IsPart(string str)
		{
			// Doubled inner quotes add two to the count, so they never change whether a field is
			// still open.
			return Regex.Matches(str,"\"").Count%2>0;
		}

		public System.IO.Stream Write(DataSet dataSet)
		{
			MemoryStream stream=new MemoryStream();
			StreamWriter writer=new StreamWriter(stream,Encoding.UTF8);
			writer.WriteLine(String.Join(",",dataSet.Columns));
			foreach(DataRow row in dataSet)
			{
				writer.WriteLine(ToLine(row));
			}
			writer.Flush();
			// The returned stream is positioned at its end after writing, so a reader rewinds it
			// before reading.
			return stream;
		}

		private string ToLine(DataRow row)
		{
			List<string> list=new List<string>();
			for(int i=0;i<row.Count;i++)
			{
				object cell=row[i];
				string str=cell==null?"":cell.ToString();
				list.Add("\""+str.Replace("\"","\"\"")+"\"");
			}
			return String.Join(",",list.ToArray());
		}
		#endregion
	}
}
