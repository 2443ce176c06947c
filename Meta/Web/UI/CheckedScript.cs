/*
 * Generates client-side JavaScript for a set of checkbox ids collected with AddControlId. One
 * function sets all of those checkboxes to a given checked state, and the other returns the
 * indexes of the checked ones. Add the ids before calling Script or GetCheckedScript, because each
 * call copies the id list as it stands into the [1] placeholder, and [0] receives the function
 * name.
 */
using System;

namespace Meta.Web.UI
{
    /// 全选脚本
    public class CheckedScript
    {
        private string array_script = "";
        private static string _script =
@"<script type ='text/javascript'>
function [0](checked){
   var idArray = new  Array ([1]);  
   for (var i=0;i< idArray.length;i++){
        document.getElementById(idArray[i]).checked=checked;
   }
}
</script> ";

        private static string _script2 =
@"<script type ='text/javascript'>
function [0](){
   var idArray = new  Array ([1]);
   var ret=''; 
   for (var i=0;i< idArray.length;i++){
       if (document.getElementById(idArray[i]).checked) ret +=i+',';
   }
   return ret;
}
</script> ";

        private string function;
        public string FunctionName
        {
            get {
                // When no name was set, the string form of a new Guid value is stored, so every
                // later read returns the same name.
                if (function == null) { this.function = new Guid().ToString(); }
                return function; 
            }
            set { this.function = value; }
        }

        /// <summary>
        /// Appends the id as one quoted element of a JavaScript array literal; adding a, then b
        /// gives 'a','b'.
        /// </summary>
        public void AddControlId(string id)
        {
            if (array_script.Length > 0)
            {
                array_script += ",";
            }
            array_script += "'" + id + "'";
        }

        /// <summary>
        /// The returned function yields the positions of the checked boxes in the order their ids
        /// were added, with a trailing comma, e.g. 0,2, when the first and third are checked.
        /// </summary>
        public string GetCheckedScript(string fun)
        {
            return _script2.Replace("[0]", fun).Replace("[1]", array_script);
        }

        public string Script()
        {
            return _script.Replace("[0]", FunctionName).Replace("[1]", array_script);
        } 
    }
}
