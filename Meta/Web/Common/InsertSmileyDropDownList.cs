/*
 * Toolbar drop-down for the FreeTextBox editor that lists every smiley from the cached Smilies
 * list; choosing one inserts its bracketed code into the editor through ScriptBlock.
 */
using System.Collections.Generic;
using FreeTextBoxControls;

namespace Meta.Web.Common
{
	public class InsertSmileyDropDownList : ToolbarDropDownList
	{
		public InsertSmileyDropDownList() : base("插入表情")
		{
			ScriptBlock = "this.ftb.InsertHtml(this.list.options[this.list.options.selectedIndex].value);";
            List<Smiley> smilies = Smilies.GetSmilies();
            foreach (Smiley smiley in smilies)
            {
                Items.Add(GetBar(smiley));
            }
		}

        /// <summary>
        /// For SmileyText Happy and SmileyCode 01, the label is Happy - 01 and the inserted value
        /// is [01].
        /// </summary>
        private ToolbarListItem GetBar(Smiley  smiley)
        {
            return new ToolbarListItem(smiley.SmileyText + " - " + smiley.SmileyCode, "[" + smiley.SmileyCode + "]");
        }
	}
}
