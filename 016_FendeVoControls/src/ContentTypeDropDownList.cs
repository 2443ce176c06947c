using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Web.Controls;
using Meta.Web;

namespace FendeVo.Controls
{
}
