/*
 * Drives the player with simulated keys through LevelTest.Hold, then checks position, the animator
 * parameters and the grounded and jumping flags. The tests cover running and walking, jumping and
 * landing, fall damage read from the log, input override, the follow camera, and
 * SetOverrideClimbing.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MovementTests : LevelTest {

	[Fact]
	public void AMovesRightAndDLeftRunningUnlessShiftWalks() {
		Hold(1, KeyCode.A);
		Assert.True(Pos.x > 5);
		Assert.InRange(Anim.GetFloat("moveSpeed"), 1.9f, 2.1f);
		float run = Pos.x;

		// Each Hold releases every key it is not given, so the empty Hold lets the player stop
		// before turning; a moveSpeed near 2 is the run value.
		Hold(1);
		Hold(1, KeyCode.D);
		Assert.True(Pos.x < run - 5);
		Assert.InRange(Anim.GetFloat("moveSpeed"), 1.9f, 2.1f);

		Hold(1);
		float start = Pos.x;
		Hold(1, KeyCode.A, KeyCode.LeftShift);
		Assert.InRange(Anim.GetFloat("moveSpeed"), 0.9f, 1.1f);
		// One second of walking covers at least 2 units but at least 1 less than the run distance,
		// with moveSpeed near 1.
		Assert.InRange(Pos.x - start, 2, run - 1);
	}

	[Fact]
	public void SpaceJumpsOnceAndThePlayerLandsAgain() {
		Hold(0.1f, KeyCode.Space);
		Assert.InRange(Body.velocity.y, 7, 7.5f);
		Hold(0.3f);
		Assert.False(player.grounded);
		Assert.True(Pos.y > 2);
		Assert.True(Anim.GetBool("isJumping"));

		Hold(2);
		Assert.True(player.grounded);
		Assert.False(Anim.GetBool("isJumping"));
		Assert.InRange(Pos.y, 0.95f, 1.05f);

		// A brief press after landing is enough to start a second jump.
		Hold(0.02f, KeyCode.Space);
		Hold(0.38f);
		Assert.True(Pos.y > 2 && player.jumping);
	}

	[Fact]
	public void OnlyADropOfOverOneAndAHalfHurts() {
		player.transform.position = new Vector3(0, 5, 0);
		var damage = Regex.Match(Log(() => Hold(2)), @"Damage applied to character\(Player\) from Falling: ([\d.]+)");
		Assert.True(damage.Success);
		Assert.True(float.Parse(damage.Groups[1].Value) > 0);

		player.transform.position = new Vector3(0, 1.45f, 0);
		// An empty log means the drop from y 1.45 wrote no damage line, and nothing else either.
		Assert.Equal("", Log(() => Hold(2)));
		Assert.True(player.grounded);
	}

	[Fact]
	public void OverriddenInputIgnoresTheKeys() {
		Hold(0.2f);
		Control.overrideInput = true;
		Hold(1, KeyCode.A, KeyCode.Space);
		Assert.InRange(Pos.x, -0.01f, 0.01f);
		Assert.InRange(Pos.y, 0.95f, 1.05f);
	}

	[Fact]
	public void TheCameraKeepsItsOffsetAndStaysWithoutATarget() {
		CameraFollow camera = Level.Camera(player.transform);
		Hold(2, KeyCode.A);
		Hold(2);
		Assert.True(Pos.x > 10);
		Assert.InRange(Vector3.Distance(camera.transform.position, Pos + new Vector3(0, 2, -10)), 0, 0.1f);

		camera.target = null;
		Vector3 still = camera.transform.position;
		Hold(1, KeyCode.D);
		Assert.Equal(still, camera.transform.position);
	}

	[Fact]
	public void SetOverrideClimbingTakesInputOnlyForOne() {
		Control.SetOverrideClimbing(1);
		Assert.True(Control.overrideInput && Anim.GetBool("isClimbing"));
		Control.SetOverrideClimbing(2);
		Assert.False(Control.overrideInput || Anim.GetBool("isClimbing"));
	}
}
