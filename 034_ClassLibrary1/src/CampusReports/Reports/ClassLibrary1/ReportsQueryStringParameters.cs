/*
 * Holds one report request: connection string, report file name, auth token, hyperlink target,
 * caching and signing flags, plus a name-to-value parameter map whose lookups ignore case. Server,
 * Database, User, Password and Trusted are parsed from ConnectionString on every read and are
 * excluded from JSON and XML. As a result, only the stored values and the public map travel when
 * HttpHelper packs an instance.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Campus.Utils.Core.Reports
{
    [Serializable]
    public class ReportsQueryStringParameters
    {
        /// <summary>
        /// The map is a public field so that Json.NET includes it when the object is packed into a
        /// URL.
        /// </summary>
        public Dictionary<string, string> _parameters;

        public ReportsQueryStringParameters()
        {
            _parameters = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        [JsonIgnore()]
        [XmlIgnore()]
        public bool HasParameters { get { return _parameters.Count > 0; } }


        [JsonIgnore()]
        [XmlIgnore()]
        public string this[string parameterName]
        {
            // Lookup ignores case, and an unknown name returns null instead of throwing.
            get { return _parameters.ContainsKey(parameterName) ? _parameters[parameterName] : null; }
        }

        [JsonIgnore]
        [XmlIgnore]
        public IEnumerable<string> ParameterNames { get { return _parameters.Keys; } }

        /// <summary>
        /// Each of these getters builds a new SqlConnectionStringBuilder, so a malformed
        /// ConnectionString makes it throw an ArgumentException.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Server { get { return new SqlConnectionStringBuilder { ConnectionString = ConnectionString }.DataSource; } }
        [JsonIgnore]
        [XmlIgnore] 
        public string Database { get { return new SqlConnectionStringBuilder { ConnectionString = ConnectionString }.InitialCatalog; } }
        [XmlIgnore]
        [JsonIgnore]
        public string User { get { return new SqlConnectionStringBuilder { ConnectionString = ConnectionString }.UserID; } }
        [JsonIgnore]
        [XmlIgnore]
        public string Password { get { return new SqlConnectionStringBuilder { ConnectionString = ConnectionString }.Password; } }
        [JsonIgnore]
        [XmlIgnore]
        public bool Trusted { get { return new SqlConnectionStringBuilder { ConnectionString = ConnectionString }.IntegratedSecurity; } }
        public bool IsCacheable { get; set; }
        public bool IsSignable { get; set; }

        public string ConnectionString { get; set; }
        public string ReportFilename { get; set; }
        public string AuthToken { get; set; }
        public string HyperlinkTarget { get; set; }

        /// <summary>
        /// The first value for a key wins: AddParameter("Year","1") followed by
        /// AddParameter("YEAR","2") keeps "1", since keys ignore case.
        /// </summary>
        public void AddParameter(string key, string value)
        {
            if (!_parameters.ContainsKey(key))
                _parameters.Add(key, value);
        }
    }
}
