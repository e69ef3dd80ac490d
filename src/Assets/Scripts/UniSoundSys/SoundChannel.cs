/*
 * Drives one AudioSource through idle, waiting and playing. SetWaitPlayData arms the channel with
 * a buffer, delay, load timeout and fade-in. Update, fed the frame time, first counts down the
 * delay, then loads the buffer's clip and starts the source, then raises the volume along the
 * fade-in. Stop returns the channel to idle and lets the buffer drop its clip; it runs when called
 * directly, when the source has ended, or when the load times out.
 */
using UnityEngine;

namespace UniSound
{
	/**
	 * 声道：等待、播放一个声音，播完（循环的除外）或停止后空闲
	 * */
	public class SoundChannel
	{
		public readonly int id;
		public ChannelPlayType playingType;
		public int tag;

		/** 等待或播放中，都不空闲 */
		public bool isPlaying { get; private set; }
		public string currPlaySoundName { get; private set; }

		private readonly AudioSource audioSource;
		private SoundBuffer buffer;
		private bool waiting;
		private float waitTime;
		private float waitLoadTime;
		private float fadeIn;
		private float fadeTime;

		public SoundChannel(int id, AudioSource audioSource)
		{
			this.id = id;
			this.audioSource = audioSource;
		}

		public void SetWaitPlayData(SoundBuffer buffer, bool is3D, float fadeIn, float waitTime, float waitLoadTime, Vector3 position, bool loop, int tag)
		{
			// Stopping first releases the previous buffer, before the field is overwritten.
			if (isPlaying)
				Stop();
			this.buffer = buffer;
			this.fadeIn = fadeIn;
			this.waitTime = waitTime;
			this.waitLoadTime = waitLoadTime;
			this.tag = tag;
			fadeTime = 0;
			audioSource.loop = loop;
			SetPosition(is3D ? position : Vector3.zero);
			audioSource.spatialBlend = is3D ? 1 : 0;
			currPlaySoundName = buffer.name;
			isPlaying = true;
			waiting = true;
		}

		public void Update(float deltaTime)
		{
			if (!isPlaying)
				return;

			if (waiting)
			{
				waitTime -= deltaTime;
				if (waitTime > 0)
					return;

				buffer.Load();
				if (buffer.clip == null)
				{
					// 资源等不到就放弃
					waitLoadTime -= deltaTime;
					// The load timeout only counts frames after the delay in which the clip was
					// still missing.
					if (waitLoadTime <= 0)
						Stop();
					return;
				}

				waiting = false;
				audioSource.clip = buffer.clip;
				audioSource.Play();
			}
			else if (!audioSource.isPlaying)
			{
				Stop();
				return;
			}

			// With fadeIn 0.5 at 30 frames a second, the first playing frame gives a fade of
			// 0.067, and full volume comes after 15 frames.
			fadeTime += deltaTime;
			DirtyVolume();
		}

		public void Stop()
		{
			audioSource.Stop();
			isPlaying = false;
			waiting = false;
			currPlaySoundName = null;
			buffer.Unload();
		}

		// 音量 = 分类音量 x 总音量 x 淡入进度
		public void DirtyVolume()
		{
			float volume = playingType == ChannelPlayType.BGMusic ? SoundSystem.bgMusicVolume : SoundSystem.otherMusicVolume;
			float fade = fadeIn > 0 ? Mathf.Clamp01(fadeTime / fadeIn) : 1;
			audioSource.volume = volume * SoundSystem.masterVolumeScale * fade;
		}

		public void SetPosition(Vector3 position)
		{
			audioSource.transform.position = position;
		}
	}
}
