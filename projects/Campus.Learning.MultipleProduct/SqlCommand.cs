// Команда SqlClient, которую плеер берет у TDbManager (004 TSqlObjectsFactory), - команда замены MS SQL Server в
// Campus.BaseEngine (stubs/SqlServer), а не одноименный класс System.Data Mono.
extern alias baseengine;

global using SqlCommand = baseengine::System.Data.SqlClient.SqlCommand;
