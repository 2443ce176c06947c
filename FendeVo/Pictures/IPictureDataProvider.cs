namespace FendeVo.Pictures
{
    /// <summary>
    /// 图片的数据提供者接口 (PictureDataProvider 按名称 ContentDataProvider 取得); 调用者未用到其成员
    /// </summary>
    public interface IPictureDataProvider
    {
    }
}
