/*
 * Moves a top-solid platform with a SequenceEngine built from its script, when the script holds a
 * sequence, and keeps the player riding it. Each update lifts the platform out of the
 * machine-layer and collision box maps, advances the engine, re-inserts it and records the frame's
 * translation. When WorldNumber is up to 2, onEnter attaches the player; from world 3 on, a
 * grounded player is pushed by the translation directly. Level Ep03_BonusCh_04 gets its own
 * box-map handling.
 */
using Microsoft.Xna.Framework;
using IndieEngine;
using Oozi.Model;
namespace Oozi
{
public class MachinePlatformMove : Machine, ISequence, IOnEnter, ILoadContent, IReset, IMovingPlatform
{
public float forceJump { get; set; }
public float forceGravity { get; set; }

	public float MOVE_SPEED { get; set; }
	public Vector2 translation { get; set; }
	/** collisionType es opcional, por defecto su valor es 0 y no implica collision */
	public override CollisionType collisionType { get { return CollisionType.TopSolid; } set { } }

	public MachinePlatformMove (ModelGameObject gameObject) : base (gameObject)
	{
		// Definition 738 gets a replacement collision box given by two corner points.
		if (gameObject.definitionId == 738) {
			Utils.changeCollisionBox (gameObject, new Vector3[] { new Vector3 (30, 50, 0), new Vector3 (250, 100, 0) });
		}
	}
	private SequenceEngine engine;
	private bool isMultiPlatformChallenge;

	public override void LoadContentForMachine ()
	{
		animation = loadAnimation ("Idle");
		MOVE_SPEED = 200;

		if (SequenceEngine.isContainSequence (this.script)) {
			engine = new SequenceEngine (this, this.script, this.level);
		}

		// In this level the platform always updates, its _group is emptied, and box-map updates
		// happen only near the player.
		if (level.levelName.Equals ("Ep03_BonusCh_04")) {
			isMultiPlatformChallenge = true;
			this.UpdateAlways = true;
			this._group.Clear ();
		}
	}

	public override void UpdateForMachine () {

		// In Ep03_BonusCh_04 the platform stays still until the level has started.
		if (!level.HasLevelStarted() && level.levelName.Equals ("Ep03_BonusCh_04")) {
			return;
		}

		Vector3 oldWorld = this.world;

		bool checkInside = false;
		if (!isMultiPlatformChallenge) {
			level.machineLayer.removeFromBoxMap (this);
			level.collisionManager.removeCollisionFromBoxMap (this);
		} else {
			// Compares the squared distance against 400 squared, avoiding a square root. Beyond
			// 400 units the collision box-map entry is left as it is, and in this level the
			// machine-layer box map is never updated.
			if ((world - level.player.world).LengthSquared() < (400 * 400)) {
				checkInside = true;
			}

			if (checkInside) {
				level.collisionManager.removeCollisionFromBoxMap (this);
			}
		}

		if (engine != null) {
			engine.update (timeUnit);
			
			// While the current sequence step is a move, definitions 738 and 783 emit trail
			// particles and a continuous sound each frame.
			if(engine.sequence is SequenceMove && gameObject.definitionId == 738)
			{
				TheGame.Get.ParticleManager.TriggerParticle("platformMove", (world + collisionBox.center + new Vector3(0, 23, 0)));
				Level.Get.playContinuousSound("W1_PlatformMove_Idle",WorldCenter);
			}
			
			if(engine.sequence is SequenceMove && gameObject.definitionId == 783)
			{
				TheGame.Get.ParticleManager.TriggerParticle("W4_PlatformMove_Idle", (world + collisionBox.center + new Vector3(0, -15, 0)));
				Level.Get.playContinuousSound("W4_Platform_Move",WorldCenter);
			}
		}

		if (!isMultiPlatformChallenge) {
			level.machineLayer.addToBoxMap (this);
			level.collisionManager.addCollisionToBoxMap (this);
		} else if (checkInside) {
			level.collisionManager.addCollisionToBoxMap (this);
		}

		//Esto rectifica una posible desincronización del player con respecto a la plataforma. 
		translation = Extensions.toVector2 (world - oldWorld) * 2f;

		if (level.WorldNumber == 3) {
			level.playContinuousSound ("PlatformMove_Idle", this.WorldCenter);
		}
			
		if (level.WorldNumber >= 3) { //si el player está muy cerca, el problema es que la plataforma lo intenta arrastrar
			translation = Extensions.toVector2 (world - oldWorld);
			
			Vector3 temp = this.world;
			Vector3 playerDir = Extensions.NormalizedSafeCopy (level.player.world - (this.world + this.collisionBox.center));
			// The platform is tested shifted by -20 in Y and by the negated X of the direction to
			// the player; a grounded, touching player is moved by translation plus 10 in Y.
			world = oldWorld + new Vector3(-(playerDir.X), -20, 0);
			if (this.isCollisionWithPlayer () && level.player.CollisionEnabled 
				&& level.player.isOnGround() && translation != Vector2.Zero) {
				level.player.world += Extensions.toVector3 (translation) + new Vector3 (0, 10, 0);
			}

			world = temp;
		}
	}
	public override void reset ()
	{
		base.reset ();
		// engine is null when the script had no sequence.
		if (engine != null) {
			engine.reset ();
		}
	}

	#region IOnEnter implementation
	public void onEnter (IRegion intruder)
	{
		// Only WorldNumber up to 2 attaches the player here; later worlds rely on the push in
		// UpdateForMachine.
		if (intruder is Player && level.WorldNumber <= 2) {
			(intruder as Player).onPlatform (this);
		}
	}
	#endregion
	}
}
