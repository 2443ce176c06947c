/*
 * Translates numeric column type codes into SqlDbType values, and SqlDbType values into CLR types.
 * The two can be chained, GetSqlDbType and then GetType, to learn which .NET type holds a column's
 * value. Both methods are stateless switches that never throw: any input not listed falls back to
 * NVarChar or to string.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

namespace Meta.Data
{
	/// <summary>
	/// Summary description for Util.
	/// </summary>
	public class Util
	{
		/// <summary>
		/// 获取SQL类型
		/// </summary>
		/// <param name="xtype">系统编码</param>
		/// <returns>SQL类型</returns>
		public static SqlDbType GetSqlDbType(int xtype)
		{
			// Each case label is a fixed code, and the mapping is one-to-one except where two
			// codes share a SqlDbType.
			switch(xtype)
			{
				case 34:
					return SqlDbType.Image;
				case 35:
					return SqlDbType.Text;
				case 36:
					return SqlDbType.UniqueIdentifier;
				case 48:
					return SqlDbType.TinyInt;
				case 52:
					return SqlDbType.SmallInt;
				case 56:
					return SqlDbType.Int;
				case 58:
					return SqlDbType.SmallDateTime;
				case 59:
					return SqlDbType.Real;
				case 60:
					return SqlDbType.Money;
				case 61:
					return SqlDbType.DateTime;
				case 62:
					return SqlDbType.Float;
				case 98:
					return SqlDbType.Variant;
				case 99:
					return SqlDbType.NText;
				case 104:
					return SqlDbType.Bit;
				case 106:
					return SqlDbType.Decimal;
				// Codes 106 and 108 both map to Decimal, so the result cannot be turned back into
				// a single code.
				case 108:
					return SqlDbType.Decimal;
				case 122:
					return SqlDbType.SmallMoney;
				case 127:
					return SqlDbType.BigInt;
				case 165:
					return SqlDbType.VarBinary;
				case 167:
					return SqlDbType.VarChar;
				case 173:
					return SqlDbType.Binary;
				case 175:
					return SqlDbType.Char;
				case 189:
					return SqlDbType.Timestamp;
				case 231:
					return SqlDbType.NVarChar;
				case 239:
					return SqlDbType.NChar;
				// Unknown codes, zero and negatives included, become NVarChar rather than failing,
				// so GetType later treats them as string.
				default:
					return SqlDbType.NVarChar;
			}
		}

		/// <summary>
		/// 获取CLR数据类型，即.NET FrameWork 类型
		/// </summary>
		/// <param name="type">SQL数据类型</param>
		/// <returns>CLR类型</returns>
		public static Type GetType(SqlDbType type)
		{
			// Chained after GetSqlDbType, code 56 gives Int and then typeof(int).
			switch(type)
			{
				case SqlDbType.Image:
					return typeof(Byte[]);
				case SqlDbType.Text:
					return typeof(string);
				case SqlDbType.UniqueIdentifier:
					return typeof(System.Guid);
				case SqlDbType.TinyInt:
					return typeof(byte);
				case SqlDbType.SmallInt:
					return typeof(short);
				case SqlDbType.Int:
					return typeof(int);
				// SmallDateTime and DateTime both map to DateTime, and Money, SmallMoney and
				// Decimal all map to decimal, so the CLR type loses the SQL precision and range.
				case SqlDbType.SmallDateTime:
					return typeof(DateTime);
				case SqlDbType.Real:
					return typeof(float);
				case SqlDbType.Money:
					return typeof(decimal);
				case SqlDbType.DateTime:
					return typeof(DateTime);
				case SqlDbType.Float:
					return typeof(double);
				case SqlDbType.Variant:
					return typeof(object);
				case SqlDbType.NText:
					return typeof(string);
				case SqlDbType.Bit:
					return typeof(bool);
				case SqlDbType.Decimal:
					return typeof(decimal);
				case SqlDbType.SmallMoney:
					return typeof(decimal);
				case SqlDbType.BigInt:
					return typeof(long);
				case SqlDbType.VarBinary:
					return typeof(Byte[]);
				case SqlDbType.VarChar:
					return typeof(string);
				case SqlDbType.Binary:
					return typeof(Byte[]);
				case SqlDbType.Char:
					return typeof(string);
				// Timestamp is read as a byte array, like the binary types, not as a DateTime.
				case SqlDbType.Timestamp:
					return typeof(Byte[]);
				case SqlDbType.NVarChar:
					return typeof(string);
				case SqlDbType.NChar:
					return typeof(string);
				// SqlDbType members not listed above, such as Xml or Date, fall through to string.
				default:
					return typeof(string);
			}
		}
	}
}
