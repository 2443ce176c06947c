/*
 * Contract for reading a stream into a DataSet and writing one out.
 */
using System.IO;
using System.Data;

namespace Meta.Contents {
	/// <summary>
	/// 读取数据并写入数据适配器接口
	/// </summary>
	public interface IAdapter {
		void Load(Stream stream,DataSet dataSet);
		Stream Write(DataSet dataSet);
	}
}
