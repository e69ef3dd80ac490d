/*
 * Holds item config rows parsed from tab-separated text into a static list, with lookup by id and
 * a reset. Parse is fed by the config loader, and Get scans the result.
 */
using System.Collections.Generic;

namespace Config
{
    public class CfgItem
    {
        public static string file{
            get { return "item.txt"; }
        }

        public int id { get; private set; }
        public string name{ get; private set; }
        public string icon{ get; private set; }
        public string desc{ get; private set; }
        public string drop{ get; private set; }
        public static List<CfgItem> listAll{ get; private set; }

        /// <summary>
        /// Skips the first two lines, blank lines and rows with fewer than 5 fields. Only the id is
        /// numeric, so only a bad id makes the parse throw.
        /// </summary>
        static internal void Parse(string str)
        {
            listAll = new List<CfgItem>();
            var lines = str.Split('\n');
            for (int i = 2; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                    continue;
                var items = lines[i].Split('\t');
                if (items.Length < 5)
                    continue;
                var cfg = new CfgItem();
                cfg.id = int.Parse(items[0].Trim());
                cfg.name = items[1].Trim();
                cfg.icon = items[2].Trim();
                cfg.desc = items[3].Trim();
                cfg.drop = items[4].Trim();
                listAll.Add(cfg);
            }
        }

        /// <summary>
        /// Linear search that returns the first match or null. listAll must already be set by
        /// Parse.
        /// </summary>
        public static CfgItem Get(int id)
        {
            for(int i=0;i<listAll.Count;i++)
            {
                if (listAll[i].id == id)
                    return listAll[i];
            }
            return null;
        }

        public static void UnInitialize()
        {
            listAll = null;
        }
    }

}
