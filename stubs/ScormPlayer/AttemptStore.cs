// Stand-in for the store of the Microsoft Learning Components SCORM player (BasicWebPlayer, database dbScormPlayer):
// packages, their activities (manifest items) and the learners' attempts, in the tables that 015 NorlavexTraining and
// 025 TScormPlayer read (schema: 015_LICCORCOMMON/src/LICCORCOMMON/Data/dbScormPlayer.sql, copied to App_Data).
// The .mdb file is an SQLite file, as the Jet stand-in (stubs/Jet) opens it for the web shell.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Xml;
using Mono.Data.Sqlite;

namespace ScormPlayer
{
    /// <summary>
    /// A manifest item of a package (ActivityPackageItem)
    /// </summary>
    public sealed class Activity
    {
        public long Id;
        public string Identifier;
        public string Title;
        public string Href;
        public int Level;
    }

    /// <summary>
    /// The attempt store: the Data Source of appSettings learningComponentsConnnectionString (the key that 032's admin
    /// page writes, AdminPresenter.SaveSimpleData), App_Data/dbScormPlayer.mdb without it
    /// </summary>
    public static class AttemptStore
    {
        private static readonly object Sync = new object();

        private static string FileName
        {
            get
            {
                string name = (string)new DbConnectionStringBuilder { ConnectionString = ConfigurationManager.AppSettings["learningComponentsConnnectionString"] ?? "Data Source=App_Data/dbScormPlayer.mdb" }["Data Source"];
                return Path.Combine(HttpRuntime.AppDomainAppPath, name.Replace('\\', '/'));
            }
        }

        private static SqliteConnection Open()
        {
            string file = FileName;
            bool create = !File.Exists(file);
            if (create)
                Directory.CreateDirectory(Path.GetDirectoryName(file));
            var connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            if (create)
                Execute(connection, File.ReadAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "dbScormPlayer.sql")));
            return connection;
        }

        private static object Execute(SqliteConnection connection, string sql, params object[] args)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.Add(new SqliteParameter("@p" + i, args[i] ?? DBNull.Value));
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// A new attempt of the learner on the package in the folder (its imsmanifest.xml is registered with the attempt)
        /// </summary>
        public static long CreateAttempt(string packagePath, string learnerId, string learnerName)
        {
            string manifestText = File.ReadAllText(Path.Combine(packagePath, "imsmanifest.xml"));
            var manifest = new XmlDocument();
            manifest.LoadXml(manifestText.Substring(manifestText.IndexOf("<manifest", StringComparison.Ordinal)));
            var ns = new XmlNamespaceManager(manifest.NameTable);
            ns.AddNamespace("cp", manifest.DocumentElement.NamespaceURI);

            lock (Sync)
                using (SqliteConnection connection = Open())
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    Execute(connection, "insert into PackageItem (Location) values (@p0)", packagePath);
                    long package = (long)Execute(connection, "select last_insert_rowid()");
                    int order = 0;
                    foreach (XmlElement organization in manifest.SelectNodes("/cp:manifest/cp:organizations/cp:organization", ns))
                        AddItems(connection, manifest, ns, organization, package, null, ref order);
                    Execute(connection, "insert into AttemptItem (PackageId, LearnerId, LearnerName, StartedTimestamp) values (@p0, @p1, @p2, @p3)",
                        package, learnerId, learnerName, DateTime.Now);
                    long attempt = (long)Execute(connection, "select last_insert_rowid()");
                    transaction.Commit();
                    return attempt;
                }
        }

        private static void AddItems(SqliteConnection connection, XmlDocument manifest, XmlNamespaceManager ns, XmlElement parent, long package, long? parentId, ref int order)
        {
            foreach (XmlElement item in parent.SelectNodes("cp:item", ns))
            {
                string href = null;
                string resource = item.GetAttribute("identifierref");
                if (resource != "")
                {
                    var element = (XmlElement)manifest.SelectSingleNode("/cp:manifest/cp:resources/cp:resource[@identifier='" + resource + "']", ns);
                    if (element != null)
                        href = element.GetAttribute("href");
                }
                var title = item.SelectSingleNode("cp:title", ns);
                Execute(connection, "insert into ActivityPackageItem (PackageId, ActivityIdFromManifest, Title, ResourceHref, ParentActivityId, OrderNumber, DataModelCache) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    package, item.GetAttribute("identifier"), title != null ? title.InnerText : "", href, parentId, order++, item.OuterXml);
                long id = (long)Execute(connection, "select last_insert_rowid()");
                AddItems(connection, manifest, ns, item, package, id, ref order);
            }
        }

        /// <summary>
        /// The package folder and the activities of an attempt (in manifest order, with their depth), null if there's no such attempt
        /// </summary>
        public static string GetAttempt(long attempt, List<Activity> activities)
        {
            lock (Sync)
                using (SqliteConnection connection = Open())
                {
                    var location = Execute(connection, "select p.Location from AttemptItem a join PackageItem p on p.Id = a.PackageId where a.Id = @p0", attempt) as string;
                    if (location == null)
                        return null;
                    var levels = new Dictionary<long, int>();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "select i.Id, i.ActivityIdFromManifest, i.Title, i.ResourceHref, i.ParentActivityId from ActivityPackageItem i join AttemptItem a on a.PackageId = i.PackageId where a.Id = @p0 order by i.OrderNumber";
                        command.Parameters.Add(new SqliteParameter("@p0", attempt));
                        using (var reader = command.ExecuteReader())
                            while (reader.Read())
                            {
                                var activity = new Activity { Id = reader.GetInt64(0), Identifier = reader.GetString(1), Title = reader.IsDBNull(2) ? "" : reader.GetString(2), Href = reader.IsDBNull(3) ? null : reader.GetString(3) };
                                activity.Level = reader.IsDBNull(4) ? 0 : levels[Convert.ToInt64(reader.GetValue(4))] + 1;
                                levels[activity.Id] = activity.Level;
                                activities.Add(activity);
                            }
                    }
                    return location;
                }
        }

        /// <summary>
        /// The data model of an activity of the attempt: cmi element name - value
        /// </summary>
        public static Dictionary<string, string> GetValues(long attempt, long activity)
        {
            var values = new Dictionary<string, string>();
            lock (Sync)
                using (SqliteConnection connection = Open())
                {
                    var dataModel = Execute(connection, "select DataModelCache from ActivityAttemptItem where AttemptId = @p0 and ActivityPackageId = @p1", attempt, activity) as string;
                    var sequencing = Execute(connection, "select SequencingDataCache from ActivityAttemptItem where AttemptId = @p0 and ActivityPackageId = @p1", attempt, activity) as string;
                    if (dataModel != null)
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(dataModel);
                        if (doc.DocumentElement.HasAttribute("completionStatus"))
                            values["cmi.completion_status"] = doc.DocumentElement.GetAttribute("completionStatus");
                        int n = 0;
                        foreach (XmlElement interaction in doc.SelectNodes("/item/interactions/interaction"))
                        {
                            values["cmi.interactions." + n + ".id"] = interaction.GetAttribute("id");
                            values["cmi.interactions." + n + ".type"] = interaction.GetAttribute("type");
                            values["cmi.interactions." + n + ".learner_response"] = interaction.GetAttribute("learnerResponse");
                            n++;
                        }
                        values["cmi.interactions._count"] = n.ToString();
                    }
                    if (sequencing != null)
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(sequencing);
                        var scaled = doc.SelectSingleNode("/item/score/@scaled");
                        if (scaled != null)
                            values["cmi.score.scaled"] = scaled.Value;
                    }
                }
            return values;
        }

        /// <summary>
        /// Stores the data model of an activity of the attempt (the values the SCO set through the API)
        /// </summary>
        public static void SetValues(long attempt, long activity, IDictionary<string, string> values)
        {
            var dataModel = new XmlDocument();
            XmlElement item = dataModel.CreateElement("item");
            dataModel.AppendChild(item);
            string completion;
            if (values.TryGetValue("cmi.completion_status", out completion))
                item.SetAttribute("completionStatus", completion);
            XmlElement interactions = dataModel.CreateElement("interactions");
            item.AppendChild(interactions);
            for (int n = 0; values.ContainsKey("cmi.interactions." + n + ".id"); n++)
            {
                XmlElement interaction = dataModel.CreateElement("interaction");
                interaction.SetAttribute("id", values["cmi.interactions." + n + ".id"]);
                string value;
                if (values.TryGetValue("cmi.interactions." + n + ".type", out value))
                    interaction.SetAttribute("type", value);
                if (values.TryGetValue("cmi.interactions." + n + ".learner_response", out value))
                    interaction.SetAttribute("learnerResponse", value);
                interactions.AppendChild(interaction);
            }

            string sequencing = null;
            string scaled;
            if (values.TryGetValue("cmi.score.scaled", out scaled))
            {
                var doc = new XmlDocument();
                XmlElement root = doc.CreateElement("item");
                doc.AppendChild(root);
                XmlElement score = doc.CreateElement("score");
                score.SetAttribute("scaled", scaled);
                root.AppendChild(score);
                sequencing = doc.OuterXml;
            }

            lock (Sync)
                using (SqliteConnection connection = Open())
                {
                    if (Execute(connection, "select Id from ActivityAttemptItem where AttemptId = @p0 and ActivityPackageId = @p1", attempt, activity) == null)
                        Execute(connection, "insert into ActivityAttemptItem (AttemptId, ActivityPackageId, SequencingDataCache, DataModelCache) values (@p0, @p1, @p2, @p3)",
                            attempt, activity, sequencing, dataModel.OuterXml);
                    else
                        Execute(connection, "update ActivityAttemptItem set SequencingDataCache = @p2, DataModelCache = @p3 where AttemptId = @p0 and ActivityPackageId = @p1",
                            attempt, activity, sequencing, dataModel.OuterXml);
                }
        }
    }
}
