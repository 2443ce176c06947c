using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Web;
using Meta;
using System.Xml;
using Meta.Web.Configuration;
using FendeVo.Configuration;

namespace FendeVo.Install
{
    /// <summary>
    /// Runs a setup wizard as one page of panels. Each postback moves between panels named after
    /// WizardPanel values. NextPanel and PreviousPanel are wired to the Next and Previous buttons,
    /// and they choose the step to show from CurrentWizardPanel, which is kept in view state.
    /// </summary>
    public class SetupPage : Page
    {
        /// <summary>
        /// Query string key for preselecting a database. When it holds a non-empty value, the
        /// ConnectToDb step tries to select that database and skip SelectDb. Previous from
        /// ScriptOptions then also returns to ConnectToDb.
        /// </summary>
        private const string QSK_DATABASE = "database";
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
        protected System.Web.UI.WebControls.Panel SelectDb;
        protected System.Web.UI.WebControls.Panel Welcome;
        protected System.Web.UI.WebControls.Panel License;
        protected System.Web.UI.WebControls.Panel ConnectToDb;
        protected System.Web.UI.WebControls.Panel CreateSchema;
        protected System.Web.UI.WebControls.Panel Errors;
        protected System.Web.UI.WebControls.Panel Done;
        protected System.Web.UI.WebControls.Panel ScriptOptions;
        protected System.Web.UI.WebControls.Panel pnlConfigDoneUpdating;
        protected System.Web.UI.WebControls.Panel pnlConfigNeedUpdating;
       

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


        /// <summary>
        /// Only UpdateWebConfig sets this, and only after web.config has been written. NextPanel
        /// reads it on the CreateSchema step to choose which config panel to show. A new page
        /// instance serves every request, so it starts false each postback.
        /// </summary>
        private bool updatedConfigFile = false;

        /// <summary>
        /// Holds the InstallerMessage entries for the current request only. Page_Load creates it,
        /// so ReportException needs Page_Load to have run first. NextPanel binds it to lstMessages
        /// when an install fails.
        /// </summary>
        private ArrayList messages;

        /// <summary>
        /// Holds the wizard step across postbacks in view state. The first request has no stored
        /// value, so it reads as Welcome.
        /// </summary>
        public WizardPanel CurrentWizardPanel
        {
            get
            {
                if (ViewState["WizardPanel"] != null)
                    return (WizardPanel)ViewState["WizardPanel"];
                else
                    return WizardPanel.Welcome;
            }
            set
            {
                ViewState["WizardPanel"] = value;
            }
        }

        /// <summary>
        /// Hides six of the panels. SelectDb, ScriptOptions and the two config panels keep their
        /// visibility.
        /// </summary>
        private void HideAllPanels()
        {
            Welcome.Visible = false;
            License.Visible = false;
            ConnectToDb.Visible = false;
            CreateSchema.Visible = false;
            Done.Visible = false;
            Errors.Visible = false;
        }
        /// <summary>
        /// Recreates the message list on every request. Only the first request shows Welcome; after
        /// that, panel visibility comes back from view state and is changed by the button handlers.
        /// </summary>
        public void Page_Load()
        {
            messages = new ArrayList();

            if (!Page.IsPostBack)
            {
                SetActivePanel(WizardPanel.Welcome, Welcome);
            }
        }
        /// <summary>
        /// Records only the exception's Message, so the stack trace and inner exceptions are not
        /// kept.
        /// </summary>
        public void ReportException(string module, Exception e)
        {
            ReportException(module, e.Message);
        }
        public void ReportException(string module, string message)
        {
            messages.Add(new InstallerMessage(module, message));
        }

        /// <summary>
        /// Hides the panel whose control ID equals the current step's enum name, sets the buttons
        /// for the new step, shows the target and stores the step. For example, moving from License
        /// to ConnectToDb hides FindControl("License") and the default case enables both buttons.
        /// Panel IDs must match the WizardPanel names or the old panel stays visible.
        /// </summary>
        private void SetActivePanel(WizardPanel panel, Control controlToShow)
        {
            // SchemaExists has no panel field on this page, so the lookup can return null. In that
            // case nothing is hidden.
            Panel p = FindControl(CurrentWizardPanel.ToString()) as Panel;
            if (p != null)
                p.Visible = false;

            switch (panel)
            {
                case WizardPanel.Welcome:
                    Previous.Enabled = false;
                    License.Visible = false;
                    break;
                case WizardPanel.Done:
                    Next.Enabled = false;
                    Previous.Enabled = false;
                    break;
                case WizardPanel.SchemaExists:
                    Previous.Enabled = true;
                    Next.Enabled = false;
                    break;

                case WizardPanel.Errors:
                    Previous.Enabled = false;
                    Next.Enabled = false;
                    break;

                default:
                    Previous.Enabled = true;
                    Next.Enabled = true;
                    break;
            }
            // The target is shown after the old panel is hidden, so setting the current step again
            // leaves its panel visible.
            controlToShow.Visible = true;


            CurrentWizardPanel = panel;
        }

        /// <summary>
        /// Runs every selected script in list order, registers content types for scripts named in
        /// the Install config, creates the admin user when the first item is selected, then updates
        /// web.config. It returns false at the first script that fails, and scripts that ran before
        /// it stay applied. Any other exception is reported and also gives false.
        /// </summary>
        private bool InstallDatabase()
        {
            try
            {
                NameValueConfig config = NameValueConfigManager.GetConfig("../install/Install");
                
                foreach (ListItem li in scriptList.Items)
                {
                    if (li.Selected)
                    {
                        // Item values have the form "script:contentType". For example,
                        // "news:NewsList" gives script "news" and contentTypeName "NewsList",
                        // while a plain "news" uses "news" for both.
                        string[] sqlInfo = li.Value.Split(':');
                        string script = sqlInfo[0];
                        string contentTypeName = sqlInfo.Length > 1 ? sqlInfo[1] : script;


                        // The path is resolved relative to this page's folder, so "news" maps to
                        // sqlscripts/news.sql. A failed script has already added its own message.
                        if (!ExecuteSqlInFile(this.Server.MapPath("sqlscripts/" + script + ".sql")))
                            return false;


                        // The Install config maps a script name to a type name. An empty or
                        // missing entry means this script registers no content type.
                        string typeConfigName = config.Get(script);
                        if (!String.IsNullOrEmpty(typeConfigName))
                        {
                            // Any failure while loading the type, creating it, casting it or
                            // saving the configuration is swallowed here. It neither stops the
                            // install nor adds a message.
                            try
                            {
                                Type typeConfig = Type.GetType(typeConfigName);

                                // The instance is created by full name from the type's own
                                // assembly, which needs a public parameterless constructor. A type
                                // that does not implement IRegister gives null here, and the next
                                // line then throws into the empty catch.
                                IRegister register = typeConfig.Assembly.CreateInstance(typeConfig.FullName) as IRegister;
                                object registed = register.RegisteConfiguration;
                                ContentType type = (ContentType)registed;
                                type.Controls = contentTypeName;

                                ContentConfiguration configs = ContentConfiguration.Current;
                                configs.Items.Add(type);
                                configs.Save();
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // The first list item is the core script. This condition matches the one in
                // CheckLoginValid and the ScriptOptions branch of NextPanel, so the admin account
                // fields are only required and used when that item is selected.
                if (scriptList.Items.Count > 0 && scriptList.Items[0].Selected)
                {
                    if (!CreateAdminUser(txtUsername.Text, txtPassword.Text, txtEmail.Text))
                        return false;

                }

                // This call does not change the value InstallDatabase returns. Its errors go to
                // messages, and updatedConfigFile stays false when it fails.
                UpdateWebConfig();

                return true;

            }
            catch (Exception ex)
            {
                ReportException("InstallDatabase", ex);
                return false;
            }
        }

        /// <summary>
        /// Loads web.config and finds the first connectionStrings child of the root. It sets the
        /// connectionString of every add element named metasql to GetDatabaseConnectionString(), or
        /// appends such an element if none was updated. It then rewrites the file as indented UTF-8
        /// and sets updatedConfigFile.
        /// </summary>
        protected bool UpdateWebConfig()
        {
            
            bool result = false;
            try
            {
                XmlDocument objDOM = new System.Xml.XmlDocument();
                if (objDOM == null)
                {
                    return false;
                }
                // Preserving whitespace keeps the existing layout of the file, and a null resolver
                // stops the load from fetching external resources such as DTDs.
                objDOM.PreserveWhitespace = true;
                objDOM.XmlResolver = null;

                // Load the web.config into memory
                string DBConfigFilePath = System.Web.HttpContext.Current.Server.MapPath("~/web.config");
                objDOM.Load(DBConfigFilePath);

                bool added = false;

                XmlNode section = objDOM.DocumentElement;
                XmlNode prevNode = null;

                // Find the <connectionStrings/> section and its <add/> element where name="metasql"
                foreach (XmlNode node in section.ChildNodes)
                {
                    if (node.Name == "connectionStrings")
                    {
                        prevNode = node;
                        break;
                    }
                }
                // If the root has no connectionStrings child, prevNode is null and this loop
                // throws. The outer catch reports it and the file is left as it was.
                foreach (XmlNode node in prevNode)
                {
                    if (node.Name == "add")
                    {
                        XmlAttribute keyAttrib = node.Attributes["name"];
                        if (keyAttrib != null && keyAttrib.Value == "metasql")         // Found it!
                        {
                            XmlAttribute valAttrib = node.Attributes["connectionString"];
                            // An add named metasql that has no connectionString attribute is not
                            // counted, so a second metasql entry is appended next to it.
                            if (valAttrib != null)
                            {
                                // Update the value
                                valAttrib.Value = GetDatabaseConnectionString();
                                added = true;
                            }
                        }
                    }
                }

                if (!added)
                {
                    try
                    {
                        // Creating the element in the section's namespace keeps it from getting an
                        // empty xmlns when the root declares a namespace.
                        XmlNode node = prevNode.OwnerDocument.CreateNode(XmlNodeType.Element, "add", prevNode.NamespaceURI);
                        XmlAttribute metaAttributeName = prevNode.OwnerDocument.CreateAttribute("name");
                        metaAttributeName.Value = "metasql";
                        XmlAttribute metaAttributeVal = prevNode.OwnerDocument.CreateAttribute("connectionString");
                        metaAttributeVal.Value = GetDatabaseConnectionString();
                        node.Attributes.Append(metaAttributeName);
                        node.Attributes.Append(metaAttributeVal);
                        prevNode.AppendChild(node);
                        added = true;
                    }
                    catch
                    {
                    }
                }

                // The whole file is rewritten. ASP.NET restarts the application when web.config
                // changes.
                if (added)
                {
                    // Save the web.config to the file system
                    XmlTextWriter writer = new System.Xml.XmlTextWriter(DBConfigFilePath, System.Text.Encoding.UTF8);
                    writer.Formatting = System.Xml.Formatting.Indented;
                    objDOM.Save(writer);
                    writer.Close();
                    updatedConfigFile = true;
                }
            }
            catch (Exception ve)
            {
                ReportException("UpdateWebConfig", ve);
            }
            return result;
        }

        /// <summary>
        /// Inserts a user row, then a profile row keyed by the id that the first Insert returns,
        /// then three role links. Every insert uses the selected database. The positional argument
        /// lists must match the column order that DataProvider expects for each table. The password
        /// is passed through Meta.Web.Utils.MD5 before it is stored.
        /// </summary>
        protected bool CreateAdminUser(string username, string password, string email)
        {
            bool success = false;
            DataProvider dp = null;
            try
            {
                string userHost = MContext.Current.IPAddress;
                string encryptedPassword = Meta.Web.Utils.MD5(password);
                string language = GeneralConfig.Language;
                string theme = GeneralConfig.Theme;

                dp = new DataProvider("cms_users", GetDatabaseConnectionString());

                // The returned int becomes the user id for the profile and role rows below.
                int userid = dp.Insert(username, username, encryptedPassword, email, "", "", DateTime.Now, userHost, DateTime.Now, userHost, DateTime.Now, 1, theme, language, 1, 0, 1);

                dp = new DataProvider("cms_profile", GetDatabaseConnectionString());

                dp.Insert(userid, "", 1, DateTime.Now, -1, "", -1, -1, -1, -1, -1,
                    "", "", "", "", "", "", "", "", "", 0);

                // Links the new user to role ids 1, 2 and 3.
                dp = new DataProvider("cms_UsersInRoles", GetDatabaseConnectionString());
                dp.Insert(userid, 1);
                dp.Insert(userid, 2);
                dp.Insert(userid, 3);

                success = true;
            }
            catch (Exception e)
            {
                Response.Write(e.ToString());
                success = false;
                ReportException("CreateAdminUser", e);
            }
            finally
            {
                // Disposes whichever provider dp refers to when the method exits.
                if (dp != null)
                    dp.Dispose();
            }
            return success;
        }


        /// <summary>执行一个包含SQL语句的文件</summary>
        /// <param name="pathToScriptFile">文件物理路径</param>
        public bool ExecuteSqlInFile(string pathToScriptFile)
        {

            // Reads the script as GB2312 and splits it into batches at GO lines using
            // ReadNextStatementFromStream. Each batch runs as a non-query on one open connection
            // to the selected database. There is no transaction, so a failing batch leaves earlier
            // batches applied and the method returns false after reporting the path and message.
            SqlConnection conn = null; 
            try
            {
                StreamReader _reader = null;
                String _sqlStatement = "";
                // A missing file throws here and ends up in the catch below, so it is reported
                // like any SQL error.
                if (!File.Exists(pathToScriptFile))
                    throw new Exception("文件: " + pathToScriptFile + "不存在!");

                _reader = new StreamReader(pathToScriptFile, System.Text.Encoding.GetEncoding("gb2312"));
                conn = new SqlConnection(GetDatabaseConnectionString());
                SqlCommand comm = new SqlCommand();
                conn.Open();
                comm.Connection = conn;
                comm.CommandType = CommandType.Text;

                // A null result ends the loop. ReadNextStatementFromStream also returns null when
                // reading fails, which ends the loop and still returns true.
                while ((_sqlStatement = ReadNextStatementFromStream(_reader)) != null)
                {
                    comm.CommandText = _sqlStatement;
                    comm.ExecuteNonQuery();
                }
                _reader.Close();
                return true;
            }
            catch (Exception ex)
            {
                ReportException("ExecuteSqlInFile", "Error in file:" + pathToScriptFile + "<br/>Message:" + ex.Message);                
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Gathers lines, each followed by a newline, until it reaches a line equal to GO or the
        /// end of the stream. For the lines "CREATE TABLE a(x int)", "GO", "INSERT a VALUES(1)", it
        /// returns the CREATE batch, then the INSERT batch, then null. Two GO lines in a row
        /// produce an empty batch.
        /// </summary>
        private static String ReadNextStatementFromStream(StreamReader _reader)
        {
            try
            {


                StringBuilder _sbLines = new StringBuilder();

                while (true)
                {
                    String _sLine = _reader.ReadLine();

                    if (_sLine == null)
                    {
                        if (_sbLines.Length > 0)
                        {
                            return _sbLines.ToString();
                        }
                        else
                        {
                            return (null);
                        }
                    }

                    // An empty char array makes TrimEnd strip trailing whitespace. The comparison
                    // is case-insensitive, but a line with leading spaces before GO is not treated
                    // as a separator.
                    if (_sLine.TrimEnd(new char[0]).ToUpper() == "GO")
                    {
                        break;
                    }

                    _sbLines.Append(_sLine + Environment.NewLine);
                }

                // Reached only through the GO break, so the separator line itself is never part of
                // a batch.
                return _sbLines.ToString();
            }
            catch
            {
                return (null);
            }
        } // ReadNextStatementFromStream

        /// <summary>
        /// Builds a server-level SQL authentication string from the three text boxes, with no
        /// initial catalog. Each call reads the current box values, which persist across postbacks
        /// in view state.
        /// </summary>
        protected string GetConnectionString()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = db_server.Text;
            builder.UserID = db_login.Text;
            builder.Password = db_password.Text;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Adds the database chosen in db_name_list to the server connection string. With an empty
        /// list, SelectedValue is an empty string and no catalog is set.
        /// </summary>
        protected string GetDatabaseConnectionString()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(GetConnectionString());
            builder.InitialCatalog = db_name_list.SelectedValue;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Succeeds when a connection to the server alone opens. The exception text becomes the
        /// message shown on ConnectToDb.
        /// </summary>
        private bool Validate_ConnectToDb(out string errorMessage)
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

        /// <summary>
        /// Test-opens the selected database. For SQL error number 4060, the message depends on
        /// whether the first db_Connect option is chosen; other SQL errors give the error number
        /// and message.
        /// </summary>
        private bool Validate_SelectDb(out string errorMessage)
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
            catch (SqlException ex)
            {
                int exNum = ex.Number;

                if (exNum == 4060)
                {
                    if (db_Connect.SelectedIndex == 0)
                        errorMessage = "服务器拒绝连接!" + Environment.UserName + " to the list of authorized logins";
                    else
                        errorMessage = "您没有权限登录到指定的数据库。请重新选择选择 !<br />" + ex.Message;

                }
                else
                {
                    errorMessage = String.Format("Number:{0}:<br/>Message:{1}", ex.Number, ex.Message + GetDatabaseConnectionString());

                }

               

                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Lists the databases from master's sysdatabases into db_name_list, leaving out master,
        /// msdb, tempdb and model. The list is cleared first, so returning to this step does not
        /// add duplicates.
        /// </summary>
        private bool Validate_SelectDb_ListDatabases(out string errorMessage)
        {
            try
            {
                //connect to server.. get database list

                SqlConnection conn = new SqlConnection(GetConnectionString());
                String systemDatabaseQuery = "select name from master..sysdatabases order by name asc";
                SqlCommand comm = new SqlCommand(systemDatabaseQuery, conn);

                conn.Open();
                // Switches to master before the query runs, whatever the login's default database
                // is.
                conn.ChangeDatabase("master");
                SqlDataReader dr = comm.ExecuteReader();
                db_name_list.Items.Clear();
                while (dr.Read())
                {
                    string dbname = dr["name"] as string;
                    if (dbname != null &&
                        dbname != "master" &&
                        dbname != "msdb" &&
                        dbname != "tempdb" &&
                        dbname != "model")
                        db_name_list.Items.Add(dbname);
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

        /// <summary>
        /// Checks only when the first script is selected. It checks the username, then the email,
        /// then the password, marks the first failing validator invalid and stops.
        /// txtPasswordconfirm is not compared here.
        /// </summary>
        private bool CheckLoginValid()
        {
            if (scriptList.Items.Count == 0 || !scriptList.Items[0].Selected)
                return true;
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

        /// <summary>
        /// The result depends only on a length of at least 6 and at least one symbol, punctuation
        /// or digit character, because hasLetter and hasUpperLetter start true and are not changed.
        /// For example, "abcdef" fails, "abc12" fails on length, and "abcde1" passes.
        /// </summary>
        private bool CheckPassword(string pwd)
        {
            if (pwd.Length < 6)
                return false;
            bool hasLetter = true;

            bool hasUpperLetter = true;

            bool hasSymbol = false;
            foreach (char c in pwd)
            {
                if (char.IsSymbol(c) || char.IsPunctuation(c) || char.IsNumber(c))
                {
                    hasSymbol = true;
                    break;
                }
            }

            if (hasLetter && hasUpperLetter && hasSymbol)
                return true;

            return false;
        }
        #region Navigation Callbacks
        /// <summary>
        /// Advances from the current step. When validation fails, the step stays the same and the
        /// message goes to a label.
        /// </summary>
        public void NextPanel(Object sender, EventArgs e)
        {
            string errorMessage = "";
            switch (CurrentWizardPanel)
            {
                case WizardPanel.Welcome:
                    SetActivePanel(WizardPanel.License, License);
                    break;

                case WizardPanel.License:
                    // If the box is unchecked, the wizard stays on License and shows no message.
                    if (chkIAgree.Checked)
                    {
                        SetActivePanel(WizardPanel.ConnectToDb, ConnectToDb);
                    }
                    break;

                case WizardPanel.ConnectToDb:
                    if (Validate_ConnectToDb(out errorMessage))
                    {
                        //populate database list
                        if (Validate_SelectDb_ListDatabases(out errorMessage))
                        {
                            // Setting SelectedValue to a name that is not in the list throws. The
                            // catch then falls back to the SelectDb step.
                            if (Request.QueryString[QSK_DATABASE] != null &&
                                Request.QueryString[QSK_DATABASE] != String.Empty)
                            {
                                try
                                {
                                    //populate default
                                    db_name_list.SelectedValue = HttpUtility.UrlDecode(Request.QueryString[QSK_DATABASE]);
                                    //go directly to script selection
                                    SetActivePanel(WizardPanel.ScriptOptions, ScriptOptions);
                                }
                                catch
                                {
                                    SetActivePanel(WizardPanel.SelectDb, SelectDb);
                                }
                                // Leaves the switch so the fallback SelectDb call below does not
                                // override the ScriptOptions step.
                                break;
                            }
                            SetActivePanel(WizardPanel.SelectDb, SelectDb);
                        }
                        else
                        {
                            //Error on password or username or something
                            lblErrMsgConnect.Text = errorMessage;
                        }
                    }
                    else
                    {
                        //Error on password or username or something
                        lblErrMsgConnect.Text = errorMessage;
                    }
                    break;

                case WizardPanel.SelectDb:
                    if (Validate_SelectDb(out errorMessage))
                    {
                        SetActivePanel(WizardPanel.ScriptOptions, ScriptOptions);
                    }
                    else
                    {
                        //Error on password or username or something
                        lblErrMsg.Text = errorMessage;
                    }
                    break;

                case WizardPanel.ScriptOptions:
                    // With the core script selected, the wizard first goes to CreateSchema to
                    // collect the admin account. Otherwise it installs immediately.
                    if (scriptList.Items.Count > 0 && scriptList.Items[0].Selected)
                    {
                        SetActivePanel(WizardPanel.CreateSchema, CreateSchema);

                        if (txtSiteurl != null)
                        {
                            string domain = Request.Url.Host.Replace("www.", String.Empty);
                            string appPath = Request.ApplicationPath;
                            if (appPath.EndsWith("/"))
                                appPath = appPath.Remove(appPath.Length - 1, 1);

                            txtSiteurl.Text = domain + appPath;
                        }

                    }
                    else
                    {
                        if (InstallDatabase())

                        {
                            // This branch shows the config-done panel whether or not
                            // updatedConfigFile was set.
                            pnlConfigDoneUpdating.Visible = true;
                            SetActivePanel(WizardPanel.Done, Done);

                        }
                        else
                        {
                            lstMessages.DataSource = messages;
                            lstMessages.DataBind();
                            SetActivePanel(WizardPanel.Errors, Errors);
                        }
                    }
                    break;
                case WizardPanel.CreateSchema:
                    // When the check fails, the validator that was marked invalid shows its
                    // message and the wizard stays on CreateSchema.
                    if (CheckLoginValid())
                    {
                        if (InstallDatabase())
                        {

                            SetActivePanel(WizardPanel.Done, Done);

                            if (updatedConfigFile)
                            {
                                pnlConfigDoneUpdating.Visible = true;
                                pnlConfigNeedUpdating.Visible = false;
                            }

                        }
                        else
                        {
                            lstMessages.DataSource = messages;
                            lstMessages.DataBind();
                            SetActivePanel(WizardPanel.Errors, Errors);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Steps back along the same path NextPanel uses. Done and SchemaExists return to SelectDb,
        /// while Welcome and Errors fall to the default case and stay put.
        /// </summary>
        public void PreviousPanel(Object sender, EventArgs e)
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
                    // When the query string supplied the database, SelectDb was skipped, so going
                    // back returns to ConnectToDb.
                    if (this.Page.Request.QueryString[QSK_DATABASE] != null &&
                        this.Page.Request.QueryString[QSK_DATABASE] != String.Empty)
                        SetActivePanel(WizardPanel.ConnectToDb, ConnectToDb);
                    else
                        SetActivePanel(WizardPanel.SelectDb, SelectDb);
                    break;
                case WizardPanel.CreateSchema:
                    SetActivePanel(WizardPanel.ScriptOptions, ScriptOptions);
                    break;
                case WizardPanel.Done:
                    SetActivePanel(WizardPanel.SelectDb, SelectDb);
                    break;
                case WizardPanel.SchemaExists:
                    SetActivePanel(WizardPanel.SelectDb, SelectDb);
                    break;
                default:
                    break;
            }
        }
        #endregion

    }


    /// <summary>
    /// Pairs a module name with a message so each item bound to lstMessages can expose both.
    /// </summary>
    public class InstallerMessage
    {
        public string Module;
        public string Message;

        public InstallerMessage(string module, string message)
        {
            Module = module;
            Message = message;
        }
    }
    //Enums
    public enum WizardPanel
    {
        /// <summary>
        /// Member names double as panel control IDs, because SetActivePanel finds the panel to hide
        /// by calling ToString on the current value.
        /// </summary>
        Welcome,
        License,
        ConnectToDb,
        SelectDb,
        ScriptOptions,
        CreateSchema,
        Done,
        SchemaExists,
        Errors
    }

}
