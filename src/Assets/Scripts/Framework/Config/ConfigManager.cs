using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

namespace Config
{
	public class ConfigManager : Singleton<ConfigManager>
	{
		private bool _hasInit;
		List<string> listFile;
		List<Action<string>> listParseFunc;
		int currIndex;
		WWW www;

		public bool hasInit
		{
			get{ return _hasInit; }
			private set{ _hasInit = value; }
		}

		public void Initialize()
		{
			// A non-null listFile means loading is already in progress, so a second call during
			// loading is ignored.
			if(hasInit || listFile != null)
				return;

			// Starting at -1 lets the first LoadNext move to index 0.
			currIndex = -1;
			listFile = new List<string>();
			listParseFunc = new List<Action<string>>();

			AddConfig(CfgBullet.file, CfgBullet.Parse);
			AddConfig(CfgItem.file, CfgItem.Parse);
			AddConfig(CfgLevel.file, CfgLevel.Parse);
			AddConfig(CfgMonster.file, CfgMonster.Parse);

			LoadNext();
		}

		public void UnInitialize()
		{
			hasInit = false;
			listFile = null;
			if(www != null)
			{
				www.Dispose();
				www = null;
			}

			CfgBullet.UnInitialize();
			CfgItem.UnInitialize();
			CfgLevel.UnInitialize();
			CfgMonster.UnInitialize();
		}

		private void AddConfig(string file, Action<string> action)
		{
			listFile.Add(file);
			listParseFunc.Add(action);
		}

		public void Update()
		{
			if(hasInit)
				return;

			if(www != null && www.isDone)
			{
				string data = Encoding.Unicode.GetString(www.bytes);
				www.Dispose();
				www = null;

				// listFile and listParseFunc are filled in pairs, so currIndex picks the parser
				// for the file just downloaded.
				listParseFunc[currIndex](data);
				LoadNext();
			}
		}

		private void LoadNext()
		{
			currIndex++;
			if(currIndex >= listFile.Count)
			{
				// After the last file, the lists are dropped and hasInit blocks any further Update
				// work.
				hasInit = true;
				listFile = null;
				listParseFunc = null;
				return;
			}

			string url = Application.streamingAssetsPath + "/Config/" + listFile[currIndex];
			if(Application.platform != RuntimePlatform.Android)
				url = "file://" + url;
			www = new WWW(url);
		}
	}
}
