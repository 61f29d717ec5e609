using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using SoundType = AudioManager.SoundType;

/// <summary>
/// Audio: AudioManager plays every sound on a pooled SoundEffect (an AudioSource it lends out and takes back),
/// as a one-shot or looping effect, music or ambience, at its category's volume; scene objects start sounds
/// when the player walks into them (PlayAmbientSoundTrigger, PlaySoundTrigger), at level start
/// (PlaySoundOnStart) or now and then (PlaySoundAtInterval).
/// </summary>
public class AudioTests : GameTest
{
	// Rule: walking into an ambience zone starts its looping ambience where the zone is; walking out stops it by
	// name and the effect goes back to the pool, free for the next sound.
	[Fact]
	public void AmbienceZonePlaysWhileThePlayerIsInsideIt()
	{
		PlayerActor player = CreateWorld();
		AudioClip river = Clip("river");
		Vector3 zone = player.transform.position + new Vector3(20f, 0f, 0f);
		PlayAmbientSoundTrigger trigger = Trigger<PlayAmbientSoundTrigger>(zone);
		trigger.clip = river;
		trigger.volume = 0.6f;

		player.transform.position = zone;
		EngineLoop.RunFrame();
		SoundEffect ambience = Playing(river).Single();
		Assert.Equal(SoundType.AMBIENT, ambience.SoundType);
		Assert.True(ambience.IsLooping);
		Assert.Equal(zone, ambience.transform.position);
		EngineLoop.RunFor(2f);
		Assert.True(ambience.IsPlaying);

		player.transform.position = zone + new Vector3(10f, 0f, 0f);
		EngineLoop.RunFrame();
		Assert.Empty(Playing(river));
		Assert.Same(AudioManager.GetInstance().transform, ambience.transform.parent);
		Assert.Null(ambience.AudioSrc.clip);
		AssertNoErrors();
	}

	// Rule: a scene's start sounds play once the level runs: music loops on, an effect plays on the player and
	// goes back to the pool when done, and each starter object removes itself (also one without a clip).
	[Fact]
	public void StartSoundsPlayMusicAndEffectsAndTheirObjectsRemoveThemselves()
	{
		PlayerActor player = CreateWorld();
		AudioClip theme = Clip("theme"), horn = Clip("horn");
		PlaySoundOnStart music = Starter(theme, PlaySoundOnStart.ClipType.MUSIC);
		PlaySoundOnStart effect = Starter(horn, PlaySoundOnStart.ClipType.SFX);
		PlaySoundOnStart silent = Starter(null, PlaySoundOnStart.ClipType.AMBIENT);

		EngineLoop.RunFrame();
		Assert.False(music || effect || silent);
		SoundEffect song = Playing(theme).Single();
		Assert.Equal(SoundType.MUSIC, song.SoundType);
		SoundEffect blast = Playing(horn).Single();
		Assert.Same(player.transform, blast.transform.parent);

		EngineLoop.RunFor(1f);
		Assert.True(song.IsPlaying);
		Assert.Empty(Playing(horn));
		Assert.Same(AudioManager.GetInstance().transform, blast.transform.parent);
		AssertNoErrors();
	}

	// Rule: the same one-shot clip is not played again within the device's gap (0.05 s on a wide HD phone),
	// another clip is, and the first plays again once the gap has passed.
	[Fact]
	public void OneShotClipIsNotRepeatedWithinTheDevicesGap()
	{
		PlayerActor player = CreateWorld();
		Assert.Equal(GameManager.DeviceType.iPhone_Retina_Wide, GameManager.Device);
		AudioManager audio = AudioManager.GetInstance();
		AudioClip swing = Clip("swing"), hit = Clip("hit");

		Assert.NotNull(audio.PlaySound(player.transform, swing));
		Assert.Null(audio.PlaySound(player.transform, swing));
		Assert.NotNull(audio.PlaySound(player.transform, hit));
		EngineLoop.RunFrames(2);
		Assert.Null(audio.PlaySound(player.transform, swing));
		EngineLoop.RunFrames(2);
		Assert.NotNull(audio.PlaySound(player.transform, swing));
		AssertNoErrors();
	}

	// Rule: effects play at their own volume times the effects volume and follow a change of it while they play;
	// once stopped (by name) and back in the pool a later change no longer touches them.
	[Fact]
	public void EffectsFollowTheEffectsVolumeUntilTheyStop()
	{
		PlayerActor player = CreateWorld();
		AudioManager audio = AudioManager.GetInstance();
		AudioClip fire = Clip("fire"), wind = Clip("wind");
		AudioManager.sfxVolume = 0.5f;
		audio.PlaySound_Looping(player.transform, fire, 0.8f);
		audio.PlaySound_Looping(player.transform.position, wind, 0.6f);
		AudioSource fireSource = Playing(fire).Single().AudioSrc, windSource = Playing(wind).Single().AudioSrc;
		Assert.Equal(0.4f, fireSource.volume, 3);

		AudioManager.sfxVolume = 0.25f;
		Assert.Equal(0.2f, fireSource.volume, 3);
		Assert.Equal(0.15f, windSource.volume, 3);

		audio.StopSound_Looping("fire");
		Assert.Empty(Playing(fire));
		Assert.True(windSource.isPlaying);
		AudioManager.sfxVolume = 1f;
		Assert.Equal(0.2f, fireSource.volume, 3);
		Assert.Equal(0.6f, windSource.volume, 3);
		AssertNoErrors();
	}

	// Rule: an interval sound plays on the player again and again, each time after a wait between its minimum
	// and maximum; one without a clip removes only its script.
	[Fact]
	public void IntervalSoundPlaysOnThePlayerBetweenItsMinimumAndMaximumWait()
	{
		PlayerActor player = CreateWorld();
		AudioClip bird = Clip("bird");
		PlaySoundAtInterval chirps = new GameObject("Birds").AddComponent<PlaySoundAtInterval>();
		chirps.clip = bird;
		chirps.minInterval = 1f;
		chirps.maxInterval = 2f;
		GameObject nothing = new GameObject("Nothing");
		PlaySoundAtInterval empty = nothing.AddComponent<PlaySoundAtInterval>();

		List<float> plays = new List<float>();
		for (int frame = 0; frame < 7 * 60; frame++)
		{
			EngineLoop.RunFrame();
			if (Playing(bird).Any(s => s.transform.parent == player.transform))
			{
				plays.Add(Time.time);
			}
		}

		Assert.InRange(plays.Count, 3, 7);
		Assert.InRange(plays[0], 0.99f, 2.05f);
		for (int i = 1; i < plays.Count; i++)
		{
			Assert.InRange(plays[i] - plays[i - 1], 0.99f, 2.05f);
		}
		Assert.True(nothing);
		Assert.False(empty);
		AssertNoErrors();
	}

	/// <summary>The core world in the first jungle level with GameManager running; the player's body is a
	/// kinematic rigidbody with a collider, as physics triggers need.</summary>
	private static PlayerActor CreateWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		player.gameObject.AddComponent<SphereCollider>();
		player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		return player;
	}

	private static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	/// <summary>A scene trigger box (4 units wide) carrying T.</summary>
	private static T Trigger<T>(Vector3 position) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 4f);
		return go.AddComponent<T>();
	}

	private static PlaySoundOnStart Starter(AudioClip clip, PlaySoundOnStart.ClipType type)
	{
		PlaySoundOnStart starter = new GameObject("Start " + type).AddComponent<PlaySoundOnStart>();
		starter.clip = clip;
		starter.typeOfClip = type;
		return starter;
	}

	/// <summary>The pooled effects now playing that clip.</summary>
	private static IEnumerable<SoundEffect> Playing(AudioClip clip)
	{
		return ((SoundEffect[])Object.FindObjectsOfType(typeof(SoundEffect))).Where(s => s.AudioSrc.clip == clip).ToList();
	}
}
