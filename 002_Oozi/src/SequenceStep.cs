/*
 * Defines the steps played by SequenceEngine. Each step has start and end points, a progress
 * counter g and a total duration. initialize places the enemy at the start with g 0, and
 * initializeAtEnd places it at the end with g at the full duration for backward play. isEnd and
 * isStart report when g leaves that range. Subclasses supply init hooks and per-update motion:
 * constant-velocity moves, circular orbits, jumps under gravity, and waits that only count time.
 */
using System;
using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi {

    public class SequenceStep {
        protected ISequence enemy;

        /// <summary>
        /// Positions for the enemy's collision-box centre, not its world origin.
        /// </summary>
        public Vector3 start, end;
        /// <summary>
        /// Elapsed time within the step; negative values mean playback has run back past the start.
        /// </summary>
        protected float g = 0;
        protected float sequenceTotalTime;

        public SequenceStep(ISequence enemy, Vector3 start, Vector3 end) {
            this.enemy = enemy;
            this.start = start;
            this.end = end;
        }

        public virtual void update(float timeUnit) {                    
        }

        public void initialize() {
            enemy.forceJump = 0;
            enemy.forceGravity = 0;
            // Offsets by the collision centre so that centre lands on start, e.g. start (100, 50)
            // and centre (8, 16) give world (92, 34).
            enemy.world = start - ((enemy.collisionBox != null) ? enemy.collisionBox.center : Vector3.Zero);
            g = 0;
            init();
        }

        public void initializeAtEnd() {
            enemy.forceJump = 0;
            enemy.forceGravity = 0;
            enemy.world = end - ((enemy.collisionBox != null) ? enemy.collisionBox.center : Vector3.Zero);
            g = sequenceTotalTime;
            init();
            // A jump ends with the gathered gravity at twice its take-off force; other steps keep 0.
            enemy.forceGravity = 2 * enemy.forceJump;
        }

        public virtual void init() {                        
        }

        /// <summary>
        /// Strictly greater, so g equal to the total still counts as inside the step.
        /// </summary>
        public bool isEnd() {
            return (sequenceTotalTime < g);
        }

        public bool isStart() {
            return (g < 0);
        }        
    }


    public class SequenceMove : SequenceStep {

        public Vector3 move;

        public SequenceMove(ISequence enemy, Vector3 start, Vector3 end, SequenceEngine engine) : base(enemy, start, end) {
            // Unit direction times current speed. Example: start (0,0), end (30,40), speed 2 give
            // a distance of 50, move (1.2, 1.6) and a total time of 25.
            float speedX = (float)(end.X - start.X) / (float)Vector3.Distance(start, end) * engine.currentSpeed;
            float speedY = (float)(end.Y - start.Y) / (float)Vector3.Distance(start, end) * engine.currentSpeed;
            this.move = new Vector3(speedX, speedY, 0);
            sequenceTotalTime = Vector3.Distance(start, end) / move.Length();
        }

        public override void init() {
            if (enemy is MoveSequence) {
                ((MoveSequence)enemy).initMove();
            }
        }

        /// <summary>
        /// Facing changes only when there is horizontal movement, so purely vertical moves keep the
        /// last direction.
        /// </summary>
        public override void update(float timeUnit) {
            if (move.X > 0) enemy.direction = Direction.Right;
            if (move.X < 0) enemy.direction = Direction.Left;
            
            g += timeUnit;
            
            enemy.translation = new Vector2(move.X, move.Y) * timeUnit;

            // A negative timeUnit moves the enemy back along the same line.
            enemy.world += (move * timeUnit);
        }

    }


    public class SequenceCircle : SequenceStep {
        private Vector3 center;
        private float sequenceTime;
        private float distance;

        /// <summary>
        /// Start and end are both the circle's point at +distance on X, so initialize places the
        /// enemy there.
        /// </summary>
        public SequenceCircle(ISequence enemy, Vector3 center, float distance, float speed, SequenceEngine engine) :
            base(enemy, center + new Vector3(distance, 0, 0), center + new Vector3(distance, 0, 0)) {

            this.center = center;
            // One full orbit takes circumference / speed, e.g. radius 10 at speed 5 takes about
            // 12.57.
            sequenceTotalTime = distance * (float)Math.PI * 2 / speed;
            this.distance = distance;
        }

        public override void init() {            
            this.sequenceTime = 0;
            if (enemy is MoveSequence) {
                ((MoveSequence)enemy).initMove();
            }
        }

        /// <summary>
        /// g is not advanced here, so isEnd and isStart never become true and the engine stays on
        /// this step.
        /// </summary>
        public override void update(float timeUnit) {
            Vector3 old = enemy.world;

            sequenceTime += timeUnit;
            // Wraps forward past one orbit; negative time is not wrapped.
            if (sequenceTime > sequenceTotalTime) sequenceTime -= sequenceTotalTime;
            
            // The angle is the elapsed fraction of the orbit times 2π, e.g. a quarter of
            // sequenceTotalTime gives π/2. The result is shifted by the collision centre like
            // initialize.
            Vector3 pos = (center + CommonTools.fromAngle((sequenceTime / sequenceTotalTime) * 2 * (float)Math.PI).toVector3() * distance) - enemy.collisionBox.center; 
            Vector2 moveVec = (pos-old).toVector2();

            
            if (moveVec.X > 0) enemy.direction = Direction.Right;
            if (moveVec.X < 0) enemy.direction = Direction.Left;

            enemy.translation = new Vector2(moveVec.X,moveVec.Y) * timeUnit;
            enemy.world = pos;
        }
    }


    public class SequenceJump : SequenceStep {
        protected float height;
        protected float jumpForce;
        protected float speed;
        private bool initFall;

        public SequenceJump(ISequence enemy, Vector3 start, Vector3 end, Vector3 h) : base(enemy, start, end) {
            // Height is the vertical gap between the height marker and the start point.
            this.height = MathHelper.Distance(h.Y, start.Y);
            // Take-off speed is sqrt(2 · height · gravity), and the flight lasts twice the time to
            // the top. Example: height 50 and gravity 100 give speed 100 and a total time of 2.
            this.jumpForce = (float)Math.Sqrt(2 * height * enemy.FORCE_GRAVITY);
            this.sequenceTotalTime = jumpForce / enemy.FORCE_GRAVITY * 2;
            // Constant horizontal speed covering end.X − start.X over the flight; end.Y is not
            // used.
            this.speed = (end.X - start.X) / sequenceTotalTime;
        }

        public override void init() {
            enemy.direction = (speed > 0) ? Direction.Right : Direction.Left;
            enemy.forceGravity = 0;
            enemy.forceJump = jumpForce;
            if (enemy is JumpSequence) {
                ((JumpSequence)enemy).initJump();
            }

            initFall = false;
        }

        public override void update(float timeUnit) {
            // Past the midpoint (the top of the arc), the fall hook runs once per play of the
            // step.
            if (g > sequenceTotalTime / 2 && !initFall) {
                initFall = true;
                if (enemy is JumpSequence) {
                    ((JumpSequence)enemy).initFall();
                }
            }
            
            g += timeUnit;

            // Gravity builds up each update. The vertical move is forceGravity − forceJump, so the
            // enemy rises while gravity is smaller than the take-off force.
            enemy.forceGravity += enemy.FORCE_GRAVITY * timeUnit;

            enemy.translation = (new Vector2(speed, -enemy.forceJump) + new Vector2(0, enemy.forceGravity)) * timeUnit;
            enemy.world += (new Vector3(enemy.translation, 0));
        }

    }


    /// <summary>
    /// Stays at one position and only advances g. init clears translation so the enemy reports no
    /// movement while waiting.
    /// </summary>
    public class SequenceWait : SequenceStep {     
        public SequenceWait(ISequence enemy, float waitTime, Vector3 world) : base(enemy, world, world) {
            sequenceTotalTime = waitTime;
        }

        public override void init() {
            if (enemy is WaitSequence) {
                ((WaitSequence)enemy).initWait();
            }
            enemy.translation = Vector2.Zero;
        }

        public override void update(float timeUnit) {
            g += timeUnit;
        }

    }
}
