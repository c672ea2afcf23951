/*
 * Small checks in and out of the scene: footsteps while walking, a waypoint target set on the
 * first path point, FixedRotation under a turned parent, and a faded-out sound played again. The
 * last two build their own objects in Play.Own and don't load the scene.
 */
using UnityEngine;
using Xunit;

public class SlipTests
{
	[Fact]
	public void FootstepsAlternateBetweenStep1AndStep2()
	{
		Play.StartGame();
		Input.SetKey("right", true);
		// Step1 must start within two seconds of walking, and Step2 within a second after that.
		Assert.True(Play.Until(() => Play.Find<AudioSource>("Step1").isPlaying, 2));
		Assert.True(Play.Until(() => Play.Find<AudioSource>("Step2").isPlaying, 1));
	}

	[Fact]
	public void WaypointTargetOnTheFirstPointMovesThePlayerThere()
	{
		Play.StartGame();
		Play.Do("press right", "hold right 1", "wait 0.5");
		Transform first = WaypointManager.ms_Instance.m_Waypoints.GetChild(0);
		// Once the player has walked off, setting the target to point 0 puts it exactly on that
		// point a frame later.
		WaypointManager.ms_Instance.m_WaypointTarget = first;
		Play.Do("wait 0.1");
		Assert.Equal(first.position, GameManager.ms_Instance.m_Player.transform.position);
	}

	[Fact]
	public void FixedRotationKeepsTheDepthOfItsOffset()
	{
		Transform parent = null, child = null;
		Play.Own(() =>
		{
			parent = new GameObject("Parent").transform;
			child = new GameObject("Child", typeof(FixedRotation)).transform;
			child.SetParent(parent, false);
			child.localPosition = new Vector3(1, 2, 3);
		});
		// With the parent turned 90°, the child's world offset stays (1, 2, 3) unturned and its
		// rotation stays identity.
		parent.rotation = Quaternion.Euler(0, 90, 0);
		Play.Do("wait 0.1");
		Assert.True(new Vector3(1, 2, 3) == child.position - parent.position, (child.position - parent.position).ToString());
		Assert.Equal(Quaternion.identity.eulerAngles, child.rotation.eulerAngles);
	}

	[Fact]
	public void FadedOutSoundComesBackAtItsSceneVolume()
	{
		AudioSource quiet = null;
		Play.Own(() =>
		{
			Transform audio = new GameObject("AudioManager", typeof(AudioManager)).transform;
			foreach (string name in new[] { "Quiet", "Loud" })
			{
				var source = new GameObject(name, typeof(AudioSource)).GetComponent<AudioSource>();
				source.transform.SetParent(audio, false);
				// Ten seconds of mono at 44100 samples per second, which is long enough to still
				// be playing when checked.
				source.clip = AudioClip.Create(name, 44100 * 10, 1, 44100, false);
			}
			quiet = audio.GetChild(0).GetComponent<AudioSource>();
			quiet.volume = 0.5f;
		});
		AudioManager.ms_Instance.PlaySoundWithTag("Quiet", "Music");
		// Loud takes the Music tag with a one-second fade, so Quiet fades out and has stopped by
		// 1.5 seconds.
		AudioManager.ms_Instance.PlaySoundWithTag("Loud", "Music", 1);
		Play.Do("wait 1.5");
		Assert.False(quiet.isPlaying);
		// Played again, Quiet is back at its scene volume of 0.5 rather than the faded one.
		AudioManager.ms_Instance.PlaySound("Quiet");
		Assert.Equal(0.5f, quiet.volume);
	}
}
