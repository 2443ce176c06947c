/*
 * Lists the possible outcomes of creating a user.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace Meta.Passport
{
    public enum UserCreateStatus
    {
        DuplicateEmail,
        DuplicateNickName,
        DuplicateUserName,
        InvalidEmail,
        InvalidPassword,
        InvalidUserName,
        Success,
        UserRejected,
        /// <summary>
        /// Created and IS share the value of Success, and the last two members share the value of
        /// DuplicateNickName, so comparisons cannot tell these names apart.
        /// </summary>
        Created = Success,
        IS = Success,
        DuplicataNickName = DuplicateNickName,
        DuplicateName = DuplicateNickName,
    }

 
}
