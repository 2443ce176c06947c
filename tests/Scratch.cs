using System; using System.Linq; using Meta.Data; using Xunit;
namespace Meta.Tests { [Collection("Data")] public class Scratch : IClassFixture<DataFixture> { [Fact] public void S() {
 DataHelper.ExecuteSql("create table meta_Extenddata (OwnerType int, OwnerId int, datatype int)");
 DataHelper.ExecuteSql("create table meta_ExtendField (ExtendId int identity(1,1) primary key, DataType int, FieldName nvarchar(50), ExtendName nvarchar(50), InputType nvarchar(200), InputParam nvarchar(200), InputStyle nvarchar(200))");
 DataExtend.CreateOrUpdateDbField(new DbFieldInfo { FieldName = "f1", Length = 50 }, ActionType.Add);
 DataExtend.CreateOrUpdateDbField(new DbFieldInfo { FieldName = "f1", Length = 80 }, ActionType.Update);
 var tf = DataHelper.DataProvider.GetTableFields();
 Assert.Equal("OwnerType,OwnerId,datatype,f1", string.Join(",", tf.Select(f => f.FieldName)));
 DataExtend.CreateOrUpdateField(new ExtendField { DataType = 7, ExtendName = "Color", InputType = "System.Web.UI.WebControls.TextBox, System.Web", InputParam = "MaxLength=5&Columns=3" }, ActionType.Add);
 var fields = DataExtend.GetFields(7);
 Assert.Equal("f1", fields[0].FieldName);
 var tb = (System.Web.UI.WebControls.TextBox)fields[0].CreateInputInstance();
 Assert.Equal(5, tb.MaxLength);
 Assert.Equal("Color", DataExtend.GetField(fields[0].ExtendId).ExtendName);
 ExtendRow row = new ExtendRow { OwnerId = 3, OwnerType = 2, DataType = 7 };
 row["f1"] = "red";
 DataExtend.ExtendRowAction(row, ActionType.Add);
 row["f1"] = "blue";
 DataExtend.ExtendRowAction(row, ActionType.Update);
 Assert.Equal("blue", DataExtend.GetExtendRow(3, 2, 7).GetString("Color"));
 Assert.Null(DataHelper.DataProvider.GetExtendRow(4, 2, 7));
 Assert.Equal(1, (int)DataHelper.ExecuteSql("select count(*) from meta_Extenddata"));
 using (var r = DataHelper.ExecuteReader("select f1 from meta_Extenddata")) { Assert.True(r.Read()); Assert.Equal("blue", r.GetValue(0)); }
}}}
