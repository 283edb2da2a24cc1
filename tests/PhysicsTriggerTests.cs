/*
 * Builds crates, a rope, a slide, water and a zipline with the LevelTest helpers, holds keys, and
 * checks the inputOverride flags, animator parameters, Rigidbody state, joints and
 * playerTrigger.allowTrigger. Each interaction starts on a key or on entering a zone, several take
 * over input while they last, and each hands control back by a key, by leaving or after a wait.
 */
using UnityEngine;
using DorbeTix.Trigger;
using Xunit;
using static UnityEngine.KeyCode;

/// <summary>Push and pull, rope, slide, water and zipline, run through playerTrigger.</summary>
public class PhysicsTriggerTests : LevelTest {

	/// <summary>A crate on the floor at x with its push trigger on its -X side; the player beside it.</summary>
	pushTarget Crate(float x) {
		GameObject crate = Level.Box("Crate", new Vector3(x, 0.5f, 0), Vector3.one);
		crate.AddComponent<MeshRenderer>();
		var body = crate.AddComponent<Rigidbody>();
		// The push side spans x-1 to x-0.5, flush against the crate's -X face; parenting it to the
		// crate keeps it there as the crate moves.
		GameObject side = Level.Box("PushSide", new Vector3(x - 0.75f, 0.5f, 0), new Vector3(0.5f, 1, 1), true);
		side.transform.parent = crate.transform;
		var push = side.AddComponent<pushTarget>();
		push.pushPullObject = body;
		// The player starts at x-1.4, next to the push side, and the empty Hold lets it settle
		// before any key is pressed.
		player.transform.position = new Vector3(x - 1.4f, 1, 0);
		Hold(0.1f);
		return push;
	}

	[Fact]
	public void LeftControlJoinsTheCrateToThePlayerUntilLetGo() {
		Rigidbody crate = Crate(3).pushPullObject;
		Hold(0.1f, LeftControl);
		Assert.True(Control.pushPullInput && Anim.GetBool("isPushing"));
		// Grabbing places the player at x 1.55, makes the crate heavier and draggier (mass 5, drag
		// 5), and ties it to the player's body with a FixedJoint.
		Assert.Equal(1.55f, Pos.x, 3);
		Assert.True(crate.mass == 5 && crate.drag == 5);
		Assert.Equal(Body, crate.GetComponent<FixedJoint>().connectedBody);

		Hold(0.5f, LeftControl, A);
		Assert.True(Pos.x > 4);
		Assert.Equal(1.45f, crate.position.x - Pos.x, 2);
		Assert.True(Anim.GetFloat("pushPullSpeed") > 0.9f);

		Hold(0.1f);
		Assert.Null(crate.GetComponent<FixedJoint>());
		Assert.False(Control.pushPullInput || Anim.GetBool("isPushing"));
		Assert.True(crate.mass == 1 && crate.drag == 0);
	}

	[Fact]
	public void NoPushInTheAirAndNoPullOverAnEdge() {
		Crate(-98);
		// Lifted to y 1.5, the player is airborne when LeftControl is pressed, so no grab starts;
		// the half second that follows lets it land.
		player.transform.position = new Vector3(-99.4f, 1.5f, 0);
		Hold(0.04f, LeftControl);
		Assert.False(Control.pushPullInput);

		Hold(0.5f);
		Hold(0.1f, LeftControl);
		Assert.True(Control.pushPullInput);
		Hold(0.5f, LeftControl, D);
		// Pulling with D halts at x -99.45 with input still overridden, and only pressing A
		// releases it and moves the player back.
		Assert.Equal(-99.45f, Pos.x, 2);
		Assert.True(Control.overrideInput);
		Hold(0.1f, LeftControl, A);
		Assert.False(Control.overrideInput);
		Assert.True(Pos.x > -99.4f);
	}

	[Fact]
	public void ACratePushedOverALedgeIsKickedAway() {
		// The low box spans x 100 to 120 with its top at y -3, so the crate pushed from x 97 has a
		// lower surface to fall to.
		Level.Box("Low", new Vector3(110, -3.5f, 0), new Vector3(20, 1, 10));
		Rigidbody crate = Crate(97).pushPullObject;
		Hold(0.1f, LeftControl);
		// A zero-second Hold only sets the keys, so Until runs its frames with LeftControl and A
		// held.
		Hold(0, LeftControl, A);
		Until(() => Anim.GetBool("doPushKick"), 2);
		Assert.Null(crate.GetComponent<FixedJoint>());
		Assert.True(Control.overrideInput && Body.isKinematic);
		float x = crate.position.x;

		Hold(0.4f);
		Assert.True(crate.position.x > x);
		Assert.True(Control.overrideInput);
		// The kick keeps input for at least 0.4 s and returns it within 0.6 s. A grab right after
		// that fails, but one a second later works.
		Hold(0.2f);
		Assert.False(Control.overrideInput || Body.isKinematic);
		Hold(0.1f, LeftControl);
		Assert.False(Control.pushPullInput);
		Hold(1);
		Hold(0.1f, LeftControl);
		Assert.True(Control.pushPullInput);
	}

	[Fact]
	public void TheRopeSwingsTheJumpingPlayerUntilSpace() {
		var end = new GameObject("RopeEnd").AddComponent<Rigidbody>();
		end.useGravity = false;
		Trigger<ropeTarget>(new Vector3(0, 3, 0), new Vector3(4, 4, 2), r => {
			r.hookPoint = Point(0, 8);
			r.ropeEnd = end;
		});
		// E on the ground does not take the rope; the player has to jump first and press E in the
		// air.
		Hold(0.2f, E);
		Assert.False(Control.overrideInput);

		Hold(0.1f, KeyCode.Space);
		Hold(0.1f, E);
		Assert.True(Control.overrideInput && player.avoidFallDamage && Anim.GetBool("isSwinging"));
		Assert.False(playerTrigger.allowTrigger);
		Assert.Equal(Body, end.GetComponent<FixedJoint>().connectedBody);
		Hold(2);
		// Hanging settles the player about 5 units from the hook at (0, 8, 0).
		Assert.InRange(Vector3.Distance(Pos, new Vector3(0, 8, 0)), 4.8f, 5.4f);

		Hold(1, D);
		Assert.True(Pos.x < -1);
		float side = Anim.GetFloat("swingSide");
		Assert.True(side < -0.3f);
		Body.velocity = Vector3.down;
		Hold(0.02f);
		Assert.True(Anim.GetFloat("swingSide") <= side);

		Hold(0.1f, KeyCode.Space);
		Assert.False(Control.overrideInput || Anim.GetBool("isSwinging"));
		Assert.True(playerTrigger.allowTrigger && player.jumping);
		Assert.Null(end.GetComponent<FixedJoint>());
	}

	/// <summary>A slide zone from x 3 to 5 that the player runs into.</summary>
	void SlideIn() {
		Trigger<slideTarget>(new Vector3(4, 2, 0), new Vector3(2, 4, 2), s => {
			s.perFrameAABBcheck = true;
			s.endLookat = Point(10, 1);
		});
		Hold(0, A);
		Until(() => Anim.GetBool("isSliding"), 2);
	}

	[Fact]
	public void TheSlidePushesThePlayerAlongUntilItLeaves() {
		SlideIn();
		Assert.True(Control.overrideInput);
		Hold(1);
		Assert.True(Body.velocity.x > 0.3f && player.transform.forward.x > 0.8f);

		Until(() => !Anim.GetBool("isSliding"), 8);
		Assert.True(Pos.x > 5.4f);
		Assert.False(Control.overrideInput);
	}

	[Fact]
	public void SpaceJumpsOutOfTheSlideWhichWaitsBeforeStartingAgain() {
		SlideIn();
		Hold(0.6f);
		Hold(0.1f, KeyCode.Space);
		Assert.False(Control.overrideInput || Anim.GetBool("isSliding"));
		Assert.True(player.jumping);
		Hold(0.3f);
		Assert.False(Anim.GetBool("isSliding"));
		Hold(0.2f);
		// The slide does not start again within 0.3 s of the jump, but it does within 0.5 s.
		Assert.True(Anim.GetBool("isSliding"));
	}

	[Fact]
	public void WaterSlowsThePlayerToAWadeWhileInside() {
		Trigger<waterTarget>(new Vector3(10, 1, 0), new Vector3(16, 2, 2));
		player.transform.position = new Vector3(4, 1, 0);
		Hold(0.5f, A);
		Assert.True(Control.wadeInput);
		Assert.False(player.running);
		Assert.InRange(Anim.GetFloat("moveSpeed"), 0.9f, 1.1f);
		Assert.True(Anim.GetFloat("movementType") > 0.9f);
		// Wading covers 1 to 4 units in half a second. The water box spans x 2 to 18, so x 19 is
		// past its end.
		Assert.InRange(Pos.x - 4, 1, 4);

		Until(() => Pos.x > 19, 4);
		Hold(0.5f);
		Assert.False(Control.wadeInput);
		Assert.True(Anim.GetFloat("movementType") < 0.1f);
	}

	/// <summary>A line from x -5 * direction to x 5 * direction, the player below it at -2 * direction.</summary>
	ziplineTarget Zipline(float direction = -1) {
		player.transform.position = new Vector3(-2 * direction, 1, 0);
		return Trigger<ziplineTarget>(new Vector3(0, 4, 0), new Vector3(10, 8, 2), z => {
			z.perFrameAABBcheck = true;
			z.lineStart = Point(-5 * direction, 4);
			z.lineEnd = Point(5 * direction, 4);
			z.attachPoint = Point(0, 0);
			z.attachPoint.parent = z.transform;
			z.ropePiece = new GameObject("Rope");
		});
	}

	[Theory]
	[InlineData(-1)]
	[InlineData(1)]
	public void TheZiplineCarriesThePlayerToItsEnd(float direction) {
		ziplineTarget zip = Zipline(direction);
		Assert.Equal(zip.lineStart.position, zip.ropePiece.transform.position);
		Assert.Equal(10, zip.ropePiece.transform.localScale.y, 3);
		// The rope piece sits at lineStart, with its local up axis along the line and a y scale of
		// 10, the line's length.
		Assert.Equal(direction, zip.ropePiece.transform.TransformDirection(Vector3.up).x, 3);

		Hold(0.5f, E);
		Assert.False(Control.ziplineInput);
		Hold(0.6f);
		Hold(0.02f, E);
		Assert.True(Control.ziplineInput && Anim.GetBool("isZiplining"));
		Assert.False(playerTrigger.allowTrigger);
		Assert.Equal(new Vector3(-2 * direction, 4, 0), zip.attachPoint.position);

		Hold(1);
		Assert.True(Pos.y > 1.5f);
		Until(() => !Control.ziplineInput, 5);
		// lineEnd is at x 5 * direction, so the ride ends within 1.5 of it.
		Assert.True(Pos.x * direction > 3.5f);
		Assert.True(playerTrigger.allowTrigger);
		Assert.False(Anim.GetBool("isZiplining"));
	}

	[Fact]
	public void SpaceJumpsOffTheZipline() {
		Zipline();
		Hold(1.1f);
		Hold(0.02f, E);
		Hold(0.5f);
		Hold(0.02f, KeyCode.Space);
		Assert.False(Control.ziplineInput);
		Assert.True(player.jumping && playerTrigger.allowTrigger);
	}
}
