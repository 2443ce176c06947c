/*
 * Describes the picture content type for registration: its assembly and namespace, its "Picture"
 * code, the editor control and a fixed id.
 */
using FendeVo.Configuration;

namespace FendeVo.Pictures
{
    public class Register : IRegister
    {
        #region 在这里填写信息
        /// <summary>
        /// 返回注册信息
        /// </summary>
        public object RegisteConfiguration
        {
            get
            {
                ContentType t = new ContentType();

                t.Assembly = "FendeVo.Pictures";
                t.Namespace = "FendeVo.Pictures";

                // The code must match the "Picture" type string used by Picture.ContentType and by
                // the content lookups in the controls.
                t.Code = "Picture";
                t.ContentMenu = new CommandItemCollection();
                t.Controls = "PictureEditor.ascx";
                t.Name = "$Picture";
                t.ID = 1002;
                return t;
            }
        }
        #endregion
    }
}
