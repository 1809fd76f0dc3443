/*
 * Logs to the console, converts the folder named by the first argument and writes the result to
 * the file named by the second.
 */
using NLog;
using Server.Git;
using System.IO;

namespace Server
{
    public class Program
    {
        public static void Main(string[] args)
        {
            LogManager.Setup().LoadConfiguration(config => config.ForLogger().WriteToConsole());
            XlsxToJson xlsxToJson = new XlsxToJson { repositoryPath = args[0] };
            File.WriteAllText(args[1], xlsxToJson.ChangeScript());
        }
    }
}
