namespace Meta.Data
{
    /// <summary>
    /// 审批路径数据操作类(SQL Server): 基类的方法经由通用数据层存取
    /// </summary>
    public class ApprovalflowDataProvider : Meta.Contents.ApprovalflowDataProvider
    {
    }
}
