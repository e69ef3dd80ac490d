/*
 * Caches sprites loaded from Resources by path. A path that fails to load is cached as null, so
 * later calls return null without trying again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResManager : Singleton<ResManager>
{
	readonly Dictionary<string, Sprite> dictSpCache = new Dictionary<string, Sprite>();

	public ResManager()
	{
		
	}

	public Sprite GetSprite(string path)
	{
		if(dictSpCache.ContainsKey(path))
			return dictSpCache[path];

		Sprite sp = Resources.Load(path, typeof(Sprite)) as Sprite;
		dictSpCache.Add(path, sp);
		return sp;
	}
}
