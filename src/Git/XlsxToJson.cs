/*
 * Reads every .xlsx file under the repository path and sorts each sheet by its first side entry.
 * Sheets marked server go to the database, sheets marked client go to the JSON result, and sheets
 * marked all go to both, with server-only columns removed from the JSON copy. Once every file has
 * parsed, the database sheets pass through ExcelSQL and the client data is returned as JSON keyed
 * by sheet name. If any file fails to parse, an empty string is returned and the database is left
 * untouched.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Server.Git
{
    public class XlsxToJson : AbstractGit
    {
        public override string ChangeScript() 
        {
            List<string> files = GetFiles(repositoryPath, ".xlsx");
            Dictionary<string, Dictionary<long, Dictionary<string, object>>> fileData = new();
            List<Sheet> sqlSheets = new List<Sheet>();
            for (int i = 0; i < files.Count; i++)
            {
                ExcelManager excel = new ExcelManager(files[i], "");
                if (excel.Play())
                {
                    // The inherited sheets field is overwritten for each file, so the check after
                    // the loop sees only the last file's sheets.
                    sheets = excel.sheets;
                    

                    for (int j = 0; j < sheets.Count; j++)
                    {
                        // Only side[0] picks the route, and any other value drops the sheet; Add
                        // throws if two sheets share a name.
                        switch (sheets[j].side[0])
                        {

                            case "server":
                                sqlSheets.Add(sheets[j]);
                                break;
                            case "client":
                                fileData.Add(sheets[j].name, sheets[j].rows);
                                break;
                            case "all":
                                var clientData = new Dictionary<long, Dictionary<string, object>>();
                                // Each row dictionary is copied so that removing columns leaves
                                // the rows passed to ExcelSQL intact.
                                foreach (var pair in sheets[j].rows) clientData.Add(pair.Key, new Dictionary<string, object>(pair.Value));
                                // side[0] doubles as the sheet's own marker, so only later columns
                                // are checked.
                                for (int k = 1; k < sheets[j].side.Count; k++)
                                {
                                    if (sheets[j].side[k] == "server")
                                    {
                                        foreach (var row in clientData)
                                        {
                                            row.Value.Remove(sheets[j].variable[k]);
                                        }
                                    }
                                }
                                fileData.Add(sheets[j].name, clientData);
                                sqlSheets.Add(sheets[j]);
                                break;
                        }

                    }


                }
                else return "";
            }
            // The database rebuild runs only when at least one sheet is marked server or all.
            if(sheets != null&&sqlSheets.Count != 0) 
            {
                ExcelSQL exSQL = new ExcelSQL(sqlSheets);
                exSQL.DataUpdate();
            }
            return JsonConvert.SerializeObject(fileData);
        }
       
    }
}
