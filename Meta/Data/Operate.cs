/*
 * Lists three operation kinds as an enum: Create, Update and Delete.
 */
using System.Data.SqlClient;
using Meta.Data.Queries;

namespace Meta.Data
{
    /// <summary>
    /// 操作函数
    /// </summary>
    public enum Operate
    {
        Create,
        Update,
        Delete,
    }
}
