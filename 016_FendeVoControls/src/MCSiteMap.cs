using Meta.Portal.Channels;
using Meta.Web.DataAccess;
using Meta.Web;
using Meta.Web.Controls;
using Meta.Web.Security;
namespace FendeVo.Controls
{
    public class MCSiteMap : MapPathbar
    {
        public MCSiteMap()
            : base()
        {
            
        }
    }
}
