/*
 * Connects a content linkage list to the IValue interface. The list's value is a comma-separated
 * chain of content IDs running from the top ancestor down to the selected item. Reading Value
 * returns the last ID in the chain as a Guid, and writing it rebuilds the chain by walking parent
 * links upward. On load the control binds a ContentDataSource that shows subject as text and uses
 * contentid as the value, filtered by ChannelId and EndChildId kept in ViewState.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Content = Meta.Contents.Content;

namespace Meta.Web.UI
{
    public class ContentLinkageList:LinkageList,IValue
    {

        #region IValue Members




        /// <summary>
        /// Ignores its argument; this list takes no settings.
        /// </summary>
        public void SetParam(object o)
        {
            
        }

        public object Value
        {
            get
            {
                // An empty value yields Guid.Empty. Otherwise only the last segment is converted,
                // so "a,b,c" returns the Guid for c.
                string values=GetValue();
                if (string.IsNullOrEmpty(values))
                    return Guid.Empty;
                
                string[] arr=values.Split(',');

                if (arr.Length > 0)
                    return ContentDataSource.Convert(arr[arr.Length - 1]);
                else
                    return Guid.Empty;
            }
            set
            {
                // A null value, or one that converts to Guid.Empty, stores the empty Guid's text
                // as DefaultValue.
                Guid avalue = Guid.Empty;
                if (value != null)
                    avalue = ContentDataSource.Convert(value.ToString());

                if (avalue == Guid.Empty)
                {
                    DefaultValue = avalue.ToString();
                }
                else
                {
                    Content content = Accessor.GetContent(avalue);
                    string values = avalue.ToString();
                    // Prepends each found ancestor's ContentId, stopping at a content whose
                    // ParentId is empty or at a parent that is not found. For example, C under B
                    // under A gives "A,B,C".
                    while (content != null)
                    {
                        if (content.ParentId != Guid.Empty)
                        {
                            content = Accessor.GetContent(content.ParentId);
                            if (content != null)
                            {
                                values = content.ContentId.ToString() + "," + values;
                            }
                        }
                        else
                            content = null;
                    }
                    DefaultValue = values;
                }
            }
        }

        #endregion    

       
    
        public ContentLinkageList()
        {
            
             
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A new data source is created on every load after base.OnLoad, with UniqueID as its
            // ControlID.
            ContentDataSource d = new ContentDataSource();
            DataTextField="subject";
            DataValueField="contentid";
            d.ChannelId = ChannelId;
            d.ControlID = this.UniqueID;
            d.EndChildId = EndChildId;
            DataSource=d;
        }

        
        /// <summary>
        /// 列表中最底层的子集ID
        /// </summary>
        public int EndChildId
        {
            get
            {
                // Defaults to -2 when nothing is stored.
                object ec = ViewState["EndChildId"];
                if (ec != null)
                    return (int)ec;
                else
                    return -2;
            }

            set
            {
                ViewState["EndChildId"] = value;
            }
        }

        
        /// <summary>
        /// 栏目ID
        /// </summary>
        public int ChannelId
        {
            get
            {
                // Defaults to -1 when nothing is stored.
                object ec = ViewState["ChannelId"];
                if (ec != null)
                    return (int)ec;
                else
                    return -1;
            }

            set
            {
                ViewState["ChannelId"] = value;
            }
        }
    
    
    }
}
