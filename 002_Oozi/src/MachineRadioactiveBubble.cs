/*
 * Drives a bubble object that hides and reappears on a timer, in one of two modes chosen from its
 * script. Without FLY_UP it waits TIME_TO_WAIT seconds idle, then starts hiding and throws a
 * pooled fan of four bullets. With FLY_UP it follows a looping time sequence, and at each entry it
 * launches the first dead one of six child bubbles registered on the level's machine layer.
 * UpdateForMachine advances the timers, animates and retires the children, and steps through the
 * idle, hiding, hidden and reappearing animations in that order.
 */
using System;
using System.Collections.Generic;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class MachineRadioactiveBubble : Machine, IOnEnter, ILoadContent, IReset
    {

        private bool flyUp;
        /// <summary>
        /// timeSequence[i] is the wait before launch i. speedSequence is indexed modulo its own
        /// length, so it may be shorter.
        /// </summary>
        private float[] timeSequence;
        private float[] speedSequence;
        private int sequnceIndex;
        /// <summary>
        /// Seconds since the last launch in FLY_UP mode. reset sets it to timeOffset, so the first
        /// launch comes timeSequence[0] - timeOffset seconds in.
        /// </summary>
        private float time;

        private float timeOffset;

        private AnimationDefinition idle;
        private AnimationDefinition idleToHide;
        private AnimationDefinition hide;
        private AnimationDefinition hideToIdle;

        /// <summary>
        /// timeIdle counts idle seconds in bullet mode, and timeDead counts seconds spent in the
        /// hide animation.
        /// </summary>
        private float timeIdle;
        private float timeToWait;
        private float timeDead;

        private bool makeBounceNextFrame = false;
        private bool makeBounce = false;

        /// <summary>
        /// The parent revives this child, moves it upward, ends it on a collision response and
        /// marks it dead once its end animation finishes. The child itself runs collision and
        /// damages the player on contact.
        /// </summary>
        private class MachineFlyingBubble : Machine, IOnEnter, ILoadContent, IReset, IPhysics
        {

            public AnimationDefinition start;
            public AnimationDefinition move;
            public AnimationDefinition end;

            public MachineFlyingBubble(ModelGameObject gameObject) : base(gameObject)
            {

            }

            public override void LoadContentForMachine()
            {
                start = loadAnimation("Start");
                move = loadAnimation("Move");
                end = loadAnimation("End");
                start.isLooped = false;
                end.isLooped = false;
                animation = start;
                UpdateAlways = true;
            }

            public override void UpdateForMachine()
            {
                base.UpdateForMachine();
                level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
                // The animation != end check lets each bubble hurt the player at most once, and
                // switching to end also begins its removal.
                if (isCollisionWithPlayer() && animation != end)
                {
                    level.player.makeDamage();
                    animation = end;
                    TheGame.Get.ParticleManager.TriggerParticle("radioactiveBubble02Remove", world + collisionBox.center);
                    TheGame.Get.level.playSound("W3_RadioactiveBubble_Remove", WorldCenter);
                }
            }

            public void onEnter(IRegion intruder)
            {

            }

            /// <summary>
            /// Clears the velocity and sets gravity back to FORCE_GRAVITY, so a reused bubble
            /// starts from rest.
            /// </summary>
            public override void reset()
            {
                base.reset();
                forceGravity = FORCE_GRAVITY;
                velocity = Microsoft.Xna.Framework.Vector2.Zero;
            }

            public Microsoft.Xna.Framework.Vector2 velocity { get; set; }

            public Microsoft.Xna.Framework.Vector2 forceCollision { get; set; }

            public Microsoft.Xna.Framework.Vector2 translation { get; set; }

            public float forceJump { get; set; }

            public float forceDoubleJump { get; set; }

            public float forceGravity { get; set; }

            public bool enabled
            {
                get;set;
            }

            public void collisionWithRegion(IRegion region, Microsoft.Xna.Framework.Vector2 response)
            {
            }
        }

        /// <summary>
        /// Pool of six. It stays full of nulls unless FLY_UP is set, which is why update and reset
        /// check for null.
        /// </summary>
        private Machine[] flyingBubbles = new MachineFlyingBubble[6];

        /// <summary>
        /// Four bullets are created once in LoadContentForMachine, and SpawnBullets reuses only the
        /// dead ones.
        /// </summary>
        private List<EnemyBullet> bullets = new List<EnemyBullet>();

        public MachineRadioactiveBubble(ModelGameObject gameObject) : base(gameObject)
        {

        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            idleToHide = loadAnimation("Idle_To_Hide");
            hide = loadAnimation("Hide");
            hideToIdle = loadAnimation("Hide_To_Idle");
            animation = idle;

            for (int i = 0; i < 4; i++)
            {
                int definitionId = 1237;
                EnemyBullet bullet = EnemyBullet.CreateBullet(level, gameObject, definitionId);
                bullets.Add(bullet);
                bullet.startParticle = null;
                bullet.deathParticle = "radioactiveBall02Remove";
                bullet.flightParticle = "radioactiveBall02Idle";
                bullet.startSound = null;
                bullet.removeSound = "W3_RadioactiveBall_Land";  
            }

            // TIME_TO_WAIT defaults to 3 seconds. In FLY_UP mode, missing sequences fall back to a
            // single 2-second wait and a single speed of 500, and TIME_OFFSET defaults to 0.
            flyUp = Utils.containsAction(script, "FLY_UP;");
            timeToWait = Utils.findFloatValue(script, "TIME_TO_WAIT", 3.0f);
            if (flyUp)
            {
                timeSequence = ScriptCommands.loadTimeSequence(script);
                speedSequence = ScriptCommands.loadSpeedSequence(script);
                timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0f);
                if (timeSequence == null)
                    timeSequence = new float[] { 2f };
                if (speedSequence == null)
                    speedSequence = new float[] { 500f };
                // All six children share this one ModelGameObject. Its id is negated and offset
                // from the parent's, so parent id 42 gives -10042.
                ModelGameObject go = new ModelGameObject();
                go.id = -(10000 + gameObject.id);
                go.definitionId = 878;
                go.world = gameObject.world;
                go.type = RegionType.Object;
                for (int i = 0; i < flyingBubbles.Length; i++)
                {
                    MachineFlyingBubble bubble = new MachineFlyingBubble(go);
                    bubble.LoadContent(level);
                    // Children start dead, so they wait in the pool until a launch revives them.
                    bubble.dead = true;
                    level.machineLayer.add(bubble);
                    flyingBubbles[i] = bubble;
                }
            }
            // reset runs last, so time starts at timeOffset and every child is marked dead.
            reset();
        }

        public override void UpdateForMachine()
        {
            if (flyUp)
            {
                time += timeUnit;
                // Hiding begins 0.35 s before a launch so that the hide animation plays ahead of
                // it. With the default 2 s entry, it begins once time passes 1.65 s.
                if (timeSequence[sequnceIndex] - time < 0.35f && animation == idle)
                {
                    animation = idleToHide;
                }
                // When the wait is over, the first dead child is revived at this position with
                // velocity (0, -speed). If all six are still in flight, nothing launches, but time
                // restarts at 0 and the index still advances.
                if (time > timeSequence[sequnceIndex])
                {
                    time = 0;
                    foreach (Machine m in flyingBubbles)
                    {
                        MachineFlyingBubble bubble = (MachineFlyingBubble)m;
                        if (bubble.dead)
                        {
                            bubble.dead = false;
                            bubble.world = world;
                            bubble.animation = bubble.start;
                            bubble.velocity = new Vector2(0, -speedSequence[sequnceIndex % speedSequence.Length]);
                            animation = idleToHide;
                            timeIdle = 0;
                            TheGame.Get.ParticleManager.TriggerParticle("radioactiveBubbleRemove", world + collisionBox.center);
                            break;
                        }
                    }
                    sequnceIndex++;
                    // Wraps the index so the sequence loops: with three entries it runs 0, 1, 2,
                    // 0.
                    sequnceIndex %= timeSequence.Length;
                }
            }
            else
            {
                // The idle timer only runs while the idle animation shows, so one cycle lasts
                // timeToWait plus the hide and show animations.
                if (animation == idle)
                {
                    timeIdle += timeUnit;
                    if (timeIdle > timeToWait)
                    {
                        animation = idleToHide;
                        timeIdle = 0;
                        TheGame.Get.ParticleManager.TriggerParticle("radioactiveBubbleRemove", world + collisionBox.center);
                        SpawnBullets(world, false); 
                    }
                }
            }

            foreach (Machine m in flyingBubbles)
            {
                MachineFlyingBubble bubble = (MachineFlyingBubble)m;
                if (bubble != null && !bubble.dead)
                {
                    if (bubble.animation == bubble.start && bubble.isAnimationFinished())
                    {
                        bubble.animation = bubble.move;
                    }
                    // While moving, the child is pushed up by timeUnit * 250 each update and emits
                    // a trail particle. Any collision response ends its flight.
                    if (bubble.animation == bubble.move)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("radioactiveBubble02Jump", bubble.world + bubble.collisionBox.center);
                        bubble.world += new Vector3(0, -timeUnit * 250f, 0);
                        if (bubble.forceCollision != Vector2.Zero)
                        {
                            bubble.animation = bubble.end;
                            TheGame.Get.ParticleManager.TriggerParticle("radioactiveBubble02Remove", bubble.world + bubble.collisionBox.center);
                            TheGame.Get.level.playSound("W3_RadioactiveBubble_Remove", WorldCenter);
                        }
                    }
                    // A finished end animation returns the child to the pool.
                    if (bubble.animation == bubble.end && bubble.isAnimationFinished())
                        bubble.dead = true;
                }
            }

            // timeDead is raised before the state checks below. On the update where idleToHide
            // ends, the animation turns to hide with timeDead still 0. On the next update timeDead
            // becomes timeUnit, so with a positive timeUnit the hidden state lasts one update
            // before the show effects and hideToIdle begin.
            if (animation == hide)
            {
                timeDead += timeUnit;
            }

            if (animation == idleToHide && isAnimationEnd())
            {
                animation = hide;
            }
            else if (animation == hide && timeDead > 0.0f)
            {
                timeDead = 0;
                TheGame.Get.ParticleManager.TriggerParticle("radioactiveBubbleShow", world + collisionBox.center);
                TheGame.Get.level.playSound("W3_RadioactiveBubble_Show", WorldCenter);
                animation = hideToIdle;
            }
            else if (animation == hideToIdle && isAnimationEnd())
            {
                animation = idle;
            }
        }

        /// <summary>
        /// Fires each dead bullet in the pool, and live bullets are left alone. Slot i always uses
        /// the angle (0.5 + 0.1 * k) * PI, with k = -1.5, -0.5, 0.5 and 1.5 for slots 0 to 3, which
        /// gives 0.35, 0.45, 0.55 and 0.65 times PI. The Y part is then negated, the vector is
        /// scaled by 1000, and acceleration is set to (0, 2000).
        /// </summary>
        private void SpawnBullets(Vector3 position, bool spawnDown)
        {
            TheGame.Get.level.playSound("W3_RadioactiveBubble_Remove", WorldCenter);
            for (int i = 0; i < bullets.Count; i++)
            {
                EnemyBullet bullet = bullets[i];
                if (bullet.dead)
                {
                    bullet.dead = false;
                    bullet.movementTime = 0f;

                    float angle = 0.1f;
                    Vector2 velocity = IndieEngine.CommonTools.fromAngle((0.5f + angle * -1.5f) * (float)Math.PI);
                    if (i == 1)
                        velocity = IndieEngine.CommonTools.fromAngle((0.5f + angle * -0.5f) * (float)Math.PI);
                    if (i == 2)
                        velocity = IndieEngine.CommonTools.fromAngle((0.5f + angle * 0.5f) * (float)Math.PI);
                    if (i == 3)
                        velocity = IndieEngine.CommonTools.fromAngle((0.5f + angle * 1.5f) * (float)Math.PI);

                    // With spawnDown true the Y part is zeroed first. The call in UpdateForMachine
                    // passes false.
                    if (spawnDown)
                    {
                        velocity *= new Vector2(1, 0);
                    }
                    velocity *= new Vector2(1f, -1f);
                    bullet.velocity = velocity * 1000f;
                    // Subtracting the bullet's own box center places its center on this machine's
                    // collision-box center.
                    bullet.world = position + collisionBox.center - bullet.collisionBox.center;
                    bullet.acceleration = new Vector2(0, 2000f);
                }
            }
        }

        public void onEnter(IRegion intruder)
        {
            
        }

        /// <summary>
        /// Also runs at the end of LoadContentForMachine. It restores idle, zeroes the idle and
        /// hide timers, sets time to timeOffset and sends every existing child back to the pool.
        /// </summary>
        public override void reset()
        {
            base.reset();
            if (animation != idle)
                animation = idle;
            timeIdle = 0;
            time = timeOffset;
            foreach (Machine m in flyingBubbles)
            {
                MachineFlyingBubble bubble = (MachineFlyingBubble)m;
                if (bubble != null)
                    bubble.dead = true;
            }
            timeDead = 0;
        }
    }
}
