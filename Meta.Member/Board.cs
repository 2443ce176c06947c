/*
 * Board is an Interaction record that adds a Reply text and uses "board" as its data entity code.
 */
using System.Web;
using System.Web.Security;
using System.Xml.Serialization;

using Meta;
using Meta.Passport;
using Meta.Data;
using Meta.Web.UI;
using Meta.Contents;


namespace Meta.Member
{
    public class Board : Interaction
    {
        public static string EntityCode = "board";
        private string reply;

        public string Reply
        {
            get
            {
                return reply;
            }
            set
            {
                reply = value;
            }
        }
    }
}
