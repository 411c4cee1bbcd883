/*
 * Runs the admin page for the web shell: a login gate, then an editor for FTP access and database
 * connection strings stored in the application's web.config. The login flag lives in session
 * state, so it persists across postbacks until the session ends. The config file is loaded lazily
 * into one XmlDocument per presenter. GetXmlValue and SaveXmlValue read and change that document
 * in memory, and only SaveConfig writes it back to disk. After a successful login, LoadComplete
 * fills the page controls from the document. SetFTPSettings and SaveSimpleData then edit it, and
 * SaveSimpleData also rewrites a sibling ScormPlayer config directly.
 */
using System;
using System.IO;
using System.Xml;
using Campus.Learning.Web;
using Campus.Utils.Core;
using System.Text;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;

namespace Campus.Learning.Web
{
    public class AdminPresenter : Presenter<IAdminPage>
    {
        private string SessionKeyName = "IsAdminLogged";

        /// <summary>
        /// A missing session entry reads as false, so a new session starts logged out.
        /// </summary>
        public bool IsAdminLogged
        {
            get
            {
                if (Page.Session[SessionKeyName] == null)
                    return false;
                return (bool)Page.Session[SessionKeyName];
            }
            set
            {
                Page.Session[SessionKeyName] = value;
            }
        }

        /// <summary>
        /// All failures, including a wrong password or a malformed stored value, end up as a page
        /// error message rather than an exception to the caller.
        /// </summary>
        public void CheckLogin(string Login, string Password)
        {
            try
            {
                IConfigSettings configSettings = Controller.Services.GetService<IConfigSettings>();
                string logon = configSettings.GetStringItem("GlobalSettings", "AdminAccess");
                // When no admin credentials are configured yet, the first login and password
                // submitted become the stored credentials, are written to web.config immediately,
                // and log the user in.
                if (logon == "")
                {
                    SaveLogin(Login, Password);
                    IsAdminLogged = true;
                    return;

                }

                // The stored value is Base64 of UTF-8 "login\npassword". For example,
                // "admin\nsecret" splits into "admin" and "secret". A value with no newline makes
                // creds[1] throw, and the catch reports that as an error.
                string[] creds = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(logon)).Split('\n');
                string lg = creds[0];
                string ps = creds[1];
                if (lg == Login && ps == Password)
                {
                    IsAdminLogged = true;
                    return;
                }
                // This exception exists only to carry the message into the catch below.
                throw new Exception("Параметры авторизации не верны.");
            }
            catch (Exception e)
            {
                Page.AddErrorMessage(e.Message);
            }
        }

        private XmlDocument _xmlConfig = null;
        private XmlDocument xmlConfig
        {
            get
            {
                if (_xmlConfig == null)
                {
                    _xmlConfig = new XmlDocument();
                    // With no resolver, loading does not fetch external DTDs or entities
                    // referenced by the file.
                    _xmlConfig.XmlResolver = null;
                    // The document is cached for this presenter's lifetime, so later reads see
                    // in-memory edits that have not been saved yet.
                    _xmlConfig.Load(Path.Combine(Controller.ApplicationBasePath, "web.config"));
                }
                return _xmlConfig;
            }
        }

        private void SaveLogin(string Login, string Password)
        {
            string enstr = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Login + "\n" + Password));
            // The XPath targets the value attribute of the AdminAccess entry. If that entry does
            // not exist, nothing changes and no error is raised.
            SaveXmlValue("/configuration/GlobalSettings/add[attribute::key='AdminAccess']/@value", enstr);
            SaveConfig();
        }

        public void SaveConfig()
        {           
            xmlConfig.Save(Path.Combine(Controller.ApplicationBasePath, "web.config"));
        }

        /// <summary>
        /// Updates every node matching the XPath. A query with no matches leaves the document
        /// unchanged and does not throw, because the loop body never runs. For an attribute node,
        /// setting InnerText sets the attribute's value.
        /// </summary>
        public void SaveXmlValue(string xPath, string value)
        {
            foreach (XmlNode node in xmlConfig.SelectNodes(xPath))
            {
                if (node == null)
                    throw new TracedException("Узел '{0}' не найден.", xPath);

                if (node != null)
                    node.InnerText = value;
                else
                    node.Value = value;
            }
        }

        public override void LoadComplete()
        {
            base.LoadComplete();

            // Only a logged-in admin gets the config view and populated controls. Everyone else
            // sees the login form.
            if (IsAdminLogged)
            {
                Page.ShowConfig();
                InitControls();
            }
            else
                Page.ShowLogin();
        }

        private void InitControls()
        {
            try
            {
                IConfigSettings configSettings = Controller.Services.GetService<IConfigSettings>();
                string ftplogon = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(configSettings.GetStringItem("GlobalSettings", "FTPAccess")));
                string ftpServer = ftplogon.Split(';')[0];
                string ftpLogin = ftplogon.Split(';')[1];
                string ftpPassword = "";

                if (ftplogon.Split(';').Length > 2)
                    ftpPassword = ftplogon.Split(';')[2];

                // The server field shown to the user is replaced by the pipeline command's
                // InitializeString, which SetFTPSettings writes from the raw server input.
                ftpServer = GetXmlValue("/configuration/PipeLineSection/DefaultProductLoader/command[child::ClassName='Campus.Catalog.Converter.Common.TFTPFileNameGenerator']/InitializeString");


                Page.SetControlValue("txtFTPServer", ftpServer);
                Page.SetControlValue("txtFTPLogin", ftpLogin);
                Page.SetControlValue("txtFTPPassword", ftpPassword);
                // GetXmlValue throws on a missing node, so one absent database entry stops the
                // remaining controls from being filled.
                Page.SetControlValue("txtdbProgressRegister", GetXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbProgressRegister']/@ConnectionString"));
                Page.SetControlValue("txtdbCatalog", GetXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbCatalog']/@ConnectionString"));
                Page.SetControlValue("txtdbBELRONOResult", GetXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbBELRONOResult']/@ConnectionString"));
                Page.SetControlValue("txtdbScormPlayer", GetXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbScormPlayer']/@ConnectionString"));
            }
            catch (Exception e)
            {
                Page.AddErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Unlike SaveXmlValue, a missing node here is an error. The node's InnerText gives the
        /// attribute value for attribute nodes and the text content for elements.
        /// </summary>
        private string GetXmlValue(string xPath)
        {
            var node = xmlConfig.SelectSingleNode(xPath);
            if (node == null)
                throw new TracedException("Узел '{0}' не найден.", xPath);

            if (node != null)
                return node.InnerText;
            else
                return node.Value;
        }

        public void SetFTPSettings(string server, string login, string password)
        {
            try
            {
                if ((server == null) || (server.Length == 0)) throw new TracedException("Имя FPT сервера должно быть задано");
                if ((login == null) || (login.Length == 0)) throw new TracedException("Имя пользователя для FPT сервера должно быть задано");
                // A relative or malformed server string makes the Uri constructor throw, and the
                // error is reported on the page.
                var fptUri = new Uri(server);
                string ftplogon = "ftp://" + fptUri.Host;
                if (fptUri.Port != 21)
                    ftplogon = ftplogon + ":" + fptUri.Port.ToString();
                
                ftplogon = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ftplogon + ";" + login + ";" + password));

                SaveXmlValue("/configuration/GlobalSettings/add[attribute::key='FTPAccess']/@value", ftplogon);
                // Both edits stay in memory until SaveConfig is called.
                SaveXmlValue("//command[child::ClassName='Campus.Catalog.Converter.Common.TFTPFileNameGenerator']/InitializeString", server);
            }
            catch (Exception e)
            {
                Page.AddErrorMessage(e.Message);
            }
        }

        public void SaveSimpleData()
        {
            // These four updates change only the in-memory web.config, which needs SaveConfig to
            // persist.
            SaveXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbProgressRegister']/@ConnectionString", Page.GetControlValue("txtdbProgressRegister"));
            SaveXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbCatalog']/@ConnectionString", Page.GetControlValue("txtdbCatalog"));
            SaveXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbBELRONOResult']/@ConnectionString", Page.GetControlValue("txtdbBELRONOResult"));
            SaveXmlValue("/configuration/DataBaseSection/DataBase[attribute::DataBaseName='dbScormPlayer']/@ConnectionString", Page.GetControlValue("txtdbScormPlayer"));

            // Resolves to ../ScormPlayer/web.config relative to the application base path.
            string scormPlayerConfigPath = Path.Combine(Path.Combine(Controller.ApplicationBasePath, ".."), Path.Combine("ScormPlayer", "web.config"));
            if (File.Exists(scormPlayerConfigPath))
            {
                XmlDocument xmlScormPlayerConfig = new XmlDocument();
                xmlScormPlayerConfig.XmlResolver = null;
                xmlScormPlayerConfig.Load(scormPlayerConfigPath);
                // The learningComponentsConnnectionString key must already exist in that file.
                // Unlike the main config, this file is saved at once.
                var learningComponentsConnnectionStringNode = xmlScormPlayerConfig.SelectSingleNode("/configuration/appSettings/add[attribute::key='learningComponentsConnnectionString']/@value");
                learningComponentsConnnectionStringNode.InnerText = Page.GetControlValue("txtdbScormPlayer");
                xmlScormPlayerConfig.Save(scormPlayerConfigPath);
            }
        }
    }
}
