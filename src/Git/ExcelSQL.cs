/*
 * Rebuilds the PostgreSQL schema named excel from parsed sheets. DataUpdate first drops and
 * recreates the schema as its own command. It then builds one script holding a CREATE TABLE and a
 * multi-row INSERT for each sheet, leaves out columns marked client, and runs the script in a
 * single command. SQL column types come from each column's type string, and values are written as
 * literals with text quoted. Callers construct the object with the sheets and then call
 * DataUpdate; errors are logged, not thrown.
 */
using NLog;
using Npgsql;
using Server.System;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Server.Git
{
    public class ExcelSQL
    {
        /// <summary>
        /// Per sheet, variable, type and side are parallel lists indexed by column, and rows maps a
        /// key to a dictionary from column name to cell value.
        /// </summary>
        private  List<Sheet> sheets;
        public ExcelSQL(List<Sheet> sheets)
        {
            this.sheets = sheets;
        }
        public void DataUpdate()
        {
            using (NpgsqlConnection con = new NpgsqlConnection(Statics.EXCEL_SQL_URL))
            {
                try
                {
                    con.Open();
                    StringBuilder sb = new();
                    StringBuilder data;
                    StringBuilder columns;
                    // CASCADE removes every table in the schema, so each call starts empty; if the
                    // schema is missing this statement fails and the catch below logs it, so
                    // nothing is built.
                    ExecuteNonQuery(con, "DROP SCHEMA excel CASCADE;CREATE SCHEMA excel AUTHORIZATION manager;");

                    for (int i = 0; i < sheets.Count; i++)
                    {

                        data = new StringBuilder();
                        columns = new StringBuilder();

                        columns.Append("(");
                        data.Append("CREATE TABLE excel.");
                        data.Append(sheets[i].name);
                        data.Append("(");
                        for (int j = 0; j < sheets[i].variable.Count; j++)
                        {
                            // Client-only columns are left out of both the table definition and
                            // the INSERT column list, and are skipped again for every row below.
                            if (sheets[i].side[j] == "client") continue;
                            else if (sheets[i].type[j] == "long" && sheets[i].variable[j] == "index")
                            {
                                // A long column named index becomes an auto-incrementing primary
                                // key, written without a leading comma.
                                data.Append("\"index\" SERIAL PRIMARY KEY");
                                columns.Append("index");
                            }
                            else
                            {
                                // The separator goes before every server column except column 0,
                                // so columns index, name, hp give "index", ", name", ", hp".
                                if (j != 0) { data.Append(","); columns.Append(", "); }
                                // json and string both map to VARCHAR(255) and enum to INT2; an
                                // unknown type is logged and emits no SQL type, but its name still
                                // goes into the column list.
                                switch (sheets[i].type[j])
                                {
                                    case "bool":
                                        data.Append($"\"{sheets[i].variable[j]}\" BOOL ");
                                        break;
                                    case "int":
                                        data.Append($"\"{sheets[i].variable[j]}\" INT ");
                                        break;
                                    case "long":
                                        data.Append($"\"{sheets[i].variable[j]}\" INT8 ");
                                        break;
                                    case "float":
                                        data.Append($"\"{sheets[i].variable[j]}\" FLOAT4 ");
                                        break;
                                    case "json":
                                    case "string":
                                        data.Append($"\"{sheets[i].variable[j]}\" VARCHAR(255) ");
                                        break;
                                    case "enum":
                                        data.Append($"\"{sheets[i].variable[j]}\" INT2 ");
                                        break;
                                    case "text":
                                        data.Append($"\"{sheets[i].variable[j]}\" TEXT ");
                                        break;
                                    case "time":
                                        data.Append($"\"{sheets[i].variable[j]}\" timestamp ");
                                        break;
                                    default:
                                        logger.Error("unknown data " + sheets[i].type[j]);
                                        break;
                                }
                                columns.Append(sheets[i].variable[j]);
                            }

                        }
                        data.Append(");\n");
                        // With columns index and name this now reads "(index, name) VALUES ".
                        columns.Append(") VALUES ");

                        // Tracks the first row tuple so that commas go only between tuples.
                        bool first = true;
                        sb.Append(data.ToString());

                        sb.Append("INSERT INTO excel.");
                        sb.Append(sheets[i].name);
                        sb.Append(columns.ToString());

                        // Every row of the sheet goes into this one INSERT statement.
                        foreach (var row in sheets[i].rows)
                        {
                            if (first) first = false;
                            else sb.Append(", ");

                            sb.Append("(");

                            for (int j = 0; j < sheets[i].variable.Count; j++)
                            {
                                if (sheets[i].side[j] == "client") continue;
                                if (j != 0) sb.Append(", ");
                                switch (sheets[i].type[j])
                                {
                                    case "bool":
                                    case "enum":
                                    case "long":
                                    case "int":
                                    case "float":
                                        // Bool and numeric values are appended unquoted, using
                                        // their string form.
                                        sb.Append(row.Value[sheets[i].variable[j]]);
                                        break;
                                    case "json":
                                    case "string":
                                    case "text":
                                        // Single quotes are doubled, so O'Neil becomes 'O''Neil';
                                        // a null cell becomes an empty string literal.
                                        sb.Append($"'{row.Value[sheets[i].variable[j]]?.ToString()?.Replace("'", "''")}'");
                                        break;
                                    case "time":
                                        // The cell is cast to DateTime and cut to whole seconds; a
                                        // value of any other type throws here and reaches the
                                        // outer catch.
                                        sb.Append($"'{((DateTime)row.Value[sheets[i].variable[j]]):yyyy-MM-dd HH:mm:ss}'");
                                        break;
                                    default:
                                        logger.Error("unknown data value " + sheets[i].type[j]);
                                        break;
                                }
                            }

                            sb.Append(")");
                        }
                        sb.Append(";");

                    }
                    // All CREATE and INSERT statements for every sheet are sent together as one
                    // command.
                    ExecuteNonQuery(con, sb.ToString());
                }
                catch (Exception ex)
                {
                    // Only the message is logged and nothing is rethrown, so the caller cannot
                    // tell whether the update worked.
                    logger.Error("Error: " + ex.Message);
                }


            }
        }
        /// <summary>
        /// Logs the full query text at Info level before running it on the given open connection.
        /// </summary>
        private void ExecuteNonQuery(NpgsqlConnection connection, string query)
        {
            using (var command = new NpgsqlCommand(query, connection))
            {
                logger.Info(query);
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// One logger shared by all instances.
        /// </summary>
        private static readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
