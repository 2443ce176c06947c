using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
}
