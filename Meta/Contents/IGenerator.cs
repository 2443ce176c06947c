/*
 * Contract for producing an ASP.NET WebControl without taking any arguments.
 */
using System.Web.UI.WebControls;
namespace Meta.Contents {

	public interface IGenerator {
		WebControl CreateControl();
	}
}
