/*
 * Each test builds a small level in code with Level's helpers and the LevelTest helpers, wires
 * each script's fields by hand, then holds keys for spans of time and asserts on positions,
 * velocities, animator parameters, active flags and the camera's target. Time in the engine stub
 * moves 0.02 s a frame, so every span here is a whole number of frames. Layers and masks are set
 * by hand, because several scripts react only to objects on particular layers.
 */
using UnityEngine;
using DorbeTix.Movement;
using Xunit;
using static UnityEngine.KeyCode;

/// <summary>The companion, its triggers, and the level scripts.</summary>
public class LevelScriptTests : LevelTest {

	/// <summary>
	/// Built like Level.Player, but with aiMovement in place of inputMovement, and with no
	/// inputOverride and no Player tag.
	/// </summary>
	static aiMovement Brother(float x) {
		GameObject go = Level.Character("Brother", new Vector3(x, 1, 0));
		var brother = go.AddComponent<aiMovement>();
		brother.charAnimate = go.GetComponent<DorbeTix.Animate.characterAnimation>();
		brother.movementRigidbody = go.GetComponent<Rigidbody>();
		return brother;
	}

	/// <summary>
	/// A 1 x 1 x 1 box with a body, which the physics stub drops under gravity until it rests with
	/// its centre at y = 0.5 on the floor.
	/// </summary>
	static GameObject Crate(Vector3 position, int layer) {
		GameObject crate = Level.Box("Crate", position, Vector3.one);
		crate.AddComponent<Rigidbody>();
		crate.layer = layer;
		return crate;
	}

	[Fact]
	public void TheCompanionWalksByItsAxisJumpsOnceAndStopsWhenDead() {
		aiMovement brother = Brother(10);
		Animator anim = brother.charAnimate.animate;
		brother.virtualJoystickAxis = -1;
		Hold(1);
		Assert.True(brother.transform.position.x < 7 && brother.transform.forward.x < -0.9f);
		Assert.Equal(2, anim.GetFloat("moveSpeed"));
		brother.virtualJoystickAxis = 1;
		Hold(1);
		Assert.True(brother.movementRigidbody.velocity.x > 3);
		brother.virtualJoystickAxis = 0;
		Hold(1);
		Assert.Equal(Vector3.zero, brother.movementRigidbody.velocity);
		Assert.Equal(0, anim.GetFloat("moveSpeed"));

		brother.aiDoJump = true;
		Hold(0.3f);
		Assert.False(brother.aiDoJump);
		Assert.True(anim.GetBool("isJumping") && brother.transform.position.y > 1.5f);
		Hold(1);
		Assert.False(anim.GetBool("isJumping"));
		Assert.InRange(brother.transform.position.y, 0.95f, 1.05f);

		float x = brother.transform.position.x;
		brother.isDead = true;
		brother.virtualJoystickAxis = -1;
		Hold(1);
		Assert.Equal(x, brother.transform.position.x);
	}

	/// <summary>
	/// The 2 x 2 x 2 trigger is centred on the companion, so the two overlap from the first physics
	/// step. brotherMovement is set before the caller's setup runs. The trigger is returned so that
	/// callers can test whether it destroyed itself.
	/// </summary>
	T Fire<T>(aiMovement brother, System.Action<T> setup = null) where T : brotherMoveTrigger, new() {
		T trigger = Trigger<T>(brother.transform.position, new Vector3(2, 2, 2), t => {
			t.brotherMovement = brother;
			setup?.Invoke(t);
		});
		Hold(0.04f);
		return trigger;
	}

	[Fact]
	public void TheCompanionsTriggersSteerItOnceEach() {
		aiMovement brother = Brother(10);
		// Converting the returned trigger to bool is false once it is destroyed, so this checks
		// that the trigger removed itself after firing.
		Assert.False(Fire<setBrotherRotation>(brother, t => t.rotateLeft = true));
		Assert.Equal(-1, brother.transform.forward.x, 3);
		Fire<setBrotherRotation>(brother);
		Assert.Equal(1, brother.transform.forward.x, 3);

		Fire<setBrotherJump>(brother);
		Assert.True(brother.jumping && brother.movementRigidbody.velocity.y > 3);
		Hold(1.5f);
		Fire<setBrotherTeleport>(brother, t => t.teleportPosition = Point(20, 1));
		Assert.Equal(new Vector3(20, 1, 0), brother.transform.position);

		var gate = new GameObject("Gate");
		setBrotherActive active = Fire<setBrotherActive>(brother, t => {
			t.autoDestroy = false;
			t.setObject = gate;
			t.setActive = false;
		});
		// The gate must still be active at 0.9 s and inactive at 1.0 s, which pins the delay to
		// about one second.
		Hold(0.9f);
		Assert.True(gate.activeSelf && active);
		Hold(0.1f);
		Assert.False(gate.activeSelf || active);

		Fire<setBrotherMoveAxis>(brother, t => t.joystickAxis = -1);
		Assert.Equal(-1, brother.virtualJoystickAxis);
		// A trigger overlapping the player rather than the companion must stay in place and leave
		// the companion's axis unchanged.
		Assert.True(Trigger<setBrotherMoveAxis>(Pos, Vector3.one, t => t.brotherMovement = brother));
		Hold(0.1f);
		Assert.Equal(-1, brother.virtualJoystickAxis);

		Fire<setBrotherRemove>(brother);
		Assert.False(brother);
	}

	[Fact]
	public void TheIntroHoldsThePlayerForASecondThenSendsTheCompanionOff() {
		aiMovement brother = Brother(10);
		GameObject intro = Trigger<introAnimation>(new Vector3(3, 1, 0), new Vector3(2, 2, 2), i => i.brotherMovement = brother).gameObject;
		Hold(0, A);
		Until(() => Control.overrideInput, 1);
		Assert.Equal(Vector3.zero, Body.velocity);
		Assert.True(Body.drag == player.disableSlideDrag && Anim.GetFloat("moveSpeed") == 0);
		float x = Pos.x;
		// A is held for 0.96 s, just short of the second, so the player must not move and the
		// companion must not be sent off until the last 0.04 s.
		Hold(0.96f, A);
		Assert.Equal(x, Pos.x);
		Assert.Equal(0, brother.virtualJoystickAxis);
		Hold(0.04f);
		Assert.False(Control.overrideInput || intro);
		Assert.Equal(-1, brother.virtualJoystickAxis);
	}

	[Fact]
	public void TheLiftSinksUnderThePlayerAndRisesBackOnceItHasLeft() {
		GameObject platform = Level.Box("Lift", new Vector3(5, 3, 0), new Vector3(3, 0.4f, 3));
		var body = platform.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.mass = 100;
		GameObject zone = Level.Box("LiftTrigger", new Vector3(5, 3.25f, 0), new Vector3(3, 1.8f, 3), true);
		platform.layer = zone.layer = 8;
		player.gameObject.layer = 9;
		zone.transform.parent = platform.transform;
		var lift = zone.AddComponent<LiftEventTrigger>();
		lift.rigidMover = body;
		lift.topMover = Point(5, 3);
		lift.lMask = (1 << 8) | (1 << 9);
		player.transform.position = new Vector3(5, 4.2f, 0);

		Hold(0.2f);
		Assert.True(player.grounded);
		Assert.Equal(-lift.dropVelocity, body.velocity.y);
		Hold(1);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.InRange(body.position.y, 0.2f, 0.3f);

		Hold(1, A);
		Assert.InRange(body.position.y, 0.2f, 0.3f);
		Hold(2);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.InRange(body.position.y, 3, 3.1f);

		player.transform.position = new Vector3(5, 4.3f, 0);
		Hold(0.2f);
		// Space is held for a single 0.02 s frame.
		Hold(0.02f, KeyCode.Space);
		Hold(0.1f);
		Assert.True(player.jumping && Anim.GetBool("isJumping"));
	}

	/// <summary>
	/// A trigger with no body, so it does not fall. Its centre at y = 0.5 puts it on the floor, and
	/// the renderer stub takes its bounds from the position and localScale.
	/// </summary>
	static sheepPickupMove Sheep(float x) {
		GameObject go = Level.Box("Sheep", new Vector3(x, 0.5f, 0), Vector3.one, true);
		go.AddComponent<MeshRenderer>();
		var sheep = go.AddComponent<sheepPickupMove>();
		sheep.animate = go.AddComponent<Animator>();
		return sheep;
	}

	[Fact]
	public void EPicksUpOneSheepAtATimeAndPutsItDownOnTheGround() {
		// With both sheep in reach, one press of E must attach exactly one of them, as the XOR
		// check shows.
		sheepPickupMove one = Sheep(0.8f), two = Sheep(-0.8f);
		Hold(0.1f);
		Hold(0.1f, E);
		sheepPickupMove carried = one.isSheepAttached ? one : two;
		Assert.True(one.isSheepAttached ^ two.isSheepAttached);
		Assert.True(carried.animate.GetBool("sheepAttached"));
		Hold(1, A);
		Assert.Equal(Pos, carried.transform.position);

		Hold(0.1f);
		Hold(0.1f, E);
		Assert.False(carried.isSheepAttached || carried.animate.GetBool("sheepAttached"));
		Assert.Null(carried.transform.parent);
		// The dropped sheep must sit within 0.05 of the point at the player's x with y = 0 and z =
		// 0.
		Assert.InRange(Vector3.Distance(new Vector3(Pos.x, 0, 0), carried.transform.position), 0, 0.05f);

		Hold(0.1f);
		Hold(0.1f, E);
		Assert.True(carried.isSheepAttached);
		Object.Destroy(player.gameObject);
		Level.Player(new Vector3(0, 1, 0));
		Hold(0.1f);
		Hold(0.1f, E);
		// After the player is replaced, the new player must still be able to pick up the other
		// sheep.
		Assert.True((carried == one ? two : one).isSheepAttached);
	}

	[Fact]
	public void TheGateOpensOnlyWhenEverySheepIsPennedAndPutDown() {
		CameraFollow camera = Level.Camera(player.transform);
		var gate = new GameObject("Gate");
		// Sheep one already stands inside the pen, which spans x 19 to 23. The gate must wait
		// until the second sheep is also put down there.
		sheepPickupMove one = Sheep(20), two = Sheep(30);
		GameObject pen = Trigger<checkSheepPen>(new Vector3(21, 1, 0), new Vector3(4, 2, 4), c => {
			c.sheep = new[] { one, two };
			c.openGate = gate;
		}).gameObject;
		Hold(0.2f);
		Assert.Equal(player.transform, camera.target);

		player.transform.position = new Vector3(30, 1, 0);
		Hold(0.1f);
		Hold(0.1f, E);
		player.transform.position = new Vector3(22, 1, 0);
		Hold(0.2f);
		Assert.True(two.isSheepAttached);
		Assert.Equal(player.transform, camera.target);

		Hold(0.02f, E);
		float opened = Time.timeSinceLevelLoad;
		Assert.Equal(gate.transform, camera.target);
		Assert.Equal(1, camera.followSpeed);
		Until(() => !gate.activeSelf);
		// The third argument to Assert.Equal rounds both values to one decimal place before
		// comparing them.
		Assert.Equal(2.9f, Time.timeSinceLevelLoad - opened, 1);
		Until(() => camera.target == player.transform);
		Assert.Equal(3.9f, Time.timeSinceLevelLoad - opened, 1);
		Assert.Equal(5, camera.followSpeed);
		Until(() => !pen);
		Assert.Equal(4, Time.timeSinceLevelLoad - opened, 1);
	}

	[Fact]
	public void AFallingCrateSmashesOnlyWhatIsOnHitLayers() {
		// The plank's top is at 0.5, so the crate above it falls 2 units before touching it, about
		// 0.64 s under 9.81 gravity, well within the 1.5 s held.
		GameObject plank = Level.Box("Plank", new Vector3(5, 0.25f, 0), new Vector3(2, 0.5f, 2));
		plank.layer = 10;
		GameObject crate = Crate(new Vector3(5, 3, 0), 0), other = Crate(new Vector3(-5, 3, 0), 0);
		crate.AddComponent<crateSmashEvent>();
		other.AddComponent<crateSmashEvent>();
		Hold(1.5f);
		Assert.False(crate || plank);
		Assert.True(other);
		Assert.Equal(0.5f, other.transform.position.y, 2);
	}

	[Fact]
	public void ACrateInTheRespawnZoneComesBackAtTheRespawnPointWithTheCamera() {
		CameraFollow camera = Level.Camera(player.transform);
		// The template sits far from everything else. The copy must differ from it, and must carry
		// the falling crate's layer 11 rather than the template's layer 0.
		GameObject template = Crate(new Vector3(50, 0.5f, 3), 0);
		Trigger<destroyCrateEvent>(new Vector3(10, 1, 0), new Vector3(2, 2, 2), d => {
			d.pushCrateRespawn = template;
			d.respawnPosition = Point(0, 0.5f, 3);
		});
		GameObject crate = Crate(new Vector3(10, 4, 0), 11);
		Until(() => !crate, 1);
		GameObject copy = camera.target.gameObject;
		Assert.True(copy != template && copy.GetComponent<Rigidbody>());
		Assert.Equal(11, copy.layer);
		Assert.Equal(new Vector3(0, 0.5f, 3), copy.transform.position);
		Assert.Equal(1, camera.followSpeed);
		Hold(2);
		Assert.Equal(player.transform, camera.target);
		Assert.Equal(5, camera.followSpeed);
	}

	[Fact]
	public void TheZiplineShowsWhileTheLiftAndACrateAreBothInThePuzzle() {
		var zipline = new GameObject("Zipline");
		// The zone spans x 8 to 12 and z -2 to 2. The crate on layer 10 stays inside it
		// throughout, while the one on layer 11 is moved in and out.
		Trigger<liftCratePuzzle>(new Vector3(10, 1, 0), new Vector3(4, 2, 4), p => p.enableZipline = zipline);
		Crate(new Vector3(10, 0.5f, 0), 10);
		GameObject lift = Crate(new Vector3(20, 0.5f, 0), 11);
		Hold(0.1f);
		Assert.False(zipline.activeSelf);
		lift.transform.position = new Vector3(10, 0.5f, 1.5f);
		Hold(0.1f);
		Assert.True(zipline.activeSelf);
		lift.transform.position = new Vector3(20, 0.5f, 0);
		Hold(0.1f);
		Assert.True(zipline.activeSelf);
		// The player, 2 high with its centre at y = 1, overlaps the zone's y range of 0 to 2, and
		// its arrival must hide the zipline again.
		player.transform.position = new Vector3(11, 1, -1.5f);
		Hold(0.1f);
		Assert.False(zipline.activeSelf);
	}
}
