/*
 * Checks the XlsxToJson conversion end to end against the data folder in the test output
 * directory. It covers the sheets and columns in the returned JSON, the typed tables left in a
 * PostgreSQL schema named excel, and the empty result for a file that is not a workbook. The
 * database test needs a reachable server.
 */
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Git;
using Server.System;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Server.Tests
{
    public class XlsxToJsonTests
    {
        private static string ChangeScript(string path)
        {
            return new XlsxToJson { repositoryPath = path }.ChangeScript();
        }

        [Fact]
        public void ClientDataHoldsClientAndAllSheetsWithoutServerColumns()
        {
            JObject json = JObject.Parse(ChangeScript(Path.Combine(AppContext.BaseDirectory, "data")));

            // Only the item and unit sheets appear, in that order, and their rows are keyed by
            // index written as a string.
            Assert.Equal(new[] { "item", "unit" }, json.Properties().Select(property => property.Name));
            Assert.Equal("shield", (string)json["item"]["2"]["name"]);
            Assert.Equal("k.png", (string)json["unit"]["1"]["icon"]);
            // The hp column exists in the database table but is left out of the JSON.
            Assert.Null(json["unit"]["1"]["hp"]);
        }

        [Fact]
        public void ServerDataBecomesTypedTablesInExcel()
        {
            using (NpgsqlConnection con = new NpgsqlConnection(Statics.EXCEL_SQL_URL))
            {
                con.Open();
                // Dropping the tables first means the checks below see tables made by this run,
                // not leftovers.
                new NpgsqlCommand("DROP TABLE IF EXISTS excel.shop, excel.unit", con).ExecuteNonQuery();
                ChangeScript(Path.Combine(AppContext.BaseDirectory, "data"));
                using (NpgsqlDataReader reader = new NpgsqlCommand("SELECT flag, big, rate, kind, open, title FROM excel.shop WHERE index = 1", con).ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.True(reader.GetBoolean(0));
                    // 5,000,000,000 is past the int range, so this shows long columns are stored
                    // as 64-bit.
                    Assert.Equal(5000000000L, reader.GetInt64(1));
                    Assert.Equal(1.5f, reader.GetFloat(2));
                    // An enum cell comes back as a 16-bit integer.
                    Assert.Equal((short)2, reader.GetInt16(3));
                    Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), reader.GetDateTime(4));
                    Assert.Equal("it's", reader.GetString(5));
                }
                // An empty time cell is stored as DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, new NpgsqlCommand("SELECT open FROM excel.shop WHERE index = 2", con).ExecuteScalar());
                using (NpgsqlDataReader reader = new NpgsqlCommand("SELECT * FROM excel.unit ORDER BY index", con).ExecuteReader())
                {
                    Assert.Equal(new[] { "index", "name", "hp" }, new[] { reader.GetName(0), reader.GetName(1), reader.GetName(2) });
                    Assert.Equal(3, reader.FieldCount);
                    Assert.True(reader.Read());
                    Assert.Equal(30, reader.GetInt32(2));
                }
            }
        }

        [Fact]
        public void FileThatIsNotAWorkbookGivesNothing()
        {
            // A fresh temporary folder makes the broken file the only one found.
            string path = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(path, "broken.xlsx"), "not a workbook");

            // A failed read gives empty text rather than an exception.
            Assert.Equal("", ChangeScript(path));
        }
    }
}
