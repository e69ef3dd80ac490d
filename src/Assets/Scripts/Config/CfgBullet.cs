/*
 * Holds bullet config rows parsed from tab-separated text into a static list, with lookup by id
 * and a reset. The config loader passes the file text to Parse; after that, Get scans the list.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Config
{
    public class CfgBullet
    {
        public static string file{
            get { return "bullet.txt"; }
        }

        public int id { get; private set; }
        public string name{ get; private set; }
        public string icon{ get; private set; }
        public string desc{ get; private set; }
        public int power{ get; private set; }
        public float growth{ get; private set; }
        public int unlock_level{ get; private set; }
        public int unlock_cost{ get; private set; }
        public string skill_desc{ get; private set; }
        public static List<CfgBullet> listAll{ get; private set; }

        /// <summary>
        /// Replaces the list on every call. Rows with fewer than 9 fields are dropped silently. A
        /// non-numeric id, power, growth, unlock_level or unlock_cost makes int.Parse or
        /// float.Parse throw, and the rows after it are not read.
        /// </summary>
        static internal void Parse(string str)
        {
            listAll = new List<CfgBullet>();
            var lines = str.Split('\n');
            // Starting at index 2 means the first two lines are never read as data.
            for (int i = 2; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                    continue;
                // Trimming each field also removes the trailing '\r' that stays on the last field
                // when lines end in CRLF.
                var items = lines[i].Split('\t');
                if (items.Length < 9)
                    continue;
                var cfg = new CfgBullet();
                cfg.id = int.Parse(items[0].Trim());
                cfg.name = items[1].Trim();
                cfg.icon = items[2].Trim();
                cfg.desc = items[3].Trim();
                cfg.power = int.Parse(items[4].Trim());
                // The invariant culture makes "1.5" parse as one and a half whatever the device
                // locale is.
                cfg.growth = float.Parse(items[5].Trim(), CultureInfo.InvariantCulture);
                cfg.unlock_level = int.Parse(items[6].Trim());
                cfg.unlock_cost = int.Parse(items[7].Trim());
                cfg.skill_desc = items[8].Trim();
                listAll.Add(cfg);
            }
        }

        /// <summary>
        /// Returns the first row whose id matches, or null if there is none. listAll is null before
        /// Parse and after UnInitialize, so call this only between the two.
        /// </summary>
        public static CfgBullet Get(int id)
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
