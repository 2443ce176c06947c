/*
 * Collects SQL Server connection details and a table prefix from the step's user control, checks
 * that a connection works, and writes the connection string into web.config under the name
 * metasql. OnLoad must run first to find the text boxes through the step's FindControl, since Next
 * reads them. On success the prefix is stored, the step number goes up and the page is
 * transferred; on a connection failure the step stays where it is, and on a config failure the
 * wizard is sent back to the start.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using Meta.Data;
namespace Meta.Install
{
    public class Step4 : Step
    {
        TextBox db_server;
        TextBox db_name;
        TextBox db_login;
        TextBox db_password;
        TextBox txtPrefix;
        Panel db_error;
        Literal errorText;
         
        #region 初始化

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // These ids must exist in the user control; a missing text box leaves a null field
            // that fails as soon as it is used.
            db_server = this.FindControl("db_server") as TextBox;
            db_name = this.FindControl("db_name") as TextBox;
            db_login = this.FindControl("db_login") as TextBox;
            db_password = this.FindControl("db_password") as TextBox;
            txtPrefix = this.FindControl("txtPrefix") as TextBox;
            db_error = this.FindControl("db_error") as Panel;
            errorText = this.FindControl("errorText") as Literal;
             
            if (!Page.IsPostBack)
            {
                // Only the first load fills the prefix, so a posted value is not overwritten by
                // the current setting.
                txtPrefix.Text = DataHelper.Tableprefix;
                ConnectionStringSettings db = ConfigurationManager.ConnectionStrings["metasql"];
            }
        }

        #endregion
         
        #region 变量

        public override bool PreviousEnabled
        {
            get
            {
                return false;
            }
        } 
         
        public override bool NextEnabled
        {
            get
            {
                return true;
            }
        } 
         
        public override void Next()
        {
            // Uses SQL Server authentication with the four entered values.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = db_server.Text;
            builder.UserID = db_login.Text;
            builder.Password = db_password.Text;
            builder.InitialCatalog = db_name.Text;
            string cout;
            string conn_str = builder.ConnectionString;

            if (this.ValidateConnectToDb(conn_str, out cout))
            {
                if (this.UpdateWebConfig(conn_str, out cout))
                {
                    // The prefix is written only when given and different ignoring case, so with a
                    // current prefix of meta_ an entry of META_ changes nothing.
                    if(txtPrefix.Text != ""
                        &&  txtPrefix.Text.ToLower() != DataHelper.Tableprefix.ToLower())
                    {
                        MetaConfig.SetValue("data", "tableprefix", txtPrefix.Text);
                    }
                     
                    InstallPage.StepNum++;
                    // Server.Transfer ends this request and reruns the page, which now builds the
                    // next step from the raised StepNum.
                    Page.Server.Transfer(Page.Request.Path);
                }
                else
                {
                    errorText.Text = "<b>更新配置失败：</b>" + cout;
                    db_error.Visible = true;
                    ((InstallPage)this.Page).Next.Enabled = false;
                    InstallPage.StepNum = 0;
                }
            }
            else
            {
                // StepNum is unchanged here, so the user stays on this step and can correct the
                // values.
                errorText.Text = "<b>数据库连接失败：</b>" + cout;
                db_error.Visible = true;               
            }

           
        }

        public override void Previous()
        {
             
        }

        #endregion

        private bool ValidateConnectToDb(string connect,out string errorMessage)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connect))
                {
                    // Opening the connection and running a query proves both the login and the
                    // database name; any exception's message is returned to be shown.
                    SqlCommand command = new SqlCommand("select * from sysobjects", conn);
                    conn.Open();
                    command.ExecuteNonQuery();
                    conn.Close();
                    errorMessage = "";
                    return true;
                }
            }
            catch(Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
            
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        /// <param name="connect">数据库连接</param>
        /// <returns>返回是否成功</returns>
        protected bool UpdateWebConfig(string connect,out string errorMessage)
        {
            try
            {
                errorMessage = "";
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, no external resources referenced by the file are fetched while
                // it loads.
                xDoc.XmlResolver = null;
                xDoc.PreserveWhitespace = true;
                string fileName = HttpContext.Current.Server.MapPath("~/web.config");
                xDoc.Load(fileName);
                bool flash = false; 

                #region 编辑web.config

                XmlNode root = xDoc.DocumentElement;
                XmlNode connectionStrings = null;
                // Only the first connectionStrings element directly under the root is used; if
                // there is none the loop below throws and the method returns false with that
                // message.
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "connectionStrings")
                    {
                        connectionStrings = node;
                        break;
                    }
                }
 
                // Every add entry named metasql that has a connectionString attribute is
                // overwritten, so duplicates all get the new value.
                foreach (XmlNode node in connectionStrings)
                {
                    if (node.Name == "add")
                    {
                        XmlAttribute item = node.Attributes["name"];
                        if (item != null && item.Value == "metasql")
                        {
                            XmlAttribute value = node.Attributes["connectionString"];
                            if (value != null)
                            {
                                value.Value = connect;
                                flash = true;
                            }
                        }
                    }
                }
                // With no matching entry, a new add element carrying both attributes is appended
                // to the section.
                if (!flash)
                {
                    // 增加一个节点
                    XmlNode node = connectionStrings.OwnerDocument.CreateNode(XmlNodeType.Element, "add", connectionStrings.NamespaceURI);

                    //创建属性 name 和 connectionString
                    XmlAttribute attr_name = connectionStrings.OwnerDocument.CreateAttribute("name");
                    attr_name.Value = "metasql";
                    XmlAttribute attr_value = connectionStrings.OwnerDocument.CreateAttribute("connectionString");
                    attr_value.Value = connect;
                    node.Attributes.Append(attr_name);
                    node.Attributes.Append(attr_value);
                    connectionStrings.AppendChild(node);
                    flash = true;
                }


                // Mono unloads the application as soon as web.config changes, ending the requests running then:
                // the file is written once this request has been answered.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                {
                    System.Threading.Thread.Sleep(2000);
                    try
                    {
                        using (XmlTextWriter xw = new XmlTextWriter(fileName, System.Text.Encoding.UTF8))
                        {
                            xw.Formatting = System.Xml.Formatting.Indented;
                            xDoc.Save(xw);
                            xw.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Meta.Diagnostics.Log.WriteError(ex.ToString());
                    }
                });
                #endregion
                // True means the document was edited; the save happens later on a pool thread and
                // its failures only reach the log.
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

        }
    }
    
}
