
namespace Meta.Portal
{
	/// <summary>
	/// 许可证密钥转换
	/// </summary>
	internal sealed class Phalanx
	{
		/// <summary>
		/// 字母表,26个字母
		/// </summary>
		private static string data = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// 取转化字符串
		/// </summary>
		/// <param name="key">字符串密码</param>
		/// <returns>返回转换后的密钥</returns>
		internal static string GetLicenseKey(string key)
		{
			// Letters become numbers 1 to 26, each adjacent digit pair picks two digits from the
			// table, and the digits map back to letters.
			return Transition(key);
		}
		/// <summary>
		/// 取1到26之间的int
		/// 这个26个数字用于映射一个组合 (如 AB) 
		/// 根据这个组合查表中的字节
		/// </summary>
		/// <param name="str">2个字母的组合</param>
		/// <returns>key mapper</returns>
		private static string GetDivinatory(string str)
		{
			//每位数字表示第N组16个数
			string[] arr =new string[8];
			arr[0] = "0000000000000000";
			arr[1] = "0000000000000000";
			arr[2] = "0000000000000000";
			arr[3] = "0000000000000000";
			arr[4] = "0000000000000000";
			arr[5] = "0000000000000000";
			arr[6] = "0000000000000000";
			arr[7] = "0000000000000000";
			string[] strs = arr;

			// Convert.ToInt32 on a char gives its UTF-16 code, e.g. '1' is 49, so the row is 49 %
			// 8 = 1. The column pair starts at (n % 8) * 2, which stays within the 16 digits.
			int m = System.Convert.ToInt32(str[0]);
			int n = System.Convert.ToInt32(str[1]);
			//取m,8的余数
			string preArr = strs[m % 8];
			//找出key位置
			return preArr.Substring((n % 8) * 2, 2);
		}
		private static string Transition(string str)
		{
			//循环
			string template = "";
			string nStr = ToNumeric(str);
			//数字序列应为偶数个数
			if (nStr.Length % 2 > 0)
			{
				// Odd digit sequences are padded with "0", e.g. "ABC" gives "123" and then "1230".
				nStr += "0";
			}
			// Pairs overlap because j steps by one, so "1230" yields "12", "23" and "30".
			for (int j = 0; j < nStr.Length - 1; j++)
			{
				template += GetDivinatory(nStr.Substring(j, 2));
			}
			template = ToLetter(template);
			return template;
		}
		/// <summary>
		/// 字符串转数字序列
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private static string ToNumeric(string str)
		{
			//转大写
			string num = str.ToUpper();
			// Each letter becomes its alphabet position after upper-casing, e.g. "ab" gives "12".
			for (int i = 1; i < 27; i++)
			{
				string t1 = data[i - 1].ToString();
				num = num.Replace(t1, i.ToString());
			}
			return num;
		}
		/// <summary>
		/// 数字序列转字符串
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private static string ToLetter(string str)
		{
			//[0-9]{2}
			string o = "";
			for (int i = 0; i < str.Length - 1; i++)
			{
				// Overlapping two-digit windows are taken mod 26 as alphabet indexes, e.g. "27"
				// gives 'B'.
				int a = System.Convert.ToInt32(str.Substring(i, 2));
				a = a % 26;
				o += data[a];
			}
			return o;
		}
	}
}
