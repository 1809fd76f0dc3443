/*
 * Base for converters over a folder: repositoryPath and sheets are shared state, GetFiles lists
 * matching files in all subfolders, and ChangeScript returns the produced text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Server.Git
{
    public abstract class AbstractGit
    {
        public string repositoryPath;
        public List<Sheet> sheets;

        public List<string> GetFiles(string path, string extension)
        {
            return Directory.GetFiles(path, "*" + extension, SearchOption.AllDirectories).ToList();
        }

        public abstract string ChangeScript();
    }
}
