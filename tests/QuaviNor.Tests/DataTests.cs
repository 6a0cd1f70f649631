/*
 * Tests Profile's store and restore, keyed by name and instance, and FormCreateTable against a
 * SQLite file. Columns are read back from the file with Mono.Data.Sqlite apart from Database, so
 * the form's effect is checked in the stored schema itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using QuaviNor.Data;
using Xunit;

namespace QuaviNor.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void StoredProfileRestoresForSameNameAndInstanceOnly()
        {
            // A Guid in the name keeps each run's stored profile apart from earlier runs.
            string name = "ProfileTest" + Guid.NewGuid().ToString("N");
            Profile stored = new Profile(name, 1, 2);
            stored.WriteProfileInt("i", 42);
            // A value holding '=' and a space checks that stored text comes back unchanged.
            stored.WriteProfileString("s", "a=b c");
            stored.WriteProfileBool("b", true);
            stored.StoreProfile();

            Profile same = new Profile(name, 1, 2);
            same.RestoreProfile();
            Assert.Equal(42, same.GetProfileInt("i", 0));
            Assert.Equal("a=b c", same.GetProfileString("s"));
            Assert.True(same.GetProfileBool("b"));

            // Same name with 3 instead of 2 restores nothing: the given defaults 7 and "d" come
            // back, a missing string is empty, and a missing bool is false unless true is given as
            // default.
            Profile other = new Profile(name, 1, 3);
            other.RestoreProfile();
            Assert.Equal(7, other.GetProfileInt("i", 7));
            Assert.Equal("", other.GetProfileString("s"));
            Assert.Equal("d", other.GetProfileString("s", "d"));
            Assert.False(other.GetProfileBool("b"));
            Assert.True(other.GetProfileBool("b", true));
        }

        [Fact]
        public void RestoreDropsUnstoredWrites()
        {
            Profile profile = new Profile("ProfileTest" + Guid.NewGuid().ToString("N"), 1, 0);
            profile.WriteProfileString("kept", "1");
            profile.StoreProfile();
            profile.WriteProfileString("dropped", "2");
            // Restoring replaces the in-memory values with the stored ones, so the write made
            // after StoreProfile is lost.
            profile.RestoreProfile();
            Assert.Equal("1", profile.GetProfileString("kept"));
            Assert.Equal("", profile.GetProfileString("dropped"));
        }
    }

    public class FormCreateTableTests
    {
        private static FormCreateTable Open(out Database db, out string file)
        {
            file = Path.Combine(Helpers.TempFolder(), "t.db");
            db = new Database(file);
            // Every test starts from one table, Existing, with the single column a TEXT, to
            // compare against afterwards.
            db.ExecuteNonQuery("CREATE TABLE [Existing] (a TEXT)");
            return new FormCreateTable(db);
        }

        private static void AddColumn(FormCreateTable form, string name, string type, string length)
        {
            ((TextBox)Helpers.Field(form, "txtBoxColumnName")).Text = name;
            ((ComboBox)Helpers.Field(form, "cboBoxColumnType")).SelectedItem = type;
            // A null length leaves the length box alone, so the column gets no size, as Age
            // INTEGER below shows.
            if (length != null) ((TextBox)Helpers.Field(form, "txtBoxLength")).Text = length;
            Helpers.Call(form, "buttonAddColumn_Click", form, EventArgs.Empty);
        }

        private static List<string> Columns(string file, string table)
        {
            List<string> columns = new List<string>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                SqliteCommand command = new SqliteCommand("SELECT name, type FROM pragma_table_info(@table)", connection);
                command.Parameters.AddWithValue("@table", table);
                using (SqliteDataReader reader = command.ExecuteReader())
                    while (reader.Read()) columns.Add(reader.GetString(0) + " " + reader.GetString(1));
            }
            return columns;
        }

        [Fact]
        public void CreateMakesTheTableWithTheAddedColumns()
        {
            Database db; string file;
            FormCreateTable form = Open(out db, out file);
            ((TextBox)Helpers.Field(form, "txtBoxTableName")).Text = "People";
            AddColumn(form, "Name", "TEXT", "80");
            AddColumn(form, "Age", "INTEGER", null);
            Helpers.Call(form, "btnCreateTable_Click", form, EventArgs.Empty);
            // The new table must appear beside the one created in Open.
            Assert.Equal(new[] { "Existing", "People" }, db.ListTable());
            // The length 80 becomes part of the declared type, TEXT(80).
            Assert.Equal(new[] { "Name TEXT(80)", "Age INTEGER" }, Columns(file, "People"));
        }

        /// <summary>
        /// Three refusals: an empty name, the name of the existing table in another case, and a new
        /// name with no columns; each must show exactly one message box and change nothing.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("EXISTING", true)]
        [InlineData("Other", false)]
        public void RefusedCreateLeavesTheDatabaseUnchanged(string table, bool withColumn)
        {
            Database db; string file;
            FormCreateTable form = Open(out db, out file);
            ((TextBox)Helpers.Field(form, "txtBoxTableName")).Text = table;
            if (withColumn) AddColumn(form, "A", "TEXT", null);
            using (Helpers.MessageBoxes boxes = new Helpers.MessageBoxes())
            {
                Helpers.Call(form, "btnCreateTable_Click", form, EventArgs.Empty);
                // MessageBoxes counts the boxes shown while it is alive.
                Assert.Equal(1, boxes.Count);
            }
            Assert.Equal(new[] { "Existing" }, db.ListTable());
            // The Existing table keeps its single column, so a refused create did not alter it
            // either.
            Assert.Equal(new[] { "a TEXT" }, Columns(file, "Existing"));
        }
    }
}
