/*
 * Collects script blocks for a page under case-insensitive keys in a NameValueCollection and
 * writes them all into a text. RegisterAjaxMethod puts the XMLHttpRequest helpers under one fixed
 * key, building a single script element from pieces appended in order. RegisterScript adds a block
 * only when its key is empty, and RegisterScriptInclude appends to an existing block. Write then
 * inserts the joined blocks in front of every match of a marker pattern.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace Meta.Portal.Tags
{
    //
    //ajax support, use ___AjaxPostData(url,arg,element) and ___AjaxGetData(url,element).
    //
    public class ScriptManager
    {
        NameValueCollection scripts = new NameValueCollection();
        
        /// <summary>
        /// Fixed key under which all the AJAX helper script is gathered.
        /// </summary>
        private string ajaxKey = "0538B766-AEA4-4f96-8B3D-83D9AAF4EA60";
        private string trackScript = @"
<script type ='text/javascript'> 
function _
";
        /// <summary>
        /// Opens the script element that ajaxPostScript closes, so these pieces are only valid
        /// joined in this order: ajaxScript, then optionally ajaxGetScript, then ajaxPostScript.
        /// </summary>
        private string ajaxScript = @"
<script type ='text/javascript'> 
function ___CreateXMLHttpRequest(){
     http_request=false;    
     if(window.XMLHttpRequest){
         http_request=new XMLHttpRequest();        
         if(http_request.overrideMimeType){
             http_request.overrideMimeType('text/xml');
         }
     }else if(window.ActiveXObject){
         try{
             http_request=new ActiveXObject('Msxml2.XMLHTTP');
         } catch(e){
             try{
                 http_request=new ActiveXObject('Microsoft.XMLHTTP');
             } catch(e){}
         }
     }   
     if(!http_request){
         window.alert('不能创建XMLHttpRequest对象实例!');
         return false;
     } 

      return http_request;    
 }
";

        private string ajaxGetScript = @" 
 function ___AjaxGetData(url,element){   
    var xmlhttp=___CreateXMLHttpRequest();
    xmlhttp.onreadystatechange=requestdata; 
    xmlhttp.open('GET',url,false); 
    xmlhttp.send(null); 
    function requestdata() {        
        if(xmlhttp.readyState==4) {  
            if(xmlhttp.status==200){  
                var req = http_request.responseText;                     
                req = req.replace(/^\s+|\s+$/g,''); 
                if ( req.length >6 && req.substring(0,6)=='error:')
                      alert(req.substring(6));
                else
                    if ( element != null)
                       element.innerHTML = req;
            } 
        }             
    } 
 }
";
        private string ajaxPostScript = @"
 function ___AjaxPostData(url,arg,element){   
    var xmlhttp=___CreateXMLHttpRequest();    
    xmlhttp.open('POST', url, false); 
    xmlhttp.onreadystatechange=requestdata; 
    xmlhttp.setRequestHeader('Content-Type','application/x-www-form-urlencoded'); 
    xmlhttp.send(arg); 
    function requestdata() {  
        if(xmlhttp.readyState==4)  {  
             if(xmlhttp.status==200){   
                 var req = http_request.responseText;                     
                 req = req.replace(/^\s+|\s+$/g,''); 
                 if ( req.length >6 && req.substring(0,6)=='error:')
                      alert(req.substring(6));
                 else
                     if ( element != null)
                        element.innerHTML = req;  
            } 
        } 
    } 
 }
</script>";
        public ScriptManager()
        {
        }

        public void RegisterAjaxMethod(bool postOnly)
        {
            // Asking for the GET helper clears the key first, so a block registered earlier
            // without it is rebuilt with it.
            if (!postOnly)
            {
                scripts[ajaxKey] = null;  //force replace post only.
            }

            ///only one per page.
            if (!string.IsNullOrEmpty(scripts[ajaxKey])) return;

            // The opening piece goes in first and the post helper, which closes the element, goes
            // in last.
            RegisterScript(ajaxKey, ajaxScript);
            if (!postOnly)
            {
                RegisterScriptInclude(ajaxKey, ajaxGetScript);
            }
            
            RegisterScriptInclude(ajaxKey, ajaxPostScript);
        }

        
        public void RegisterScript(string key,string script)
        {
            // Keys are lower-cased. An existing non-empty block is kept and the new script is
            // ignored.
            if (string.IsNullOrEmpty(scripts[key.ToLower()]))
            {
                scripts.Add(key.ToLower(), script);
            }
            
        }

        public void RegisterScriptInclude(string key, string script)
        {
            // Appends to the block already under the key, or registers a new block when the key is
            // absent.
            string s = scripts[key.ToLower()];
            if (s != null)
            {
                scripts[key.ToLower()] = s  + script;
            }
            else
                this.RegisterScript(key,  script);
        }

        public virtual void Write(ref string text,string sign)
        {
            // sign is a regex pattern, matched ignoring case. With '</head>', for example, all
            // scripts go right before the closing head tag, and every match gets its own copy.
            Regex re = new Regex(sign, RegexOptions.IgnoreCase);
            text = re.Replace(text, this.ToString()+sign);
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            // Blocks come out in the order their keys were first added, each preceded by a
            // newline.
            foreach (string key in scripts.Keys)
            {
                s.Append( "\n" );
                 s.Append(scripts[key]);  
            }
            
            return s.ToString();
        }
    }
}
