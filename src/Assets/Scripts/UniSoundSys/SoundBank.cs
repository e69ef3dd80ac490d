/*
 * Resolves sound names to resource paths, read once from a tab-separated list, and keeps one
 * SoundBuffer per listed name for the rest of the run. A buffer loads its AudioClip through
 * Resources only when asked, and drops it on Unload unless it is immortal. SoundChannel calls Load
 * before playing and Unload on stop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UniSound
{
	public enum ChannelPlayType
	{
		Normal,
		BGMusic,
		Speech,
		Ambient,
		UI,
		Fight,
	}

	/**
	 * 声音库：只认声音列表（SoundSystem.SoundListFileName，每行“名字\t资源路径”）里的声音
	 * */
	public static class SoundBank
	{
		private static Dictionary<string, string> dictPath;
		private static Dictionary<string, SoundBuffer> dictBuffer = new Dictionary<string, SoundBuffer>();

		// 取声音缓冲，列表里没有的声音返回null；create为false时只取已有的
		public static SoundBuffer GetSoundBuffer(string name, bool create = true)
		{
			SoundBuffer sb;
			if (dictBuffer.TryGetValue(name, out sb) || !create)
				return sb;

			if (dictPath == null)
				LoadSoundList();

			string path;
			// Unlisted names aren't cached, so each request for one looks it up in the list again.
			if (!dictPath.TryGetValue(name, out path))
				return null;

			sb = new SoundBuffer(name, path);
			dictBuffer.Add(name, sb);
			return sb;
		}

		private static void LoadSoundList()
		{
			dictPath = new Dictionary<string, string>();
			TextAsset list = Resources.Load(SoundSystem.SoundListFileName) as TextAsset;
			foreach (string line in list.text.Split('\n'))
			{
				// Trim strips a trailing \r; a name that appears twice keeps its last path.
				string[] items = line.Trim().Split('\t');
				if (items.Length >= 2)
					dictPath[items[0]] = items[1];
			}
		}
	}

	/**
	 * 声音缓冲：从Resources加载声音，immortal的播完也不释放
	 * */
	public class SoundBuffer
	{
		public readonly string name;
		private readonly string path;
		public bool immortal;

		public AudioClip clip { get; private set; }

		public SoundBuffer(string name, string path)
		{
			this.name = name;
			this.path = path;
		}

		public void Load()
		{
			if (clip == null)
				clip = Resources.Load(path) as AudioClip;
		}

		public void Unload()
		{
			if (!immortal)
				clip = null;
		}
	}
}
