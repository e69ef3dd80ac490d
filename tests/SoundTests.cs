/*
 * Checks SoundSystem on the shared game, stopping every sound before each test. A play call
 * returns a channel id, or -1 when refused. Each channel is a child node named by its id, so a
 * test can reach the AudioSource behind an id.
 */
using UniSound;
using UnityEngine;
using Xunit;

public class SoundTests
{
	readonly SoundSystem sound;

	public SoundTests()
	{
		Game.Start();
		sound = SoundSystem.Instance;
		sound.StopAll();
	}

	static AudioSource Source(int channel)
	{
		return SoundSystem.Instance.transform.Find(channel + "_[Channel]").GetComponent<AudioSource>();
	}

	[Fact]
	public void UISoundTakesAChannelThatComesFreeWhenItEnds()
	{
		int id = sound.PlayUI("btn");
		Assert.False(sound.IsSoundFinished(id));
		// The sound starts on the next frame, not at the call.
		Player.RunFrame();
		Assert.True(Source(id).isPlaying);
		Assert.Equal("btn", Source(id).clip.name);
		Player.RunSeconds(0.3f);
		Assert.True(sound.IsSoundFinished(id));
		// A finished channel comes free, so the next sound gets the same id.
		Assert.Equal(id, sound.PlayFight("moves"));

		Assert.Equal(-1, sound.PlayUI("no such sound"));
		Assert.Equal(-1, sound.Play("no such sound"));
		Assert.Equal(-1, sound.PlayBGMusic("no such sound"));
		// An id never used counts as finished.
		Assert.True(sound.IsSoundFinished(99));
	}

	[Fact]
	public void BackgroundMusicFadesInLoopsAndIsNotRestarted()
	{
		int id = sound.PlayBGMusic("moves");
		Player.RunFrame();
		// Music fades in: under 0.5 after one frame and full after 1 s. Asking for the same music
		// again returns -1, while other music takes over its channel and frees the old clip.
		Assert.True(Source(id).volume < 0.5f);
		Assert.Equal(-1, sound.PlayBGMusic("moves"));
		Player.RunSeconds(1);
		Assert.True(Source(id).isPlaying);
		Assert.Equal(1, Source(id).volume);
		Assert.Equal(id, sound.PlayBGMusic("btn"));
		Assert.Null(SoundBank.GetSoundBuffer("moves").clip);
	}

	[Fact]
	public void MuteStopsWhatPlaysAndRefusesNewSoundsUntilUnmuted()
	{
		int bg = sound.PlayBGMusic("moves"), ui = sound.PlayUI("Finish");
		Player.RunFrame();
		// Mute(false) is what sets isMuted here, and Mute(true) lifts it.
		sound.Mute(false);
		Assert.True(sound.isMuted);
		Assert.True(sound.IsSoundFinished(bg));
		Assert.True(sound.IsSoundFinished(ui));
		Assert.Equal(-1, sound.PlayUI("btn"));
		Assert.Equal(-1, sound.PlayBGMusic("moves"));
		sound.Mute(true);
		Assert.NotEqual(-1, sound.PlayUI("btn"));
	}

	[Fact]
	public void VolumeChangesReachPlayingChannels()
	{
		int bg = sound.PlayBGMusic("moves"), ui = sound.PlayAmbient("btn");
		Player.RunSeconds(1);
		SoundSystem.otherMusicVolume = 0.5f;
		Assert.Equal(0.5f, Source(ui).volume);
		SoundSystem.masterVolumeScale = 0.5f;
		// Ambient volume is otherMusicVolume times masterVolumeScale, 0.5 * 0.5 = 0.25; music is
		// bgMusicVolume times master, also 0.25.
		Assert.Equal(0.25f, Source(ui).volume);
		SoundSystem.bgMusicVolume = 0.5f;
		Assert.Equal(0.25f, Source(bg).volume);
		SoundSystem.otherMusicVolume = SoundSystem.masterVolumeScale = SoundSystem.bgMusicVolume = 1;
		Assert.Equal(1, Source(bg).volume);
	}

	[Fact]
	public void StopsEndChannelsByIdTypeOrAll()
	{
		int a = sound.PlayFight("btn", 0, 7), b = sound.PlayFight("btn", 0, 7), c = sound.PlayAmbient("moves");
		// Both fight sounds carry tag 7.
		Assert.Equal(2u, sound.GetTaggedChannelCount(7));
		sound.StopChannel(a);
		Assert.True(sound.IsSoundFinished(a));
		Assert.Equal(1u, sound.GetTaggedChannelCount(7));
		sound.Stop(ChannelPlayType.Ambient);
		Assert.True(sound.IsSoundFinished(c));
		Assert.False(sound.IsSoundFinished(b));
		sound.StopAll();
		Assert.True(sound.IsSoundFinished(b));
	}

	[Fact]
	public void DelayedSoundWaitsAnd3DSoundSitsAtItsPosition()
	{
		int id = sound.Play("moves", 0.2f, true, 1, 2, 3);
		// While the first one is delayed, the same sound is refused.
		Assert.Equal(-1, sound.Play("moves"));
		Player.RunFrame();
		Assert.False(Source(id).isPlaying);
		Assert.Equal(new Vector3(1, 2, 3), Source(id).transform.position);
		Player.RunSeconds(0.2f);
		Assert.True(Source(id).isPlaying);
		sound.ResetChannelPos(id, new Vector3(4, 5, 6));
		Assert.Equal(new Vector3(4, 5, 6), Source(id).transform.position);
		Assert.Equal(1, Source(id).spatialBlend);
		sound.StopChannel(id);
		Assert.Equal(id, sound.Play("btn"));
		// Reusing the channel for a plain sound resets spatialBlend from 1 to 0.
		Assert.Equal(0, Source(id).spatialBlend);
	}

	[Fact]
	public void ImmortalSoundKeepsItsClipOthersReleaseIt()
	{
		sound.PrepareSound("button_02", true);
		sound.PlayUI("button_02");
		sound.PlayFight("moves");
		Player.RunSeconds(0.5f);
		// The immortal clip stays loaded after playback while the other's is released. Once it is
		// no longer immortal, it is released too.
		Assert.NotNull(SoundBank.GetSoundBuffer("button_02").clip);
		Assert.Null(SoundBank.GetSoundBuffer("moves").clip);
		sound.SetSoundImmortal("button_02", false);
		sound.PlayUI("button_02");
		Player.RunSeconds(0.5f);
		Assert.Null(SoundBank.GetSoundBuffer("button_02").clip);
	}
}
