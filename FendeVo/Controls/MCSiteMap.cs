/*
 * Exposes MapPathbar in this namespace unchanged; the constructor only calls the base one.
 */
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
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
