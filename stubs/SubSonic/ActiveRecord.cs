// Stand-in for SubSonic's ActiveRecord, which NuGet here does not serve: records saved to and loaded
// from the database named by the DatabaseConnection connection string, through MySqlConnector.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;

using MySqlConnector;

namespace SubSonic
{
    /// <summary>
    /// A row of the table named as T, with a column for each public property that T declares and an
    /// AUTO_INCREMENT key Id.
    /// </summary>
    public abstract class ActiveRecord<T> where T : ActiveRecord<T>, new()
    {
        private static readonly PropertyInfo[] Columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

        /// <summary>
        /// True until the record is saved or loaded.
        /// </summary>
        public bool IsNew { get; private set; } = true;

        /// <summary>
        /// Inserts the record and takes the Id that the database gave it.
        /// </summary>
        public void Save()
        {
            PropertyInfo[] values = Columns.Where(column => column.Name != "Id").ToArray();
            string sql = "INSERT INTO `" + typeof(T).Name + "` (" + string.Join(", ", values.Select(column => "`" + column.Name + "`"))
                + ") VALUES (" + string.Join(", ", values.Select(column => "@" + column.Name)) + ")";

            using (MySqlConnection connection = Open())
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                foreach (PropertyInfo column in values)
                    command.Parameters.AddWithValue("@" + column.Name, column.GetValue(this) ?? DBNull.Value);

                command.ExecuteNonQuery();
                typeof(T).GetProperty("Id").SetValue(this, (int)command.LastInsertedId);
            }

            IsNew = false;
        }

        /// <summary>
        /// The first record, by Id, whose column equals value; null when there is none.
        /// </summary>
        public static T LoadByParam(string column, object value)
        {
            return FetchByParameter(column, value).FirstOrDefault();
        }

        /// <summary>
        /// All records whose column equals value, ordered by Id.
        /// </summary>
        public static List<T> FetchByParameter(string column, object value)
        {
            List<T> records = new List<T>();
            string sql = "SELECT * FROM `" + typeof(T).Name + "` WHERE `" + column + "` = @value ORDER BY `Id`";

            using (MySqlConnection connection = Open())
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@value", value);

                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T record = new T();
                        foreach (PropertyInfo property in Columns)
                            property.SetValue(record, reader[property.Name] is DBNull ? null : reader[property.Name]);

                        record.IsNew = false;
                        records.Add(record);
                    }
                }
            }

            return records;
        }

        private static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["DatabaseConnection"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
