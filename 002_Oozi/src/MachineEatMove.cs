/*
 * A stationary fruit-eater that waits at its spawn point until a fruit comes into a band on its
 * facing side. It then walks toward the fruit, eats it when close, and walks back to its spawn X
 * before idling again. The chosen fruit is kept in a field across frames, and each frame the
 * animation field alone selects which branch of UpdateForMachine runs. The fruit may stop
 * qualifying, by leaving the Ground and Carried stages without having been carried, or by dying
 * while the player holds nothing. In that case the machine turns back. Touching it damages the
 * player in every state.
 */
namespace Oozi {
public class MachineEatMove : Machine, IPhysics, Oozi.Model.IRegion, Oozi.Model.IBox {
    private Oozi.Model.AnimationDefinition eat;
    private Oozi.Model.AnimationDefinition hit;
    private Oozi.Model.AnimationDefinition idle;
    private Oozi.Model.AnimationDefinition idleToMove;
    private Oozi.Model.AnimationDefinition move;
    private Oozi.Model.AnimationDefinition moveToMoveBack;
    private Oozi.Model.AnimationDefinition moveBack;
    private Oozi.Model.AnimationDefinition stomp;
    private MachineFruit fruit;
    private Oozi.Model.Direction startDirection;
    private Oozi.Model.Direction oppositeDirection;
    private float range;
    public Microsoft.Xna.Framework.Vector2 velocity { get; set; }
    public Microsoft.Xna.Framework.Vector2 forceCollision { get; set; }
    public Microsoft.Xna.Framework.Vector2 translation { get; set; }
    public float forceJump { get; set; }
    public float forceDoubleJump { get; set; }
    public float forceGravity { get; set; }
    public bool enabled { get; set; }
    public void collisionWithRegion(Oozi.Model.IRegion region, Microsoft.Xna.Framework.Vector2 response) {
    }
    public MachineEatMove(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
 {
    }
    public override void LoadContentForMachine() {
        eat = loadAnimation("eat");
        idle = loadAnimation("Idle");
        hit = loadAnimation("hit");
        idleToMove = loadAnimation("Idle_To_Move");
        move = loadAnimation("Move");
        moveToMoveBack = loadAnimation("move_To_MoveBack");
        moveBack = loadAnimation("moveBack");
        stomp = loadAnimation("stomp");
        animation = idle;
        earlyDraw = true;
        // RANGE defaults to 1000 when the script has none. startDirection is set before reset()
        // because reset uses it to set the facing.
        range = Oozi.Model.Utils.findFloatValue(script, "RANGE", 1000f);
        startDirection = Oozi.Model.Direction.Left;
        oppositeDirection = startDirection == Oozi.Model.Direction.Left ? Oozi.Model.Direction.Right : Oozi.Model.Direction.Left;
        IsTurnable = true;
        reset();
    }
    public override void UpdateForMachine() {
        base.UpdateForMachine();
        // startDirection is fixed to Left, so the sign is 1 and the scan accepts a fruit whose X
        // offset from the spawn point lies between -range and 0 and whose Y offset lies between 0
        // and 200. For example, with range 1000 an offset of (-400, 100) passes and (100, 100)
        // fails. When several fruits match, the last one in enumeration order is kept.
        float directionSign = startDirection == Oozi.Model.Direction.Right ? -1 : 1;
        MachineFruit nearestFruit = null;
        MachineFruit candidate;
        Microsoft.Xna.Framework.Vector3 offset;
        foreach (Machine machine in level.machineLayer.objectsToDisplay.Keys) {
            if (machine is MachineFruit) {
                candidate = machine as MachineFruit;
                offset = candidate.world - gameObject.world;
                if (offset.X * directionSign > -range * directionSign && offset.X * directionSign < 0f * directionSign && offset.Y > 0f && offset.Y < 200f) {
                    if (candidate.stage == MachineCarriedItem.Stage.Ground || candidate.stage == MachineCarriedItem.Stage.Carried) {
                        nearestFruit = candidate;
                    }
                }
            }
        }
        // Off-screen updates are allowed only while it is not idle. Spotting a fruit stores it,
        // queues move after idleToMove, and sets a speed of 200.
        if (animation == idle) {
            UpdateAlways = false;
            if (nearestFruit != null) {
                fruit = nearestFruit;
                animation = idleToMove;
                nextAnimation = move;
                velocity = new Microsoft.Xna.Framework.Vector2(200f, 0f);
                TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_07_See", WorldCenter + new Microsoft.Xna.Framework.Vector3(40f, -40f, 0f));
                Level.playSound("W4_FruitMonster_See");
            }
        }
        if (animation == move || animation == idleToMove) {
            UpdateAlways = true;
            Move();
            // && binds tighter than ||, so the machine retreats when the fruit was never carried
            // and has left the Ground and Carried stages, or when the fruit is dead and the player
            // holds nothing. No branch below moves the machine while moveToMoveBack plays.
            if (!fruit.wasCarried && fruit.stage != MachineCarriedItem.Stage.Ground && fruit.stage != MachineCarriedItem.Stage.Carried || fruit.dead && !level.player.IsCarryingItem) {
                animation = moveToMoveBack;
                nextAnimation = moveBack;
                direction = oppositeDirection;
            }
            // This test runs after the retreat test and overrides it. With sign 1 the machine eats
            // when its X lies between fruit X - 90 and fruit X + 30, for example a fruit at 500
            // and the machine at 450. Making the fruit Unpickable keeps the player from taking it
            // during the bite.
            if (directionSign * world.X < directionSign * (fruit.world.X + 30f) && directionSign * world.X > directionSign * (fruit.world.X - 90f)) {
                animation = eat;
                fruit.stage = MachineCarriedItem.Stage.Unpickable;
            }
        }
        // The dead flag makes the explosion and sound happen once, even though eat lasts several
        // frames.
        if (animation == eat) {
            if (!fruit.dead) {
                fruit.explode();
                Level.Get.playSound("W4_Fruit_Eaten", WorldCenter);
                fruit.dead = true;
            }
            if (isAnimationFinished()) {
                animation = moveBack;
            }
        }
        // The return trip ends once X passes the spawn X to the right, which restores idle and the
        // Left facing. A qualifying fruit still left of the machine's center switches it back to
        // move.
        if (animation == moveBack) {
            direction = oppositeDirection;
            Move();
            if (world.X > gameObject.world.X) {
                animation = idle;
                direction = startDirection;
            }
            if (nearestFruit != null && WorldCenter.X * directionSign < nearestFruit.WorldCenter.X * directionSign) {
                animation = move;
            }
        }
        if (isCollisionWithPlayer()) {
            level.player.makeDamage(this);
        }
    }
    public void Move() {
        // Horizontal speed is signed by facing, so Left gives -200, and forceGravity is added as
        // the Y part before obslugaKolizjiZZiemia(this) runs. world then moves by translation plus
        // forceCollision as they stand after that call. An upward push (negative Y) means ground
        // contact, so gravity is cleared.
        translation = (velocity * (direction == Oozi.Model.Direction.Right ? 1 : -1) + new Microsoft.Xna.Framework.Vector2(0f, forceGravity)) * timeUnit;
        level.collisionManager.obslugaKolizjiZZiemia(this);
        world += new Microsoft.Xna.Framework.Vector3(translation + forceCollision, 0f);
        if (forceCollision.Y < 0f) {
            forceGravity = 0f;
        }
    }
    public override void reset() {
        base.reset();
        animation = idle;
        direction = startDirection;
    }
}
}
