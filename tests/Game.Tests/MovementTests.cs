using UnityEngine;
using Xunit;

/// <summary>
/// Movement from the joystick: a drag on the HUD's virtual joystick sends the player the stick
/// data (SetMoveParams), and the player's tick runs it along the stick at its movement speed; a slow
/// lowers that speed and frozen movement stops it.
/// </summary>
public class MovementTests : GameTest
{
	// A full joystick drag runs the player along it (screen right = world -x) at run speed; release stops it.
	[Fact]
	public void JoystickDragRunsThePlayerAtRunSpeedUntilReleased()
	{
		PlayerActor player = Level();
		Vector3 start = player.transform.position;

		float moved = Drag(player, 1f);
		Assert.Equal(player.MaxMovementSpeed, moved, 1);
		Assert.Equal(Constants.playerRunSpeed, player.MaxMovementSpeed);
		Assert.True(player.transform.position.x < start.x);
		Assert.Equal(start.z, player.transform.position.z, 3);

		Vector3 stopped = player.transform.position;
		EngineLoop.RunFrames(30);
		Assert.Equal(stopped, player.transform.position);
		AssertNoErrors();
	}

	// A slow takes 40% off the speed and distance run; frozen movement keeps the player in place.
	[Fact]
	public void SlowedPlayerRunsSlowerAndFrozenPlayerStaysPut()
	{
		PlayerActor player = Level();
		StatusEffectManager.GetInstance().AddDebuff(player, Debuff.DebuffType.SLOW, 10f);
		EngineLoop.RunFrame();
		Assert.Equal(Constants.playerRunSpeed * 0.6f, player.MaxMovementSpeed, 3);
		Assert.Equal(Constants.playerRunSpeed * 0.6f, Drag(player, 1f), 1);

		player.FreezeMovement();
		Assert.Equal(0f, Drag(player, 1f));
	}

	/// <summary>Presses the HUD joystick, drags it well past its full deflection to the right, holds it
	/// for the given seconds of frames, releases it and returns the distance the player ran.</summary>
	private static float Drag(PlayerActor player, float seconds)
	{
		GameObject stick = InterfaceManager.GetInstance().HUD.virtualJoystick;
		Vector3 start = player.transform.position;
		UICamera.Press(stick, Constants.Instance.uiCamera.cachedCamera.WorldToScreenPoint(stick.transform.position));
		UICamera.Drag(new Vector2(100f, 0f));
		EngineLoop.RunFrames(Mathf.RoundToInt(seconds * 60f));
		UICamera.Release();
		EngineLoop.RunFrame();
		return Vector3.Distance(start, player.transform.position);
	}

	/// <summary>A core world in a level whose HUD joystick sends its data to the player's SetMoveParams
	/// and has an outline 128 units wide, as the HUD prefab sets them.</summary>
	private static PlayerActor Level()
	{
		World.EnterLevel(Constants.JUNGLE_01, "level4");
		VirtualJoystick joystick = World.RegisterHudPrefab().virtualJoystick.GetComponent<VirtualJoystick>();
		joystick.methodToCall = "SetMoveParams";
		joystick.outlineSprite.transform.localScale = new Vector3(128f, 128f, 1f);
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}
}
