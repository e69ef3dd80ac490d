/*
 * Holds level config rows, each an id, a name and twenty per-step monster strings. Parse fills a
 * static list, and Get looks up a level. GetStepMonster turns one step's string into a five-slot
 * array, and GetMaxId reports the highest level id.
 */
using System.Collections.Generic;

namespace Config
{
    public class CfgLevel
    {
		public static string file{
			get { return "level.txt"; }
		}

		/// <summary>
		/// The fields are public and writable, unlike the other config classes, whose properties
		/// have private setters.
		/// </summary>
		public int id;
		public string name;
		/// <summary>
		/// Each monsterN holds the spawn text for step N in the form "slot:id|slot:id", which
		/// GetStepMonster reads.
		/// </summary>
		public string monster1;
		public string monster2;
		public string monster3;
		public string monster4;
		public string monster5;
		public string monster6;
		public string monster7;
		public string monster8;
		public string monster9;
		public string monster10;
		public string monster11;
		public string monster12;
		public string monster13;
		public string monster14;
		public string monster15;
		public string monster16;
		public string monster17;
		public string monster18;
		public string monster19;
		public string monster20;
		public static List<CfgLevel> listAll{ get; private set; }

		/// <summary>
		/// A row needs at least 22 tab-separated fields: id, name and monster1 to monster20. The
		/// first two lines and shorter rows are skipped.
		/// </summary>
		static internal void Parse(string str)
		{
			listAll = new List<CfgLevel>();
			var lines = str.Split('\n');
			for (int i = 2; i < lines.Length; i++)
			{
				if (string.IsNullOrEmpty(lines[i]))
					continue;
				var items = lines[i].Split('\t');
				if (items.Length < 22)
					continue;
				var cfg = new CfgLevel();
				cfg.id = int.Parse(items[0].Trim());
				cfg.name = items[1].Trim();
				cfg.monster1 = items[2].Trim();
				cfg.monster2 = items[3].Trim();
				cfg.monster3 = items[4].Trim();
				cfg.monster4 = items[5].Trim();
				cfg.monster5 = items[6].Trim();
				cfg.monster6 = items[7].Trim();
				cfg.monster7 = items[8].Trim();
				cfg.monster8 = items[9].Trim();
				cfg.monster9 = items[10].Trim();
				cfg.monster10 = items[11].Trim();
				cfg.monster11 = items[12].Trim();
				cfg.monster12 = items[13].Trim();
				cfg.monster13 = items[14].Trim();
				cfg.monster14 = items[15].Trim();
				cfg.monster15 = items[16].Trim();
				cfg.monster16 = items[17].Trim();
				cfg.monster17 = items[18].Trim();
				cfg.monster18 = items[19].Trim();
				cfg.monster19 = items[20].Trim();
				cfg.monster20 = items[21].Trim();
				listAll.Add(cfg);
			}
		}

		public static CfgLevel Get(int id)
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

		/// <summary>
		/// Always returns a new array of 5 ints. It stays all zeros when the level is unknown, when
		/// step is outside 1 to 20, or when the step string is empty or shorter than 3 characters.
		/// </summary>
		public static int[] GetStepMonster(int level, int step)
		{
			int[] monsters = new int[5];
			CfgLevel cfg = Get(level);
			if(cfg == null)
				return monsters;

			string content = string.Empty;
			switch (step)
			{
				case 1:
					content = cfg.monster1;
					break;
				case 2:
					content = cfg.monster2;
					break;
				case 3:
					content = cfg.monster3;
					break;
				case 4:
					content = cfg.monster4;
					break;
				case 5:
					content = cfg.monster5;
					break;
				case 6:
					content = cfg.monster6;
					break;
				case 7:
					content = cfg.monster7;
					break;
				case 8:
					content = cfg.monster8;
					break;
				case 9:
					content = cfg.monster9;
					break;
				case 10:
					content = cfg.monster10;
					break;
				case 11:
					content = cfg.monster11;
					break;
				case 12:
					content = cfg.monster12;
					break;
				case 13:
					content = cfg.monster13;
					break;
				case 14:
					content = cfg.monster14;
					break;
				case 15:
					content = cfg.monster15;
					break;
				case 16:
					content = cfg.monster16;
					break;
				case 17:
					content = cfg.monster17;
					break;
				case 18:
					content = cfg.monster18;
					break;
				case 19:
					content = cfg.monster19;
					break;
				case 20:
					content = cfg.monster20;
					break;
			}

			if(string.IsNullOrEmpty(content) || content.Length < 3)
				return monsters;

			// Example: "0:101|3:205" sets monsters[0] = 101 and monsters[3] = 205 and leaves the
			// other slots at 0. Pieces shorter than 3 characters, such as an empty piece after a
			// trailing '|', are ignored.
			string[] contents = content.Split('|');
			for(int i = 0; i < contents.Length; ++i)
			{
				if(string.IsNullOrEmpty(contents[i]) || contents[i].Length < 3)
					continue;
				string[] unitContents = contents[i].Split(':');
				// The slot number must be 0 to 4, or the array index throws. Both parts must be
				// integers, or int.Parse throws.
				monsters[int.Parse(unitContents[0])] = int.Parse(unitContents[1]);
			}
			return monsters;
		}

		/// <summary>
		/// Starts at 1, so an empty list, or one whose ids are all 1 or below, returns 1. For ids
		/// 1, 5 and 3 it returns 5.
		/// </summary>
		public static int GetMaxId()
		{
			int max = 1;
			for(int i = 0; i < listAll.Count; ++i)
			{
				if(listAll[i].id > max)
					max = listAll[i].id;
			}
			return max;
		}
    }

}
