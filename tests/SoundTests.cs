/*
 * Drives AudioManager through the scene's named sound sources: play and stop, switching by tag,
 * pitch, pan and volume factor, timed fades and cross-fades, and looped sequences. Sounds are
 * looked up by object name. The purr and birds checks read sounds that the scene drives by itself.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// AudioManager and RandomSound, through the example's sounds.
/// </summary>
public class SoundTests
{
	static AudioSource Sound(string name) => Play.Find<AudioSource>(name);

	[Fact]
	public void SoundsPlayStopSwitchByTagAndTakeVolumePitchPanAndDistance()
	{
		Play.Load();
		AudioManager audio = AudioManager.ms_Instance;
		audio.PlaySound("Meow1");
		Assert.True(audio.IsPlaying("Meow1"));
		audio.StopSound("Meow1");
		Assert.False(Sound("Meow1").isPlaying);
		// An unknown name must pass without throwing.
		audio.PlaySound("Nothing");

		// Playing a sound by tag stops the title music that held the tag.
		audio.PlaySoundWithTag("MusicIntro", "Music");
		Assert.False(Sound("MusicTitle").isPlaying);
		Assert.True(Sound("MusicIntro").isPlaying);
		audio.StopSoundWithTag("Music");
		Assert.False(audio.IsPlayingWithTag("Music"));

		audio.SetPitch("Step1", 1.5f);
		audio.SetStereoPan("Step1", -1);
		Assert.Equal((1.5f, -1.0f), (Sound("Step1").pitch, Sound("Step1").panStereo));

		// Purr: 10 to 80 units from home; the player starts about 21.2 away.
		Play.Do("wait 0.1");
		// 15√2 is about 21.21, and (21.21 - 10) / 70 is about 0.160, so the purr's volume is about
		// 0.840.
		Assert.Equal(1 - (15 * Mathf.Sqrt(2) - 10) / 70, Sound("CatPurr").volume, 3);

		// The birds must start within 8.1 seconds.
		Assert.True(Play.Until(() => Sound("Birds").isPlaying, 8.1f));

		// The volume factor scales the sound's scene volume.
		AudioSource quiet = null;
		Play.Own(() =>
		{
			quiet = new GameObject("Quiet", typeof(AudioSource)).GetComponent<AudioSource>();
			quiet.transform.SetParent(new GameObject("AudioManager", typeof(AudioManager)).transform, false);
			quiet.volume = 0.8f;
		});
		// A factor of 0.5 on the scene volume of 0.8 gives 0.4.
		AudioManager.ms_Instance.SetVolumeFactor("Quiet", 0.5f);
		Assert.Equal(0.4f, quiet.volume);
	}

	[Fact]
	public void CrossFadesAndFadesRunTheirCourseAndStopClearsThem()
	{
		Play.Load();
		AudioManager audio = AudioManager.ms_Instance;
		// The title music already holds the tag, so switching to it stays at full volume rather
		// than fading in again.
		audio.PlaySoundWithTag("MusicTitle", "Music", 2);
		Play.Do("wait 0.5");
		Assert.Equal(1, Sound("MusicTitle").volume);

		// Halfway through a two-second cross-fade, both tracks are near 0.5.
		audio.PlaySoundWithTag("MusicIntro", "Music", 2);
		Play.Do("wait 1");
		Assert.Equal(0.5f, Sound("MusicTitle").volume, 1);
		Assert.Equal(0.5f, Sound("MusicIntro").volume, 1);
		Play.Do("wait 1.1");
		Assert.False(Sound("MusicTitle").isPlaying);
		Assert.Equal(1, Sound("MusicIntro").volume);
		// Switched back to while it still fades out, a sound fades in and stays.
		audio.PlaySoundWithTag("MusicTitle", "Music", 1);
		Play.Do("wait 0.5");
		audio.PlaySoundWithTag("MusicIntro", "Music", 1);
		Play.Do("wait 2.5");
		Assert.True(audio.IsPlayingWithTag("Music"));

		// A fade-out called straight after a fade-in waits for it: at 1 second the volume is full,
		// and at 1.5 seconds it is halfway down.
		audio.FadeIn("SpellCast", 1);
		audio.FadeOut("SpellCast", 1);
		Play.Do("wait 1");
		Assert.True(Sound("SpellCast").isPlaying);
		Assert.Equal(1, Sound("SpellCast").volume, 1);
		Play.Do("wait 0.5");
		Assert.Equal(0.5f, Sound("SpellCast").volume, 1);

		audio.FadeIn("SpellEffect", 1);
		Play.Do("wait 0.5");
		// Stopping halfway through a fade-in stops the sound and leaves its volume at the 0.5 it
		// had reached.
		audio.StopSound("SpellEffect");
		Play.Do("wait 0.5");
		Assert.False(audio.IsPlaying("SpellEffect"));
		Assert.Equal(0.5f, Sound("SpellEffect").volume, 1);
	}

	[Fact]
	public void LoopedSoundsFollowEachOtherInARingUntilStopped()
	{
		Play.Load();
		// A ring of Meow1, Nothing and Meow2 with delays of 0.5, 0 and 0.5; Nothing names no sound
		// and is passed over.
		AudioManager.ms_Instance.LoopSounds("Meows", new[] { "Meow1", "Nothing", "Meow2" }, new[] { 0.5f, 0, 0.5f });
		Assert.True(Sound("Meow1").isPlaying);
		Play.Do("wait 0.6");
		Assert.True(Sound("Meow2").isPlaying);
		// After Meow2 the ring wraps back to Meow1, which restarts from its beginning.
		Play.Do("wait 0.5");
		Assert.True(Sound("Meow1").isPlaying);
		Assert.InRange(Sound("Meow1").time, 0, 0.2f);
		AudioManager.ms_Instance.StopLoopSounds("Meows");
		Play.Do("wait 1");
		Assert.False(Sound("Meow1").isPlaying || Sound("Meow2").isPlaying);
	}
}
