/*
 * An ASP.NET WebForms installation wizard. The current step is a WizardPanel value kept in
 * ViewState. NextPanel validates the current step and moves forward: Welcome, License,
 * ConnectToDb, then SelectDb (unless a database query-string value skips it), then ScriptOptions.
 * After ScriptOptions it goes to CreateAdministrator when the first script is selected, or to
 * Done; a failure goes to Errors. SetActivePanel hides the old panel, shows the new one and sets
 * the Next and Previous buttons. Installing runs the selected SQL scripts, enables plugins, and
 * rewrites the web.config connection string. Errors gathered during a request are bound to
 * lstMessages.
 */
using Meta;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using Meta.Passport;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Collections;

namespace Meta.Install
{
    public class SetupPage : Page
    {
        /// <summary>
        /// Query-string key that names a database ahead of time, so the SelectDb step is skipped.
        /// </summary>
        private const string DATABASE = "database";

        #region Web/IE specific

        protected CheckBox chkIAgree;
        protected RadioButtonList db_Connect;
        protected TextBox db_server;
        protected Literal lblErrMsgConnect;
        protected Literal lblErrMsg;
        protected TextBox db_login;
        protected TextBox db_password;
        protected RequiredFieldValidator req_username;
        protected RequiredFieldValidator req_password;
        protected RequiredFieldValidator req_email;
        protected Panel SelectDb;
        protected Panel Welcome;
        protected Panel License;
        protected Panel ConnectToDb;
        protected Panel CreateAdministrator;
        protected Panel Errors;
        protected Panel Done;
        protected Panel ScriptOptions;
        protected Panel warningcfig;
        protected Button Previous;
        protected Button Next;
        protected DropDownList db_name_list;
        protected TextBox txtSiteurl;
        protected TextBox txtUsername;
        protected TextBox txtPassword;
        protected TextBox txtPasswordconfirm;
        protected TextBox txtEmail;
        protected Repeater lstMessages;
        protected CheckBoxList scriptList;
        protected CheckBox installDemo;
        protected RadioButtonList languageSelect;
        /// <summary>
        /// Assigned in Page_Load, so R and SetControlsLanguage work only after Page_Load has run.
        /// </summary>
        private Languages Lang;

        public string R(string k)
        {
            return Lang.Get(k);
        }

        public void SetControlsLanguage()
        {
            chkIAgree.Text = R("Agree");
            Next.Text = R("next");
            Previous.Text = R("previous");
            // Assumes db_Connect has at least two items, the first for Windows authentication and
            // the second for SQL Server authentication.
            db_Connect.Items[0].Text = R("WindowsAuthentication");
            db_Connect.Items[1].Text = R("SQLServerAuthentication");
            installDemo.Text = R("dome");
            // Each script option's text is the resource looked up with its own value as the key.
            foreach (ListItem item in scriptList.Items)
            {
                item.Text = R(item.Value);
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Indicate if the web.config has been update
        /// </summary>
        public bool UpdatedConfigFile
        {
            get
            {
                // Missing from ViewState reads as false.
                object o = this.ViewState["UpdatedConfigFile"];
                return (o != null && (bool)o);
            }
            set
            {
                this.ViewState["UpdatedConfigFile"] = value;
            }
        }

        public WizardPanel CurrentWizardPanel
        {
            // A first request, with nothing in ViewState, starts at Welcome.
            get
            {
                if (this.ViewState["WizardPanel"] != null)
                {
                    return (WizardPanel)this.ViewState["WizardPanel"];
                }
                else
                {
                    return WizardPanel.Welcome;
                }
            }
            set
            {
                this.ViewState["WizardPanel"] = value;
            }

        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Hides six of the panels; SelectDb, ScriptOptions and warningcfig keep their visibility.
        /// </summary>
        private void HideAllPanels()
        {
            Welcome.Visible = false;
            License.Visible = false;
            ConnectToDb.Visible = false;
            CreateAdministrator.Visible = false;
            Done.Visible = false;
            Errors.Visible = false;
        }

        public void Page_Load()
        {
            // Created fresh on each request, so only errors from the current postback are shown.
            errmsgArray = new ArrayList();
            languageSelect.AutoPostBack = true;
            // Event handlers are not kept across requests in WebForms, so the handler is attached
            // again on every load.
            languageSelect.SelectedIndexChanged += new EventHandler(languageSelect_SelectedIndexChanged);
            Lang = Languages.Instance();
            // The culture is set from the selected language before any control text is assigned.
            Lang.Cultrue = languageSelect.SelectedValue;
            SetControlsLanguage();

            if (!Page.IsPostBack)
            {
                // Default page
                SetActivePanel(WizardPanel.Welcome, Welcome);

            }
        }

        private void languageSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            Lang.Cultrue = languageSelect.SelectedValue;
            SetControlsLanguage();
        }

        /// <summary>
        /// Holds InstallerMessage entries added by ReportException; NextPanel binds it to
        /// lstMessages when showing the Errors panel.
        /// </summary>
        private ArrayList errmsgArray;

        public void ReportException(string module, Exception e)
        {
            ReportException(module, e.Message);
        }

        public void ReportException(string module, string message)
        {
            errmsgArray.Add(new InstallerMessage(module, message));
        }

        /// <summary>
        /// Finds the visible panel by control ID equal to the current enum name, so each panel's ID
        /// must match its WizardPanel name. It then sets the buttons for the target step, shows
        /// ctrShow and records the new step in ViewState.
        /// </summary>
        private void SetActivePanel(WizardPanel panel, System.Web.UI.Control ctrShow)
        {
            // Hide Active Panel
            Panel curPanel = this.FindControl(CurrentWizardPanel.ToString()) as Panel;
            if (curPanel != null)
                curPanel.Visible = false;

            switch (panel)
            {
                // Welcome has no previous step, so Previous is disabled.
                case WizardPanel.Welcome:
                    {
                        this.Previous.Enabled = false;
                        this.License.Visible = false;
                        break;
                    }
                // Done and Errors are end states, so both buttons are disabled.
                case WizardPanel.Done:
                    {
                        this.Next.Enabled = false;
                        this.Previous.Enabled = false;
                        break;
                    }
                case WizardPanel.Errors:
                    {
                        this.Previous.Enabled = false;
                        this.Next.Enabled = false;
                        break;
                    }
                // Every middle step allows moving both ways.
                default:
                    this.Previous.Enabled = true;
                    this.Next.Enabled = true;
                    break;
            }

            // Show new panel
            ctrShow.Visible = true;
            CurrentWizardPanel = panel;
        }

        #region Install & Update

        /// <summary>
        /// Execute each sql scripts
        /// </summary>
        private bool InstallDatabase()
        {
            // Any exception outside the plugin block below is reported and gives false.
            try
            {
                // Maps each script value to a comma list of plugin codes that the script installs.
                NameValueCollectionConfig pluginConfig = (NameValueCollectionConfig)ConfigManager.GetConfig("../install/install");

                string tableStr = "";
                foreach (ListItem item in scriptList.Items)
                {
                    if (item.Selected)
                    {
                        // Scripts run in list order and the first failure stops the loop with
                        // false. Scripts already run and settings already written stay in place.
                        if (!ExecuteSqlInFile(Server.MapPath("sqlscripts/" + item.Value + ".sql")))
                        {

                            return false;
                        }
                        else
                        {
                            // Installing the user script also turns on member settings in the site
                            // config.
                            if (item.Value == "user")
                            {
                                //开启会员功能
                                MetaConfig.SetValue("appsettings", "member", "1");
                                MetaConfig.SetValue("generator", "会员", "Meta.Member.Generat,Meta.Member");
                            }

                            // Written after each successful script; the value is always SqlServer.
                            MetaConfig.SetValue("data", "dbtype", "SqlServer");

                            string tables = pluginConfig.Get(item.Value);

                            if (!string.IsNullOrEmpty(tables))
                            {
                                // Builds one comma list across scripts. For example, x,y from one
                                // script and z from another give x,y,z.
                                if (tableStr.Length > 0)
                                    tableStr += ",";

                                tableStr += tables;
                            }
                        }
                    }


                }

                // Enable the plugins that belong to the installed scripts
                try
                {
                    // With no plugin codes, tableStr is empty and the split yields one empty
                    // string.
                    string[] strTables = tableStr.Split(',');
                    ContentConfig cfg = ContentConfig.GetConfig();
                    foreach (PluginItem item in cfg.Items)
                    {
                        // Only plugins whose Code is in the collected list are enabled; others
                        // keep their current state.
                        if (StringHelper.InArray(item.Code, strTables, false))
                        {
                            item.Enabled = true;
                        }
                    }
                    ConfigManager.SaveConfig(cfg);
                }
                catch
                {
                }


                // Update webconfig
                UpdateWebConfig();

                // The result of UpdateWebConfig is not checked, so success here depends only on
                // the scripts.
                return true;
            }
            catch (Exception ex)
            {
                ReportException("InstallDatabase", ex);
                return false;
            }
        }


        #endregion

        #region Various helper

        // This method opens the web.config & upgrades the database 
        // connection string
        protected bool UpdateWebConfig()
        {
            // Errors are reported through ReportException, and the method returns true on every
            // path.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                if (xmldoc == null)
                    return false;
                //  Must be preserved, if we want to use the web.config file later
                xmldoc.PreserveWhitespace = true;

                string configPath = HttpContext.Current.Server.MapPath("../web.config");
                xmldoc.Load(configPath);
                bool modified = false;

                XmlNode cfg = xmldoc.DocumentElement;
                XmlNode appSettings = null;
                // Only the first connectionStrings child of the root element is used.
                foreach (XmlNode node in cfg.ChildNodes)
                {
                    if (node.Name == "connectionStrings")
                    {
                        appSettings = node;
                        break;
                    }
                }


                // When web.config has no connectionStrings element, appSettings is null here, and
                // the resulting exception is reported by the outer catch.
                foreach (XmlNode node in appSettings)
                {
                    if (node.Name == "add")
                    {
                        XmlAttribute attr = node.Attributes["name"];
                        // Every add entry named metasql that has a connectionString attribute gets
                        // the connection string built from the wizard's fields.
                        if (attr != null && attr.Value == "metasql")
                        {
                            XmlAttribute attrConnectionString = node.Attributes["connectionString"];
                            if (attrConnectionString != null)
                            {
                                attrConnectionString.Value = GetDatabaseConnectionString();
                                modified = true;
                            }

                        }
                    }
                }

                // Add the key
                if (!modified)
                {
                    // With no matching entry, a new add element named metasql is appended; any
                    // failure here is ignored.
                    try
                    {
                        XmlNode elem = appSettings.OwnerDocument.CreateNode(XmlNodeType.Element, "add", appSettings.NamespaceURI);

                        XmlAttribute keyAttr = appSettings.OwnerDocument.CreateAttribute("name");
                        keyAttr.Value = "metasql";
                        XmlAttribute valueAttr = appSettings.OwnerDocument.CreateAttribute("connectionString");
                        valueAttr.Value = GetDatabaseConnectionString();
                        //Append Attributes and Element
                        elem.Attributes.Append(keyAttr);
                        elem.Attributes.Append(valueAttr);
                        appSettings.AppendChild(elem);
                        modified = true;
                    }
                    catch { }


                }

                // The web.config has been modified
                if (modified)
                {
                    // The document is written as UTF-8 with indentation, and the writer is closed
                    // even when Save throws.
                    XmlTextWriter writer = new XmlTextWriter(configPath, System.Text.Encoding.UTF8);
                    writer.Formatting = System.Xml.Formatting.Indented;
                    try
                    {
                        xmldoc.Save(writer);
                    }
                    finally
                    {
                        writer.Close();
                    }
                    // UpdatedConfigFile is true only when the file was written; NextPanel shows
                    // warningcfig when it stays false.
                    Languages.Instance().Cultrue = this.languageSelect.SelectedValue;
                    UpdatedConfigFile = true;
                }

            }
            catch (Exception ex)
            {
                ReportException("UpdateWebConfig", ex);
            }
            return true;
        }


        // Creates the administrator account and saves the site settings
        protected bool CreateAdminUser(string username, string password, string email)
        {
            bool success = false;
            UserCreateStatus status;
            try
            {
                // A status other than Success becomes an exception whose message is the status
                // name.
                Users.CreateUser(username, username, password, email, "??", "!!", 1, 1, out status);
                if (status != UserCreateStatus.Success)
                    throw new Exception(status.ToString());

                Meta.Generating.GeneratConfig cfg = GeneratConfig.GetConfig();
                // The application path's length is cut off the end of the site URL text, and the
                // request scheme is put in front. For text ending in /cms with an ApplicationPath
                // of /cms, those four characters are removed.
                cfg.Hostpath = Request.Url.Scheme + "://" + txtSiteurl.Text.Substring(0, txtSiteurl.Text.Length - MContext.ApplicationPath.Length);
                ConfigManager.SaveConfig(cfg);
                MetaConfig.SetValue("appsettings", "culture", languageSelect.SelectedValue);
                success = true;
            }
            catch (Exception ex)
            {
                // The error is written to the response and also added to the error list, and the
                // method returns false.
                Response.Write(ex.ToString());
                success = false;
                ReportException("CreateAdminUser", ex);
            }
            return success;

        }

        // Executes an sql script file
        public bool ExecuteSqlInFile(string filePath)
        {
            SqlConnection conn = null;
            StreamReader sr = null;
            try
            {
                string sqlBatch = "";

                // A missing file throws into the catch below and is reported like any other error.
                if (!File.Exists(filePath))
                {
                    throw new Exception("文件: " + filePath + "不存在!");
                }

                // Script files are read as GB2312 text.
                sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding("gb2312"));

                conn = new SqlConnection(GetDatabaseConnectionString());

                SqlCommand command = new SqlCommand();

                conn.Open();

                command.Connection = conn;
                command.CommandType = System.Data.CommandType.Text;

                // Batches run one at a time on one connection without a transaction, so a failing
                // batch stops the rest and leaves earlier batches applied.
                while ((sqlBatch = ReadNextSqlFromStream(sr)) != null)
                {
                    // Patch for prefix

                    command.CommandText = sqlBatch.Replace("{prefix}", DataHelper.Tableprefix);
                    // {prefix} in each batch is replaced by the configured table prefix before it
                    // runs.
                    command.ExecuteNonQuery();

                }
                return true;
            }
            catch (Exception ex)
            {
                ReportException("ExecuteSqlInFile", "Error in file:" + filePath + "<br/>Message:" + ex.Message);
                return false;
            }
            finally
            {
                // The connection and reader are closed on success and on failure.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();

                if (sr != null)
                    sr.Close();

            }
        }

        /// <summary>
        /// Returns the next batch of lines before a GO line, each line ending with a newline. At
        /// end of file it returns what was collected, or null when nothing was.
        /// </summary>
        private static string ReadNextSqlFromStream(StreamReader _reader)
        {
            try
            {
                StringBuilder _sb = new StringBuilder();
                while (true)
                {
                    string _line = _reader.ReadLine();
                    if (_line == null)
                    {
                        if (_sb.Length > 0)
                            return _sb.ToString();
                        else
                            return null;
                    }

                    // Only trailing spaces are trimmed and the test ignores case, so go or GO on
                    // its own line splits batches, but an indented GO does not.
                    if (_line.TrimEnd().ToUpper() == "GO")
                        break;

                    _sb.Append(_line + Environment.NewLine);
                }
                return _sb.ToString();
            }
            catch (Exception)
            {
                // A read error returns null, which the caller treats as the end of the script.
                return null;
            }
        }

        protected string GetConnectionString()
        {
            // Built only from the server, login and password boxes, with SQL Server login fields
            // and no database.
            return string.Format("Server={0}; user id={1};password={2};", db_server.Text, db_login.Text, db_password.Text);
        }

        protected string GetDatabaseConnectionString()
        {
            // Adds the database picked in db_name_list, for example Server=s; user
            // id=u;password=p;database=d; .
            return string.Format("{0}database={1}; ", GetConnectionString(), db_name_list.SelectedValue);
        }

        /// <summary>
        /// Only checks that the server accepts the login; the connection is opened and closed at
        /// once.
        /// </summary>
        private bool ValidateConnectToDb(out string errorMessage)
        {
            try
            {
                SqlConnection conn = new SqlConnection(GetConnectionString());
                conn.Open();
                conn.Close();
                errorMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        private bool ValidateSelectDb(out string errorMessage)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(GetDatabaseConnectionString()))
                {
                    conn.Open();
                    conn.Close();
                }
                errorMessage = "";
                return true;
            }
            catch (SqlException sqlEx)
            {

                int sqlError = sqlEx.Number;

                // login failed for user 'DOMAIN\\username'. 
                // Reason: failed to open the explicitly specified database.
                if (sqlError == 4060)
                {

                    // With the first db_Connect option selected, the message names the account the
                    // process runs under.
                    if (db_Connect.SelectedIndex == 0)
                        errorMessage = Environment.UserName + " to the list of authorized logins";
                    else
                        errorMessage = sqlEx.Message;
                }
                else
                {
                    // Other SQL errors show the error number and message, followed by the full
                    // connection string.
                    errorMessage = string.Format("Number:{0}:<br/>Message:{1}", sqlEx.Number, sqlEx.Message + GetDatabaseConnectionString());
                }

                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        private bool ValidateSelectDbListDatabases(out string errorMessage)
        {
            try
            {
                SqlConnection conn = new SqlConnection(GetConnectionString());

                // Lists databases from master, so the login only needs access to master at this
                // point.
                SqlCommand cmd = new SqlCommand("select name from master..sysdatabases order by name asc", conn);

                conn.Open();
                conn.ChangeDatabase("master");

                SqlDataReader dr = cmd.ExecuteReader();

                db_name_list.Items.Clear();
                while (dr.Read())
                {
                    string dbname = dr["name"] as string;
                    // The system databases master, msdb, tempdb and model are left out of the
                    // list.
                    if (dbname != null && dbname != "master" && dbname != "msdb" && dbname != "tempdb" && dbname != "model")
                    {
                        db_name_list.Items.Add(dbname);
                    }
                }
                conn.Close();
                errorMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        private bool CheckLoginValid()
        {
            // Administrator fields are checked only when the first script option exists and is
            // selected; otherwise the step passes.
            if (scriptList.Items.Count == 0 || !scriptList.Items[0].Selected)
                return true;

            // Checks run in the order user name, email, password. The first failure marks its
            // validator invalid and stops.
            if (txtUsername.Text.Trim().Length == 0)
            {
                req_username.IsValid = false;
                return false;
            }
            if (txtEmail.Text.Trim().Length == 0)
            {
                req_email.IsValid = false;
                return false;
            }

            if (!CheckPassword(txtPassword.Text))
            {
                req_password.IsValid = false;
                return false;
            }

            return true;
        }

        private bool CheckPassword(string pwd)
        {
            // Passwords shorter than six characters fail.
            if (pwd.Length < 6)
                return false;

            bool letter = true;
            bool number = true;
            bool other = false;

            foreach (char c in pwd)
            {
                // Past the length check, the result depends only on whether some character is a
                // symbol, punctuation mark or digit. For example, abcdef fails and abcde1 passes.
                if (Char.IsSymbol(c) || Char.IsPunctuation(c) || Char.IsNumber(c))
                {
                    other = true;
                    break;
                }

            }

            if (letter && number && other)
                return true;
            else
                return false;
        }

        #endregion
        #endregion

        #region Button handlers
        public void NextPanel(object sender, EventArgs e)
        {
            // Find error messages
            string errorMessage = "";
            // Each case validates the step shown now; on failure it stays on that step and shows
            // the error text.
            switch (CurrentWizardPanel)
            {
                case WizardPanel.Welcome:
                    {
                        SetActivePanel(WizardPanel.License, License);
                        break;
                    }
                case WizardPanel.License:
                    {
                        // Without the agreement box checked, the wizard stays on License.
                        if (chkIAgree.Checked)
                        {
                            SetActivePanel(WizardPanel.ConnectToDb, ConnectToDb);
                        }
                        break;
                    }
                case WizardPanel.ConnectToDb:
                    {
                        if (ValidateConnectToDb(out errorMessage))
                        {
                            // The database list must be filled before SelectDb or ScriptOptions is
                            // shown, because both rely on db_name_list.
                            if (ValidateSelectDbListDatabases(out errorMessage))
                            {
                                // 是否跳过选数据库
                                if (Request.QueryString[DATABASE] == null || Request.QueryString[DATABASE] == string.Empty)
                                    SetActivePanel(WizardPanel.SelectDb, SelectDb);
                                else
                                {
                                    try
                                    {
                                        // Setting a value that is not in the list throws, and the
                                        // catch falls back to showing SelectDb.
                                        db_name_list.SelectedValue = HttpUtility.UrlDecode(Request.QueryString[DATABASE]);
                                        SetActivePanel(WizardPanel.ScriptOptions, ScriptOptions);
                                    }
                                    catch
                                    {
                                        SetActivePanel(WizardPanel.SelectDb, SelectDb);
                                    }
                                }
                            }
                            else
                            {
                                lblErrMsgConnect.Text = errorMessage;
                            }


                        }
                        else
                        {
                            lblErrMsgConnect.Text = errorMessage;
                        }

                        break;
                    }
                case WizardPanel.SelectDb:
                    {
                        if (ValidateSelectDb(out errorMessage))
                        {
                            SetActivePanel(WizardPanel.ScriptOptions, ScriptOptions);

                        }
                        else
                        {
                            lblErrMsg.Text = errorMessage;
                        }

                        break;
                    }
                case WizardPanel.ScriptOptions:
                    {
                        // The first script option decides whether the administrator step follows;
                        // without it the wizard goes straight to Done.
                        if (scriptList.Items.Count>0 && scriptList.Items[0].Selected)
                        {
                            if (txtSiteurl == null)
                                break;

                            string host = Request.Url.Host;

                            // The port is added to the host unless it is 80. With port 8080 and
                            // application path /cms, the site URL becomes host:8080/cms.
                            if (Request.Url.Port != 80)
                                host += (":" + Request.Url.Port);
                            string basedir = Request.ApplicationPath;
                            // A trailing slash is removed, so an application at the root adds
                            // nothing after the host.
                            if (basedir.EndsWith("/"))
                                basedir = basedir.Remove(basedir.Length - 1, 1);

                            txtSiteurl.Text = host + basedir;

                            if (InstallDatabase())
                            {
                                SetActivePanel(WizardPanel.CreateAdministrator, CreateAdministrator);

                                // The warning shows when web.config was not rewritten in this
                                // session.
                                if (!UpdatedConfigFile)
                                {
                                    warningcfig.Visible = true;
                                }
                            }
                            else
                            {
                                lstMessages.DataSource = errmsgArray;
                                lstMessages.DataBind();
                                SetActivePanel(WizardPanel.Errors, Errors);
                            }
                        }
                        else
                        {
                            // The Done step is reached here without creating an administrator.
                            if (InstallDatabase())
                            {
                                SetActivePanel(WizardPanel.Done, Done);
                            }
                            else
                            {
                                lstMessages.DataSource = errmsgArray;
                                lstMessages.DataBind();
                                SetActivePanel(WizardPanel.Errors, Errors);
                            }
                        }
                        break;
                    }
                case WizardPanel.CreateAdministrator:
                    {
                        // A failed check or a failed account creation leaves the wizard on
                        // CreateAdministrator.
                        if (CheckLoginValid())
                        {
                            if (CreateAdminUser(txtUsername.Text, txtPassword.Text, txtEmail.Text))
                            {
                                SetActivePanel(WizardPanel.Done, Done);
                            }
                        }

                        break;
                    }
                case WizardPanel.Done:
                    break;
            }

        }

        /// <summary>
        /// Mirrors NextPanel. Welcome and Errors have no case, so Previous does nothing there.
        /// </summary>
        public void PreviousPanel(object sender, EventArgs e)
        {
            switch (CurrentWizardPanel)
            {
                case WizardPanel.License:
                    SetActivePanel(WizardPanel.Welcome, Welcome);
                    break;
                case WizardPanel.ConnectToDb:
                    SetActivePanel(WizardPanel.License, License);
                    break;
                case WizardPanel.SelectDb:
                    SetActivePanel(WizardPanel.ConnectToDb, ConnectToDb);
                    break;
                case WizardPanel.ScriptOptions:
                    {
                        // When the database came from the query string SelectDb was skipped, so
                        // Previous goes back to ConnectToDb.
                        if (Page.Request.QueryString[DATABASE] == null || Page.Request.QueryString[DATABASE] == string.Empty)
                            SetActivePanel(WizardPanel.SelectDb, SelectDb);
                        else
                            SetActivePanel(WizardPanel.ConnectToDb, ConnectToDb);
                    }
                    break;
                case WizardPanel.CreateAdministrator:
                    SetActivePanel(WizardPanel.ScriptOptions, ScriptOptions);
                    break;
                // From Done the wizard returns to database selection.
                case WizardPanel.Done:
                    SetActivePanel(WizardPanel.SelectDb, SelectDb);
                    break;
            }
        }

        #endregion

    }

}
