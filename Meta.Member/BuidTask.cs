/*
 * Background task that writes each member's static pages. For every member it looks up the
 * member's user type in MCConfig and renders each of that type's page templates into a folder
 * named after the user id. Progress returns the text naming the member currently being processed,
 * and null before the first one.
 */
using Meta.Contents;using System.Collections.Generic;
using Meta.Data;
using System;
using System.Data.SqlClient;
using Meta.Passport;
using Meta.Tasking;
namespace Meta.Member{
    public class BuidTask : IAsyncTask
    {
        private List<Object> members;
        private string progress;
        public BuidTask(List<Object> ms)
        {
            members=ms;
        }
        #region IAsyncTask 成员

        public string Progress()
        {
           return progress;
        }

        public void Target()
        {
            if (SiteConfig.GetConfig().AspxPage) return;
            MCConfig config;
            UserType ut;
            // Each element must be a Member, since the cast runs outside the try and any other
            // type stops the whole run.
            foreach (Member m in members)
            {
                progress = "生成会员：" + m.Name;
                try
                {
                    config = MCConfig.GetConfig();
                    ut = config.Get(m.RegistUser.UserType);
                    foreach (PageTemplate p in ut.Pages)
                    {
                        // Example: RootPath "u/", UserId 42 and Pagefile "index.html" give
                        // "u/42/index.html".
                        Generator.GeneratPage(p.Template, ut.RootPath + m.UserId.ToString() + "/" + p.Pagefile, m);
                    }
                }
                catch (Exception ex)
                {
                    // A failing member is logged and skipped, so the remaining members are still
                    // generated.
                    Meta.Diagnostics.Log.WriteErrorX(ex.ToString());
                }
                
            }
        }

        #endregion
    }
}
