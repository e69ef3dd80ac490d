/*
 * Plays named sounds from SoundBank over a pool of SoundChannel objects, each backed by an
 * AudioSource on a child of one SoundSystem object. Each Play method checks its mute flag and
 * looks up and loads a SoundBuffer. It then picks a channel: for background music, speech and UI
 * it reuses the busy one of that type, otherwise it takes a free one. It returns that channel's
 * id, or -1 when it gives up. Channel ids are list indices, so the stop, query and position
 * methods index the list directly. Mute flags and volumes are static, but their setters walk the
 * live instance's channels, so Instance or Initialize must have run first; LateUpdate then
 * advances each unmuted channel.
 */
using UnityEngine;
using System.Collections.Generic;
using UniSound;

/// <summary>
/// LateUpdate also runs in the editor, so channels advance outside play mode too.
/// </summary>
[ExecuteInEditMode]
public class SoundSystem : MonoBehaviour
{
	/// <summary>
	/// Set by Instance or Initialize and read by every static setter.
	/// </summary>
	private static SoundSystem _inst;

	public const string SoundListFileName = "FileRoot/Sound.bt";
	private static bool _isMuteBGMusic = false;
	private static bool _isMuteOtherMusic = false;
	private static float _bgMusicVolume = 1;
	private static float _otherMusicVolume = 1;

	/// <summary>
	/// Loaded only by Initialize and null until then; emptyAudioClip returns it as is.
	/// </summary>
	private AudioClip _emptyClip;
	/// <summary>
	/// Channel pool: each entry sits at the index it was created with, and entries are never
	/// removed, only reused once they stop playing.
	/// </summary>
	private List<SoundChannel> listSoundChannel = new List<SoundChannel>();

	public void Mute(bool enable)
	{
		isMuteBGMusic	=	!enable;
		isMuteOtherMusic	=	!enable;
	}
	public bool isMuted
	{
		// True only when both categories are muted.
		get	{	return isMuteBGMusic && isMuteOtherMusic;	}
	}

	public static AudioClip emptyAudioClip
	{
		get	{	return _inst._emptyClip;	}
	}

	public static SoundSystem Instance
	{
		get
		{
			if (_inst != null)
				return _inst;
			
			// Keeps the first SoundSystem already in the scene and destroys the whole game object
			// of every other one; otherwise it creates a new object.
			GameObject go = null;
			SoundSystem[] arySnd = (SoundSystem[])Object.FindObjectsOfType(typeof(SoundSystem));
			if (arySnd.Length > 0 && arySnd[0] != null)
			{
				go = arySnd[0].gameObject;
				for (int i = 1; i < arySnd.Length; ++i)
					Object.DestroyImmediate(arySnd[i].gameObject);
			}
			else
			{
				go = new GameObject("[UniSoundSystem]");
				// Only a newly created object is kept across scene loads; an adopted one keeps its
				// own lifetime.
				Object.DontDestroyOnLoad(go);
			}

			_inst = go.GetComponent<SoundSystem>();
			if (_inst == null)
				_inst = go.AddComponent<SoundSystem>();

			// Something must hear the channels: the main camera's listener if it has one, else a
			// listener added to the sound object.
			AudioListener oAudioListener = null;
			if (Camera.main != null)
				oAudioListener = Camera.main.GetComponent<AudioListener>();
			if (oAudioListener == null)
				oAudioListener = go.AddComponent<AudioListener>();
			
			return _inst;
		}
	}

	public SoundSystem Initialize()
	{
		// Creates the object only when no instance exists, without searching the scene or keeping
		// it across loads; in every case it then loads the empty clip, so call it before reading
		// emptyAudioClip.
		if (_inst == null)
		{
			GameObject go = new GameObject(typeof(SoundSystem).Name);
			_inst = go.AddComponent<SoundSystem>();
			go.AddComponent<AudioListener>();
		}
		
		_inst._emptyClip = Resources.Load("Default/Sound/empty_sound") as AudioClip;

		return _inst;
	}


	/// <summary>
	/// Returns -1 when non-background sound is muted, when this name is already playing on any
	/// channel, when the name has no buffer or when the pool is full. The position counts only when
	/// is3D is true; waitTime, waitLoadTime and loop go straight to the channel.
	/// </summary>
	public int Play(string soundName, float waitTime = 0, bool is3D = false, float posX = 0, float posY = 0, float posZ = 0, 
		float waitLoadTime = 0.5f, bool loop = false)
	{
		if (_isMuteOtherMusic)
			return -1;

		if(IsPlaying(soundName))
			return -1;

		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb == null)
			return -1;
	
		// The buffer is loaded before a channel is secured, so it stays loaded even if the call
		// then returns -1.
		sb.Load();
		SoundChannel sndChannel = GetFreeChannel();
		if (sndChannel == null)
			return -1;

		sndChannel.playingType = ChannelPlayType.Normal;
		sndChannel.SetWaitPlayData(sb, is3D, 0, waitTime, waitLoadTime, is3D ? new Vector3(posX, posY, posZ) : Vector3.zero, loop, 0);

		return sndChannel.id;
	}

	/// <summary>
	/// Keeps music on one channel: a channel already playing music is switched to the new name, and
	/// asking again for the name it plays returns -1 without restarting it. Music always loops.
	/// </summary>
	public int PlayBGMusic(string soundName)
	{
		if (_isMuteBGMusic)
			return -1;

		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb == null)
			return -1;

		sb.Load();
		SoundChannel sndChannel = GetPlayingChannel(ChannelPlayType.BGMusic);

		if (sndChannel != null && sndChannel.currPlaySoundName == soundName)
			return -1;

		if (sndChannel == null)
			sndChannel = GetFreeChannel();
		if (sndChannel == null)
			return -1;

		sndChannel.playingType = ChannelPlayType.BGMusic;
		sndChannel.SetWaitPlayData(sb, false, 0.5f, 0, 1, Vector3.zero, true, 0);

		return sndChannel.id;
	}
		
	public int PlaySpeech(string soundName)
	{
		if (_isMuteOtherMusic)
			return -1;

		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb == null)
			return -1;

		sb.Load();

		// Speech follows the same one-channel rule as music but plays once.
		var sndChannel = GetPlayingChannel(ChannelPlayType.Speech);
		if (sndChannel != null && sndChannel.currPlaySoundName == soundName)
			return -1;

		if (sndChannel == null)
			sndChannel = GetFreeChannel();
		if (sndChannel == null)
			return -1;

		sndChannel.playingType = ChannelPlayType.Speech;
		sndChannel.SetWaitPlayData(sb, false, 0, 0, 0.5f, Vector3.zero, false, 0);

		return sndChannel.id;
	}

	/// <summary>
	/// Ambient sounds loop and, like Play, refuse a name that is already playing.
	/// </summary>
	public int PlayAmbient(string soundName)
	{
		if (_isMuteOtherMusic)
			return -1;

		if(IsPlaying(soundName))
			return -1;

		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb == null)
			return -1;

		sb.Load();
		SoundChannel sndChannel = GetFreeChannel();
		if (sndChannel == null)
			return -1;

		sndChannel.playingType = ChannelPlayType.Ambient;
		sndChannel.SetWaitPlayData(sb, false, 0, 0, 0.3f, Vector3.zero, true, 0);

		return sndChannel.id;
	}

	public int PlayUI(string soundName)
	{
		if (_isMuteOtherMusic)
			return -1;

		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb == null)
			return -1;

		sb.Load();
		// A new UI sound takes over the playing UI channel unless it has the same name.
		var sndChannel = GetPlayingChannel(ChannelPlayType.UI);

		if (sndChannel != null && sndChannel.currPlaySoundName == soundName)
			return -1;

		if (sndChannel == null)
			sndChannel = GetFreeChannel();
		if (sndChannel == null)
			return -1;

		sndChannel.playingType = ChannelPlayType.UI;
		sndChannel.SetWaitPlayData(sb, false, 0, 0, 0.3f, Vector3.zero, false, 0);

		return sndChannel.id;
	}

	/// <summary>
	/// Skips the already-playing check, so one name can overlap on several channels; tag is what
	/// GetTaggedChannelCount counts.
	/// </summary>
	public int PlayFight(string soundName, float waitTime = 0, int tag = 0)
	{
		if (_isMuteOtherMusic)
			return -1;

		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb == null)
			return -1;

		sb.Load();
		SoundChannel sndChannel = GetFreeChannel();
		if (sndChannel == null)
			return -1;

		sndChannel.playingType = ChannelPlayType.Fight;
		sndChannel.SetWaitPlayData(sb, false, 0, waitTime, 0.5f, Vector3.zero, false, tag);

		return sndChannel.id;
	}

	bool IsPlaying(string soundName)
	{
		for (int i = 0; i < listSoundChannel.Count; ++i)
		{
			if (listSoundChannel[i].isPlaying && listSoundChannel[i].currPlaySoundName == soundName)
		    	return true;
		}
		return false;
	}

	public void StopChannel(int channelId)
	{
		// Out-of-range ids, including the -1 from a failed play, are ignored.
		if (channelId >= 0 && channelId < listSoundChannel.Count && listSoundChannel[channelId].isPlaying)
			listSoundChannel[channelId].Stop();
	}

	public void StopAll()
	{
		for (int i = 0; i < listSoundChannel.Count; ++i)
		{
			if (listSoundChannel[i].isPlaying)
				listSoundChannel[i].Stop();
		}
	}

	public void Stop(ChannelPlayType type)
	{
		for (int i = 0; i < listSoundChannel.Count; ++i)
		{
			SoundChannel channel = listSoundChannel[i];
			if (channel.playingType == type && channel.isPlaying)
				channel.Stop();
		}
	}

	private SoundChannel GetPlayingChannel(ChannelPlayType type)
	{
		for (int i = 0; i < listSoundChannel.Count; ++i)
		{
			SoundChannel channel = listSoundChannel[i];
			if (channel.isPlaying && channel.playingType == type)
				return channel;
		}

		return null;
	}

	/// <summary>
	/// Prefers the lowest-index idle channel and grows the pool only when all are busy.
	/// </summary>
	private SoundChannel GetFreeChannel()
	{
		for (int i = 0; i < listSoundChannel.Count; ++i)
		{
			SoundChannel channel = listSoundChannel[i];
			if (!channel.isPlaying)
				return channel;
		}

		// With every channel busy, an error is logged when the pool holds exactly 15, and null is
		// returned once it holds more than 20. The request made at 20 still adds one, so the pool
		// tops out at 21.
		if (listSoundChannel.Count > 10)
		{
			if (listSoundChannel.Count == 15)
				Debug.LogError("数量过多，可能是泄漏，请检查！");
			if (listSoundChannel.Count > 20)
				return null;
		} 

		// The new channel's id is its list index, which the index-based methods rely on.
		int sndId = listSoundChannel.Count;

		AudioSource audioSource = CreateAudioSource(sndId);
		
		SoundChannel soundChannel = new SoundChannel(sndId, audioSource);
		listSoundChannel.Add(soundChannel);
		return soundChannel;
	}

	/// <summary>
	/// Finds or creates a child named like "3_[Channel]" for id 3, so an existing child of that
	/// name is reused rather than duplicated.
	/// </summary>
	AudioSource CreateAudioSource(int sndId)
	{
		GameObject goChannel;
		string name = sndId.ToString() + "_[Channel]";
		Transform oTran = transform.Find(name);
		goChannel = oTran ? oTran.gameObject : null;

		if (goChannel == null)
			goChannel = new GameObject(name);
		
		goChannel.transform.parent = transform;
		
		AudioSource audioSource = goChannel.GetComponent<AudioSource>();
		if (audioSource == null)
			audioSource = goChannel.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		audioSource.rolloffMode = AudioRolloffMode.Linear;

		return audioSource;
	}

	/// <summary>
	/// Muting stops the playing background channels; unmuting only clears the flag and restarts
	/// nothing.
	/// </summary>
	public static bool isMuteBGMusic
	{
		get { return _isMuteBGMusic; }
		set
		{
			_isMuteBGMusic = value;
			if (_isMuteBGMusic)
			{
				for (int i = 0; i < _inst.listSoundChannel.Count; ++i)
				{
					if (_inst.listSoundChannel[i].playingType == ChannelPlayType.BGMusic && _inst.listSoundChannel[i].isPlaying)
						_inst.listSoundChannel[i].Stop();
				}
			}
		}
	}

	/// <summary>
	/// Same as isMuteBGMusic, but for every channel whose type is not BGMusic.
	/// </summary>
	public static bool isMuteOtherMusic
	{
		get {return _isMuteOtherMusic;}
		set
		{
			_isMuteOtherMusic = value;
			if(_isMuteOtherMusic)
			{
				for (int i = 0; i < _inst.listSoundChannel.Count; ++i)
				{
					if (_inst.listSoundChannel[i].playingType != ChannelPlayType.BGMusic && _inst.listSoundChannel[i].isPlaying)
						_inst.listSoundChannel[i].Stop();
				}
			}
		}
	}


	public static float bgMusicVolume
	{
		get { return _bgMusicVolume; }
		set
		{
			// Setting an equal value does nothing; otherwise only the first playing music channel
			// is marked, matching the single channel PlayBGMusic keeps.
			if (_bgMusicVolume == value)
				return;

			_bgMusicVolume = value;

			for (int i=0; i<_inst.listSoundChannel.Count; ++i)
			{
				if (_inst.listSoundChannel[i].playingType == ChannelPlayType.BGMusic && _inst.listSoundChannel[i].isPlaying)
				{
					_inst.listSoundChannel[i].DirtyVolume();
					break;
				}
			}
		}
	}
	public static float otherMusicVolume
	{
		get { return _otherMusicVolume; }
		set
		{
			if (_otherMusicVolume == value)
				return;

			_otherMusicVolume = value;
			
			for (int i=0; i<_inst.listSoundChannel.Count; ++i)
			{
				if (_inst.listSoundChannel[i].playingType != ChannelPlayType.BGMusic && _inst.listSoundChannel[i].isPlaying)
				{
					_inst.listSoundChannel[i].DirtyVolume();
				}
			}
		}
	}

    private void LateUpdate()
    {
        ManualUpdate(Time.deltaTime);
    }

    /// <summary>
    /// Public so callers can drive channels with their own delta; channels in a muted category are
    /// not advanced at all.
    /// </summary>
    public void ManualUpdate(float deltaTime)
    {
		for (int i=0; i<listSoundChannel.Count; ++i)
		{
			if ((_isMuteBGMusic && listSoundChannel[i].playingType == ChannelPlayType.BGMusic)
				|| (_isMuteOtherMusic && listSoundChannel[i].playingType != ChannelPlayType.BGMusic))
				continue;

			listSoundChannel[i].Update(deltaTime);
		}
	}

	void OnDestroy()
	{
	}

    public void PrepareSound(string soundName, bool immortal=false)
	{
		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName);
		if (sb != null)
		{
			sb.Load();
			sb.immortal = immortal;
		}
	}

	public void SetSoundImmortal(string soundName, bool immortal)
	{
		// Only sets the flag on a buffer found by the lookup; unlike PrepareSound it does not
		// load.
		SoundBuffer sb = SoundBank.GetSoundBuffer(soundName, false);
		if (sb != null)
			sb.immortal = immortal;
	}

	/// <summary>
	/// Unknown ids count as finished, so polling the -1 from a failed play reports done at once.
	/// </summary>
	public bool IsSoundFinished(int channelId)
	{
		if (channelId >= 0 && channelId < listSoundChannel.Count)
			return !listSoundChannel[channelId].isPlaying;
		return true;
	}

	private static float _masterVolumeScale = 1.0f;
	/// <summary>
	/// No equality check: every set marks all playing channels, of any type.
	/// </summary>
	public static float masterVolumeScale
	{
		get	{	return _masterVolumeScale;	}
		set 
		{	
			_masterVolumeScale = value; 

			for (int i=0; i<_inst.listSoundChannel.Count; ++i)
			{
				if (_inst.listSoundChannel[i].isPlaying)
				{
					_inst.listSoundChannel[i].DirtyVolume();
				}
			}
		}
	}

	public void ResetChannelPos(int id, Vector3 pos)
	{
		if(id >= 0 && id < listSoundChannel.Count)
		{
			listSoundChannel[id].SetPosition(pos);
		}
	}

	/// <summary>
	/// Only PlayFight passes a caller's tag; the other play methods pass 0, so asking for tag 0
	/// counts those as well.
	/// </summary>
	public uint GetTaggedChannelCount(int tag)
	{
		uint val = 0;
		for (int i = 0; i < listSoundChannel.Count; ++i)
		{
			SoundChannel channel = listSoundChannel[i];
			if (channel.isPlaying && channel.tag == tag)
				val ++;
		}

		return val;
	}

}
