namespace FendeVo.Controls
{
    using Meta.Portal.Channels;
    using Meta.Web.Controls;
    using Meta.Controls;
    using System;

    public class ChannelLinkageList : LinkageList, IValue
    {
        public void SetParam(object o) { }
        public ChannelLinkageList()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ChannelDataSource source = new ChannelDataSource();
            source.ContentType = this.ContentType;
            source.Validate = this.Validate;
            base.DataSource = source;
        }

        public int ContentType
        {
            get
            {
                object saved = this.ViewState["ContentType"];
                if (saved != null)
                {
                    return (int) saved;
                }
                return -1;
            }
            set
            {
                this.ViewState["ContentType"] = value;
            }
        }

        public bool Validate
        {
            get
            {
                object saved = this.ViewState["Validate"];
                return ((saved != null) && ((bool) saved));
            }
            set
            {
                this.ViewState["Validate"] = value;
            }
        }

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                string str = base.GetValue();
                if (string.IsNullOrEmpty(str))
                {
                    return -1;
                }
                string[] strArray = str.Split(new char[] { ',' });
                if (strArray.Length > 0)
                {
                    return int.Parse(strArray[strArray.Length - 1]);
                }
                return -1;
            }
            set
            {
                string str = "-1";
                if (value != null)
                {
                    str = value.ToString();
                    if (str == "")
                    {
                        str = "-1";
                    }
                }
                if (str == "-1")
                {
                    base.DefaultValue = str;
                }
                else
                {
                    Channel channel = ChannelManager.GetChannel(int.Parse(str));
                    while ((channel != null) && (channel.ParentId > -1))
                    {
                        channel = ChannelManager.GetChannel(channel.ParentId);
                        if (channel != null)
                        {
                            str = channel.ChannelId.ToString() + "," + str;
                        }
                    }
                    base.DefaultValue = str;
                }
            }
        }
    }
}
