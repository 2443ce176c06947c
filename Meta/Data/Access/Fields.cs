/*
 * Reads the column list of a named table from the SQL Server system tables syscolumns and
 * sysobjects and turns each column into a Field. GetFields sets the table name on a cached
 * parameterized command, fills a predeclared DataTable through the inherited adapter, then passes
 * each row to Format, which builds the Field and inserts it into a new FieldCollection.
 */
namespace Meta.Data.Access
{
	using System.Data;
	using System.Data.SqlClient;

	internal class Fields : Base
	{
		private const string CommandText = 
			@"select c.name as {0},case when c.name in
            (select a.name from syscolumns a  inner join sysobjects b on a.id=b.id and b.xtype='U' and  b.name<>'dtproperties'
            where  exists( select 1 from sysobjects where xtype='PK' and name in 
           ( select name from sysindexes where indid in ( select indid from sysindexkeys where id = a.id and colid=a.colid ))) 
            and  b.name=p.Name ) then 1 else 0 end as {1}, 
			 case c.status when 128 then 1 else 0 end as {2},
			c.xtype as {3},c.length as {4},c.colid as {5} 
			 from syscolumns c join sysobjects p on c.id=p.id and p.name = @{6}
			order by c.colid";

		private const string __FieldTable = "Fields";
		private const string __Name = "Name";
		private const string __IsPk = "IsPk";
		private const string __IsIdentity = "IsIdentity";
		private const string __DataType = "DataType";
		private const string __Length = "Length";
		private const string __SortOrder = "SortOrder";

		private SqlCommand SelectCommand;

		private DataTable CreateTable()
		{
			DataTable dt=new DataTable(__FieldTable);
			DataColumnCollection cols=dt.Columns;
	
			cols.Add(__Name,typeof(string));
			cols.Add(__IsPk,typeof(bool));
			cols.Add(__IsIdentity,typeof(bool));
			cols.Add(__DataType,typeof(int));
			cols.Add(__Length,typeof(int));
			cols.Add(__SortOrder,typeof(int));

			return dt;
		}


		public Fields()
		{
			// Maps the adapter's default source table name to Fields, so Fill writes into the
			// table that CreateTable builds.
			dataAdapter.TableMappings.Add("Table",__FieldTable);
		}

		public Fields(SqlConnection conn) : base(conn)
		{
			dataAdapter.TableMappings.Add("Table",__FieldTable);
		}

		private SqlCommand GetSelectCommand()
		{
			// The command is built once and reused, with only the parameter value changing between
			// calls.
			if(SelectCommand==null)
			{
				string strComm = string.Format(CommandText, __Name, __IsPk, __IsIdentity, 
						__DataType, __Length, __SortOrder, __FieldTable);
				
				// The cached command keeps whatever connection dataConnection holds at the first
				// call.
				SelectCommand=new SqlCommand(strComm,dataConnection);

				SqlParameterCollection pc=SelectCommand.Parameters;
				pc.Add("@Fields",SqlDbType.NVarChar);
			}
			return SelectCommand;
		}

		public FieldCollection GetFields(string tableName)
		{
			SqlCommand command;
			command=GetSelectCommand();

			command.Parameters["@Fields"].Value= tableName;

			dataAdapter.SelectCommand=command;

			// The columns are predeclared so that Fill loads the 1/0 results into bool and int
			// fields, which Format then casts directly.
			DataTable dt =CreateTable();

			// Rows arrive ordered by colid, so the fields are inserted in column order.
			dataAdapter.Fill(dt);

			//Fill a Field Collection...
			FieldCollection fc= new FieldCollection();
			foreach(DataRow dr in dt.Rows)
			{
				fc.Insert(Format(dr,tableName));
			}

			return fc;
		}

		private Field Format(DataRow dr,string tname)
		{
			string name = (string)dr[__Name];
			bool isPk = (bool)dr[__IsPk];
			bool isIdentity = (bool) dr[__IsIdentity];
			// The stored xtype number is turned into a SqlDbType by Util.GetSqlDbType.
			SqlDbType type =  Util.GetSqlDbType((int)dr[__DataType]);
			int size = (int)dr[__Length];
			int sortOrder = (int)dr[__SortOrder];

			// Text and NText columns are given a fixed size of 100000 in place of the length
			// stored for them.
			if(type==SqlDbType.NText || type==SqlDbType.Text)
				size = 100000;
			
			return new Field(name,isPk,isIdentity,type,size,tname,sortOrder);
		}
	}
}
