/*
 * Reads a workbook, which may be password-protected, into Sheet objects. Play walks every
 * worksheet and takes its first three rows as column names, types and sides. It then converts each
 * later row cell by cell through Value and stores the row under its first column. Results collect
 * in sheets, and a failure is logged and reported as false.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Server.Git
{
    public class ExcelManager
    {
        public List<Sheet> sheets = new();
        private string file;
        private string password;

        /// <summary>
        /// Registers the code-page encodings ExcelDataReader needs for legacy workbook formats,
        /// once before any instance is used.
        /// </summary>
        static ExcelManager()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ExcelManager(string file, string password)
        {
            this.file = file;
            this.password = password;
        }

        public bool Play()
        {
            try
            {
                using (FileStream stream = File.OpenRead(file))
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream, new ExcelReaderConfiguration { Password = password }))
                {
                    do
                    {
                        Sheet sheet = new Sheet { name = reader.Name };
                        reader.Read();
                        // Column names stop at the first empty header cell, so the header's width
                        // sets how many cells every later row reads.
                        for (int i = 0; i < reader.FieldCount && reader.GetValue(i) != null; i++) sheet.variable.Add(reader.GetValue(i).ToString());
                        reader.Read();
                        for (int i = 0; i < sheet.variable.Count; i++) sheet.type.Add(reader.GetValue(i)?.ToString());
                        reader.Read();
                        for (int i = 0; i < sheet.variable.Count; i++) sheet.side.Add(reader.GetValue(i)?.ToString());
                        // Data ends at the sheet's end or at the first row whose first cell is
                        // empty.
                        while (reader.Read() && reader.GetValue(0) != null)
                        {
                            Dictionary<string, object> row = new();
                            for (int i = 0; i < sheet.variable.Count; i++) row.Add(sheet.variable[i], Value(sheet.type[i], reader.GetValue(i)));
                            // The unbox to long only succeeds when the first column's type is
                            // "long". Any other type, or a repeated key, throws and makes Play
                            // return false, and sheets added earlier stay in the list.
                            sheet.rows.Add((long)row[sheet.variable[0]], row);
                        }
                        if (sheet.variable.Count != 0) sheets.Add(sheet);
                    } while (reader.NextResult());
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error($"{file}: {ex.Message}");
                return false;
            }
        }

        private static object Value(string type, object cell)
        {
            // An empty cell becomes the type's default, such as 0, false or DateTime.MinValue.
            switch (type)
            {
                case "bool":
                    return Convert.ToBoolean(cell);
                case "int":
                case "enum":
                    return Convert.ToInt32(cell);
                case "long":
                    return Convert.ToInt64(cell);
                case "float":
                    return Convert.ToSingle(cell);
                case "time":
                    return Convert.ToDateTime(cell, CultureInfo.InvariantCulture);
                default:
                    // An unknown or missing type keeps the cell as text, and an empty cell stays
                    // null.
                    return cell?.ToString();
            }
        }

        private static readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
