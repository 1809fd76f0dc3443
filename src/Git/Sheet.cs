/*
 * One worksheet: per-column name, type and side lists in matching order, and rows keyed by
 * first-column value.
 */
using System.Collections.Generic;

namespace Server.Git
{
    public class Sheet
    {
        public string name;
        public List<string> variable = new();
        public List<string> type = new();
        public List<string> side = new();
        public Dictionary<long, Dictionary<string, object>> rows = new();
    }
}
