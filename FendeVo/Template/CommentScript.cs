/*
 * Renders a comment tag by filling element ids from its attributes into a client-side script,
 * registering that script with the template and returning a call to sendComment for the page to
 * run. When the script runs it loads page one of the comment list. Each send posts the form fields
 * to the same comments URL, and the response fills the list element.
 */
using System;
using System.Web;
using Meta.Portal.Tags;
using FendeVo;
namespace FendeVo.Template
{
    public class CommentScript : Tag
    {
        /// <summary>
        /// Bracketed tokens are element-id placeholders filled in ToHtmlText, while the
        /// double-underscore ids are fixed and must exist on the page. User and password are sent
        /// only when the user element exists.
        /// </summary>
        string script = @"
<script type='text/javascript'>
function sendComment()
{    
     var body = document.getElementById('[body]');  
     var ano = document.getElementById('[a]');
     var data = 'contentid='+document.getElementById('__contentid').value + '&';      
     data += 'contenttype='+document.getElementById('__contenttype').value+ '&';  
     data += 'body='+encodeURIComponent(body.value)+ '&';  
     data += 'ano='+ (ano.checked==true? '1':'0')+'&';    
     data += 'subject='+ encodeURIComponent(document.getElementById('__subject').value)+'&'; 
     data += 'cid='+ document.getElementById('__channelid').value;  
     var e = document.getElementById('[user]');
     if ( e!=null){ 
         data += '&un='+ encodeURIComponent(e.value)+'&'; 
         data += 'pass='+ encodeURIComponent(document.getElementById('[pass]').value)+'&'; 
     }
     body.value='';
     ano.checked = false;
     getComments(data,1);     
}

function getComments(data,p)
{
     var list = document.getElementById('[list]'); 
     ___AjaxPostData('/utility/comments.aspx?id='+document.getElementById('__contentid').value+'&p='+p,data,list);
}

getComments(null,1);

</script>
";
        public CommentScript(string expression):base(expression)
        {
            
        }

        public CommentScript(string att, string par) : base(att, par)
        { 
        
        }
        public override string ToHtmlText()
        {
            string body = this.Attributes["body"];
            string anonymous = this.Attributes["anonymous"];
            string listtag = this.Attributes["list"];
            string user = this.Attributes["user"];
            string pass = this.Attributes["pass"];
            string r;
            // If an attribute is absent its value is null, and String.Replace then removes the
            // token.
            r = script.Replace("[body]", body);
            r = r.Replace("[list]", listtag);
            r = r.Replace("[a]", anonymous);
            r = r.Replace("[user]", user);
            r = r.Replace("[pass]", pass);

            this.Template.Script.RegisterAjaxMethod(true);
            this.Template.Script.RegisterScript("commentpost", r );

            return "sendComment();";
        }


    }
}
