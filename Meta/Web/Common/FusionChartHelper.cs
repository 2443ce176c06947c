
/*
 * Declares an empty helper class with only a parameterless constructor.
 */
namespace Meta.Web.Common
{
	/// <summary>
	/// Summary description for FusionChartHelper.
	/// </summary>
	public class FusionChartHelper
	{
		public FusionChartHelper()
		{

		}
		
	}
}
