/*
 * Holds monster config rows, with hp, growth, size, drop money, wall damage and type, parsed from
 * tab-separated text into a static list, with lookup by id and a reset.
 */
using System.Collections.Generic;

namespace Config
{
    public class CfgMonster
    {
        public static string file{
            get { return "monster.txt"; }
        }

        public int id { get; private set; }
        public string name{ get; private set; }
        public string icon{ get; private set; }
        public string desc{ get; private set; }
        public int hp{ get; private set; }
        public int hp_grow{ get; private set; }
        public int size{ get; private set; }
        public int drop_money{ get; private set; }
        public int wall_damage{ get; private set; }
        public int type{ get; private set; }
        /// <summary>
        /// A public field rather than a property with a private setter, so code outside this class
        /// can also replace the list.
        /// </summary>
        public static List<CfgMonster> listAll;

        /// <summary>
        /// Needs at least 10 fields per row after the two skipped header lines. Fields 0 and 4 to 9
        /// are parsed as int and throw on non-numeric text.
        /// </summary>
        static internal void Parse(string str)
        {
            listAll = new List<CfgMonster>();
            var lines = str.Split('\n');
            for (int i = 2; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                    continue;
                var items = lines[i].Split('\t');
                if (items.Length < 10)
                    continue;
                var cfg = new CfgMonster();
                cfg.id = int.Parse(items[0].Trim());
                cfg.name = items[1].Trim();
                cfg.icon = items[2].Trim();
                cfg.desc = items[3].Trim();
                cfg.hp = int.Parse(items[4].Trim());
                cfg.hp_grow = int.Parse(items[5].Trim());
                cfg.size = int.Parse(items[6].Trim());
                cfg.drop_money = int.Parse(items[7].Trim());
                cfg.wall_damage = int.Parse(items[8].Trim());
                cfg.type = int.Parse(items[9].Trim());
                listAll.Add(cfg);
            }
        }

        /// <summary>
        /// Returns the first matching row or null. Parse must have run, because listAll starts out
        /// null.
        /// </summary>
        public static CfgMonster Get(int id)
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
