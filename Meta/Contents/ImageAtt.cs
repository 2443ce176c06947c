/*
 * ImageAtt holds one image entry: title, URL and position index. GetImageArray builds an array of
 * these from a comma-separated list of attachment ids. Each attachment's Description becomes the
 * title and its FullName the URL.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Meta.Data;
using Meta.Security;
using System.Data.SqlClient;
using System.Web.Security;
using System.ComponentModel;

namespace Meta.Contents
{
    public class ImageAtt
    {
        private string title;
        private string imageurl;
        private int index;
        public ImageAtt()
        {
        }
        public ImageAtt(string tit, string url)
        {
            title = tit;
            imageurl = url;
        }
        public ImageAtt(string tit, string url, int idx)
        {
            title = tit;
            imageurl = url;
            index = idx;
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public string ImageUrl
        {
            get
            {
                return imageurl;
            }
            set
            {
                imageurl = value;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public static ImageAtt[] GetImageArray(string aids)
        {
            string[] alist = aids.Split(',');
            List<int> iid = new List<int>();
            int id;
            foreach (string aid in alist)
            {
                  // Unparsable pieces become -1, and only ids above zero are kept. For example,
                  // "3,x,0,7" gives [3,7].
                  id=TypeParse.ToInt(aid,-1);
                  if (id > 0)
                  {
                      iid.Add(id);
                  }
            }
            int i = 0;
            List<ImageAtt> imgs = new List<ImageAtt>();
            // With no valid id, the method skips the attachment lookup and returns an empty array.
            if (iid.Count > 0)
            {
                List<Attachment> attms = Attachments.GetAttachments(iid.ToArray());
                foreach (Attachment item in attms)
                {
                    // Index counts from 0 in the order the attachment list is returned.
                    imgs.Add(new ImageAtt(item.Description,item.FullName,i));
                    i++;
                }
            }
            return imgs.ToArray();
        }
    }
}
