/*
 * Builds a ledge, a death zone, a ladder, a lever and a lane zone out of boxes and points, drives
 * the player with keys, and checks how each takes input and gives it back. Several also make the
 * body kinematic, clear playerTrigger.allowTrigger, or drop their trigger from
 * playerTrigger.currentTrigger when they end.
 */
using UnityEngine;
using DorbeTix.Trigger;
using Xunit;
using static UnityEngine.KeyCode;

/// <summary>Ledge climb, death zone, ladder, lever and lane change, run through playerTrigger.</summary>
public class PlayerTriggerTests : LevelTest {

	/// <summary>A ledge (x 3..9, top at y 3) with its grab trigger at the wall.</summary>
	climbTarget Ledge(System.Action<climbTarget> setup = null) {
		Level.Box("Ledge", new Vector3(6, 1.5f, 0), new Vector3(6, 3, 10));
		player.transform.position = new Vector3(1.9f, 1, 0);
		// The grip trigger spans x 2 to 3.2 and y 2.1 to 3.1, against the ledge wall at x 3;
		// upTarget lies just below the ledge top at y 3.
		return Trigger<climbTarget>(new Vector3(2.6f, 2.6f, 0), new Vector3(1.2f, 1, 2), c => {
			c.upTarget = Point(2.45f, 2.9f);
			c.endTarget = Point(4, 4);
			c.LookAtTarget = Point(5, 2.9f);
			setup?.Invoke(c);
		});
	}

	[Fact]
	public void AJumpIntoTheLedgeClimbsToUpTargetAndGivesControlBack() {
		climbTarget ledge = Ledge();
		Hold(0.1f, KeyCode.Space);
		// A jump into the grip starts the climb at once, with the body kinematic and the collider
		// a trigger until the climb ends.
		Assert.True(Control.overrideInput && Body.isKinematic && player.collider.isTrigger);
		Assert.True(Anim.GetBool("isClimbing"));

		Until(() => !Anim.GetBool("isClimbing"));
		Assert.InRange(Vector3.Distance(Pos, ledge.upTarget.position), 0, 0.25f);
		Assert.True(Control.overrideInput);

		Hold(0.8f);
		Assert.True(Anim.GetBool("endClimb"));
		Assert.False(Control.overrideInput || Body.isKinematic || player.collider.isTrigger);
		Assert.DoesNotContain(ledge.gameObject, playerTrigger.currentTrigger);
	}

	[Fact]
	public void AShortHangPullsThePlayerUpOntoTheLedge() {
		Ledge(c => c.delayClimbHangTime = 0.3f);
		Hold(0.1f, KeyCode.Space);
		Hold(2);
		Assert.True(player.grounded);
		// With a 0.3 s hang the player ends standing on the ledge top at y 3, so Pos.y is near 4,
		// just as y 1 is standing on the floor.
		Assert.InRange(Pos.y, 3.9f, 4.1f);
		Assert.True(Pos.x > 3);
	}

	[Fact]
	public void NoClimbWithoutAJumpFromBelowTheGripOrWithSomethingAbove() {
		Ledge();
		// Standing at y 2.2, inside the grip but not jumping, does not start a climb.
		player.transform.position = new Vector3(1.9f, 2.2f, 0);
		Hold(0.3f);
		Assert.False(Control.overrideInput);

		player.jumping = true;
		// Jumping but already at y 2.9, near the top of the grip, does not start one either.
		player.transform.position = new Vector3(1.9f, 2.9f, 0);
		Hold(0.04f);
		Assert.True(Anim.GetBool("isJumping"));
		Assert.False(Control.overrideInput);
	}

	[Fact]
	public void SomethingAboveTheGripBlocksTheClimb() {
		Ledge(c => c.checkCollisionUp = true);
		// The beam spans y 4 to 4.4 over the grip, which is what checkCollisionUp tests for.
		Level.Box("Beam", new Vector3(3, 4.2f, 0), new Vector3(1, 0.4f, 1));
		Hold(0.1f, KeyCode.Space);
		Hold(0.5f);
		Assert.False(Control.overrideInput || Anim.GetBool("isClimbing"));
	}

	[Fact]
	public void TheDeathZoneStopsThePlayerFreesTheCameraAndSinksIt() {
		CameraFollow camera = Level.Camera(player.transform);
		// The zone spans x -5 to -3, left of the player, so walking with D reaches it.
		Trigger<deathTarget>(new Vector3(-4, 1, 0), new Vector3(2, 2, 2));
		Hold(0, D);
		Until(() => player.isDead);
		Assert.True(Control.overrideInput && Anim.GetBool("isDrowning"));
		Assert.Null(camera.target);

		float y = Pos.y;
		Hold(0.12f, D);
		Assert.False(Anim.GetBool("isDrowning"));
		Hold(0.88f, D);
		// isDrowning is cleared within 0.12 s, and over the full second the player sinks about one
		// unit.
		Assert.InRange(y - Pos.y, 0.9f, 1.1f);
	}

	[Fact]
	public void DeathWaitsForAnotherTriggersOverrideToEnd() {
		Level.Camera(player.transform);
		Trigger<deathTarget>(Pos, new Vector3(2, 2, 2));
		// Death waits while overrideInput is set, and it comes within 0.04 s once the flag clears.
		Control.overrideInput = true;
		Hold(0.5f);
		Assert.False(player.isDead);
		Control.overrideInput = false;
		Hold(0.04f);
		Assert.True(player.isDead);
	}

	/// <summary>A block (top at y 5, face at x -3.6) with a ladder up its face; the player at its foot.</summary>
	ladderTarget Ladder() {
		// The block spans x -10 to -3.6 and y 0 to 5; the ladder trigger covers x -3.8 to -2.2, up
		// to y 6.2.
		Level.Box("Block", new Vector3(-6.8f, 2.5f, 0), new Vector3(6.4f, 5, 10));
		player.transform.position = new Vector3(-2.5f, 1, 0);
		return Trigger<ladderTarget>(new Vector3(-3, 3, 0), new Vector3(1.6f, 6.4f, 2), l => {
			l.ladderLookat = Point(-5, 3);
			l.ladderOffset = Point(-3.1f, 0);
			l.bottomDismount = Point(-3, 0.9f);
			l.topDismount = Point(-3, 5.6f);
			l.endTarget = Point(-5, 6.1f);
		});
	}

	[Fact]
	public void TheLadderClimbsUpAndStepsOffAtTheTop() {
		Ladder();
		Hold(0.1f, E);
		Assert.True(Control.overrideInput && Body.isKinematic && Anim.GetBool("isLadder"));
		Assert.False(playerTrigger.allowTrigger);

		Hold(0.4f, W);
		Assert.InRange(Pos.x, -3.15f, -3.05f);
		Assert.True(Anim.GetFloat("ladderDirection") > 0.5f);
		float y = Pos.y;
		Hold(0.4f, W);
		Assert.InRange(Pos.y - y, 1.9f, 2.1f);
		Hold(0.4f, S);
		// 0.4 s of W climbs about 2 units and 0.4 s of S descends about 1.2, so going down is
		// slower than going up.
		Assert.InRange(y + 2 - Pos.y, 1.1f, 1.3f);
		Assert.True(Anim.GetFloat("ladderDirection") < 0);

		// With W set by a zero-second Hold, Until climbs to the top, where isLadder clears but
		// input stays overridden for the step off.
		Hold(0, W);
		Until(() => !Anim.GetBool("isLadder"));
		Assert.True(Control.overrideInput);
		Hold(1.3f);
		Assert.True(Anim.GetBool("endClimb") && playerTrigger.allowTrigger);
		Assert.False(Control.overrideInput);
		Hold(1);
		Assert.True(player.grounded);
		Assert.InRange(Vector3.Distance(Pos, new Vector3(-5, 6, 0)), 0, 0.8f);
	}

	[Fact]
	public void TheLadderEndsAtTheBottomOrWithAJumpAndNeedsThePlayerInside() {
		ladderTarget ladder = Ladder();
		Hold(0.1f, E);
		Hold(0.1f, S);
		Assert.False(Control.overrideInput || Anim.GetBool("isLadder"));

		Hold(0.1f, E);
		Hold(0.1f, W);
		Hold(0.1f, KeyCode.Space);
		Assert.True(player.jumping);
		Assert.False(Control.overrideInput || Body.isKinematic);

		Hold(2, A);
		Assert.True(Pos.x > 0);
		Hold(0.1f, E);
		// At x above 0 the player is outside the trigger, so E does nothing.
		Assert.DoesNotContain(ladder.gameObject, playerTrigger.currentTrigger);
		Assert.False(Control.overrideInput);
	}

	/// <summary>A lever beside the player's start, facing +Z.</summary>
	leverTarget Lever(GameObject enable, GameObject disable) {
		player.transform.position = new Vector3(0.8f, 1, 0);
		return Trigger<leverTarget>(new Vector3(2, 1, 0), new Vector3(1.5f, 2, 2), l => {
			l.attachPoint = Point(2, 1);
			// lookAtPoint lies in +Z of attachPoint, and the player ends up facing it.
			l.lookAtPoint = Point(2, 1, 2);
			l.leverAnimation = new GameObject("Lever").AddComponent<Animation>();
			l.enableObject = enable;
			l.disableObject = disable;
		});
	}

	[Fact]
	public void TheLeverHoldsThePlayerSwitchesTheObjectsAndGivesControlBack() {
		var bridge = new GameObject("Bridge");
		bridge.SetActive(false);
		var wall = new GameObject("Wall");
		leverTarget lever = Lever(bridge, wall);
		Hold(0.1f, E);
		Assert.True(Control.overrideInput && Anim.GetBool("leverPull") && lever.leverAnimation.isPlaying);

		Hold(1);
		Assert.InRange(Vector3.Distance(Pos, lever.attachPoint.position), 0, 0.1f);
		Assert.True(player.transform.forward.z > 0.8f);
		// The objects switch between 1 and 1.2 s after E, while input is still held; control comes
		// back by 2 s.
		Assert.False(bridge.activeSelf);
		Hold(0.2f);
		Assert.True(bridge.activeSelf);
		Assert.False(wall.activeSelf);
		Assert.True(Control.overrideInput);

		Hold(0.8f);
		Assert.False(Control.overrideInput || Anim.GetBool("leverPull"));
	}

	[Fact]
	public void TheLeverWorksOnceAndSkipsAnUnassignedObject() {
		var wall = new GameObject("Wall");
		leverTarget lever = Lever(null, wall);
		Hold(2.1f, E);
		Assert.False(wall.activeSelf);
		Assert.False(Control.overrideInput);

		player.transform.position = new Vector3(-5, 1, 0);
		Hold(0.1f);
		player.transform.position = new Vector3(0.8f, 1, 0);
		// Leaving and coming back puts the lever into currentTrigger again, yet E starts nothing,
		// because the lever has already been used.
		Hold(0.1f);
		Assert.Contains(lever.gameObject, playerTrigger.currentTrigger);
		Hold(0.1f, E);
		Assert.False(Control.overrideInput || Anim.GetBool("leverPull"));
	}

	/// <summary>A lane zone from z -1 to 4, lanes at z 0 (front) and 3 (back).</summary>
	moveZTarget Lanes(bool autoMoveToZeroZ = false) {
		return Trigger<moveZTarget>(new Vector3(0, 1, 1.5f), new Vector3(4, 2, 5), m => {
			m.frontMove = Point(0, 1, 0);
			m.backMove = Point(0, 1, 3);
			m.autoMoveToZeroZ = autoMoveToZeroZ;
		});
	}

	[Fact]
	public void WAndSWalkThePlayerBetweenTheLanes() {
		Lanes();
		Hold(0.1f, W);
		Assert.True(Control.overrideInput);
		Until(() => !Control.overrideInput);
		Assert.Equal(3, Pos.z);
		Assert.Equal(0, Pos.x);

		Hold(0.1f, S);
		Assert.True(Control.overrideInput);
		Until(() => !Control.overrideInput);
		Assert.Equal(0, Pos.z);
	}

	[Fact]
	public void AutoMoveWalksToTheFrontLaneUnlessNearIt() {
		player.transform.position = new Vector3(0, 1, 1.2f);
		Lanes(true);
		Hold(0.5f);
		Assert.False(Control.overrideInput);
		// At z 1.2 the auto move leaves the player where it is; from z 3 it walks the player to z
		// 0.
		Assert.Equal(1.2f, Pos.z);

		player.transform.position = new Vector3(0, 1, 3);
		Hold(0.1f);
		Assert.True(Control.overrideInput);
		Until(() => !Control.overrideInput);
		Assert.Equal(0, Pos.z);
	}
}
