using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace QuaviNor.Data
{
    /// <summary>
    /// An SQLite database file, opened for each call.
    /// </summary>
    public class Database
    {
        private readonly string connectionString;

        public Database(string file)
        {
            connectionString = "Data Source=" + file + ";Version=3";
        }

        public List<string> ListTable()
        {
            List<string> tables = new List<string>();
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name", connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read()) tables.Add(reader.GetString(0));
                }
            }
            return tables;
        }

        public int ExecuteNonQuery(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }
    }
}
