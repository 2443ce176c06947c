/*
 * Keeps a list of recently viewed products in a cookie named after this class's full type name,
 * storing content ids joined by '#' with the newest first. Constructing a Tracks reads the cookie
 * and loads each product, up to count (100 by default). AddProduct moves a product to the front
 * without duplicates, and Save writes the list back with 24 * 60 passed as the cookie lifetime.
 * IntoTracks runs the whole read, add and save cycle for one product.
 */
using System;
using System.Collections;
using Meta.Web;
using Meta;
using FendeVo;
namespace FendeVo.Products
{
    public class Tracks : ArrayList
    {
        public Product this[Guid id]
        {
            get
            {
                // Any exception while scanning is turned into null, so callers see it the same way
                // as "not found".
                try
                {
                    foreach (Product p in this)
                    {
                        if (p != null && p.ContentId == id)
                            return p;
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
        //构造最近浏览的count个产品实例集合.
        public Tracks(int count)
        {
            Read(count);
        }
        public Tracks()
        {
            Read(100);
        }
        public static void IntoTracks(Product shop)
        {
            Tracks tracks = new Tracks();

            tracks.AddProduct(shop);

            tracks.Save();
        }
        //添加,并排重.
        public void AddProduct(Product shop)
        {
            // For example, adding B to [A, B, C] removes B and reinserts it at index 0, giving [B,
            // A, C].
            Product s = this[shop.ContentId];
            if (s != null)
                Remove(s);
            Insert(0, shop);
        }
        private void Read(int count)
        {
            string cookie = Utils.GetCookie(GetType().FullName);
            if (!string.IsNullOrEmpty(cookie))
            {
                string[] ss = cookie.Split('#');
                int i = 0;
                foreach (string s in ss)
                {
                    // An id that is not a valid Guid, or whose lookup throws, is skipped silently.
                    // Ids with no matching product are also skipped and do not count toward the
                    // limit.
                    try
                    {
                        Content shop = Contents.GetContent("product", new Guid(s));
                        if (shop != null)
                        {
                            Add(shop);
                            ++i;
                            if (i == count) break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        public void Save()
        {
            Utils.WriteCookie(GetType().FullName, ToString(), 24 * 60);
        }
        public override string ToString()
        {
            string temp = "";
            foreach (Product p in this)
            {
                if (p != null)
                {
                    if (temp.Length > 0)
                        temp += "#";
                    temp += p.ContentId.ToString();
                }
            }
            return temp;
        }

    }
}
