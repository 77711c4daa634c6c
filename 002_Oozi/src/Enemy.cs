/*
 * Base behaviour shared by level enemies: loading, walking with gravity, interaction with the
 * player, and death. Loading applies per-world numeric settings from enemy.conf, then subclass
 * content, then reset(). Each frame the subclass hook runs, then contact damage to the player,
 * then the death check. The hit, stomp and bounce helpers all compare the player's collision box
 * with this enemy's box, which they often widen sideways. On success they change animation, score
 * or `_protectionTime`, and that timer blocks repeat triggers. A kill sets `die` first, and `dead`
 * follows only when the current animation has run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using IndieEngine;

namespace Oozi
{
    public class Enemy : SimpleObject, IPhysics, ITrigger, Oozi.Model.IEnemy
    {
        #region Common properties
        private Vector2 _velocity;
        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }
        /// <summary>
        /// Filled by loadGroup with the other enemies whose ids the script lists; this enemy's own
        /// id is never added.
        /// </summary>
        protected List<Enemy> _group = new List<Enemy>();
        public List<Enemy> group { get { return _group; } }
        // phisics properties
        private Vector2 _forceCollision;
        /// <summary>
        /// Added to the world position after `translation` in groundMoveHandler; a negative Y
        /// component clears accumulated gravity, and a nonzero X component counts as a wall hit.
        /// </summary>
        public Vector2 forceCollision { get { return _forceCollision; } set { _forceCollision = value; } }
        private Vector2 _translation;
        public Vector2 translation { get { return _translation; } set { _translation = value; } }
        private float _forceJump;
        public float forceJump { get { return _forceJump; } set { _forceJump = value; } }
        /// <summary>
        /// Always reads 0, and writes are discarded.
        /// </summary>
        public float forceDoubleJump { get { return 0; } set { } }
        private float _forceGravity;
        public float forceGravity { get { return _forceGravity; } set { _forceGravity = value; } }
        /// <summary>
        /// Gravity acceleration added to `forceGravity` once per groundMoveHandler call, scaled by
        /// timeUnit; it is a public float property, so enemy.conf can override it.
        /// </summary>
        public float FORCE_GRAVITY { get; set; }
        public bool enabled { get; set; }
        /// <summary>
        /// Horizontal speed before the direction factor is applied; being a public float property,
        /// enemy.conf can override it before velocity is rebuilt from it.
        /// </summary>
        public float MOVE_SPEED { get; set; }
        public float Scale { get; protected set; }
        /// <summary>
        /// Counts down by timeUnit in updateProtectionTime; while it is above zero, every
        /// player-interaction check on this enemy returns false or does nothing.
        /// </summary>
        protected float _protectionTime = 0;
        public bool UpdateAlways { get; set; }
        public bool isReallyEnemy = true;
        // Collision switchers
        protected bool GravityEnabled { get; set; }
        protected bool GroundCollisionEnabled { get; set; }
        protected bool _bounce = false;
        public bool DrawEnabled { get; set; }
        protected bool _visible = true;
        public float Transparency { get; protected set; }
        public bool die { get; set; }
        public bool isImmortal { get; protected set; }
        public bool isImmuneToBullets { get; protected set; }
        protected bool _hitWall = false;
        /// <summary>
        /// Counts down like `_protectionTime`; isFallOver is true while it is above zero, and
        /// onStompInArea sets it.
        /// </summary>
        protected float _fallOverTime = 0;

        /// <summary>
        /// Added to the player's score by kill and onStomp; a value of 0 or less also suppresses
        /// the arcade score particle in checkIsDead.
        /// </summary>
        public int score = 50;

        // created for fact that random should set only at start level.
        protected bool _startFromRandomFrame = false;

        public bool spawning;
        #endregion


        /// <summary>
        /// These defaults hold until LoadContentForGameObject, where initielizeSettings and then
        /// the subclass content loader can overwrite them.
        /// </summary>
        public Enemy(ModelGameObject gameObject)
            : base(gameObject)
        {
            FORCE_GRAVITY = Configuration.FORCE_GRAVITY;
            Scale = 1;
            GravityEnabled = true;
            GroundCollisionEnabled = true;
            DrawEnabled = true;
            Transparency = 1;
            MOVE_SPEED = 100;
            IsTurnable = true;
        }

        #region load content
        /// <summary>
        /// The order matters: settings come first, so LoadContentForEnemy can still override them,
        /// and reset() comes last because it reads startAnimation, startDirection,
        /// startFromRandomFrame and MOVE_SPEED, which are all set here.
        /// </summary>
        public override void LoadContentForGameObject()
        {
            initielizeSettings(level);
            LoadContentForEnemy();
            velocity = new Vector2(MOVE_SPEED, 0);
            startFromRandomFrame = ScriptCommands.findStartFromRandomFrame(script);
            startDirection = ScriptCommands.findStartDirectionByX(script);
            reset();
        }

        public virtual void LoadContentForEnemy()
        {
            // Placeholder skeleton animation; reset() needs a non-null startAnimation, so
            // subclasses that override this must assign one.
            startAnimation = loadAnimation("skel/Debug/DefaultObject_01/DefaultObject_01", "Idle");
        }
        #endregion

        #region update
        /// <summary>
        /// Subclass movement runs before the player-contact and death checks, so both use this
        /// frame's position; the collision flag is cleared last so the next frame starts fresh.
        /// </summary>
        public override void UpdateForGameObject()
        {
            UpdateForEnemy();
            collisionWithPlayerHandler(level);
            checkIsDead();
            collisionWithPlayerChecked = false;
        }

        public virtual void UpdateForEnemy()
        {
        }

        public bool isTurnRight()
        {
            return direction == Direction.Right;
        }

        /**
         * Przesu№ siк po osi X w poziomie
         */
        public void groundMoveHandler(Level level)
        {
            groundMoveHandler(level, true);
        }

        /// <summary>
        /// Example: with timeUnit 0.02, forceGravity 10 after the add, MOVE_SPEED 100 and facing
        /// left, translation = ((-100,0)+(0,10))*0.02 = (-2, 0.2).
        /// </summary>
        public void groundMoveHandler(Level level, bool turnOn)
        {
            // Gravity accumulates on every call, even on the ground; only an upward collision
            // push, checked at the end, zeroes it again.
            forceGravity += FORCE_GRAVITY * timeUnit;
            if (!GravityEnabled)
            {
                forceGravity = 0;
            }
            // Velocity is multiplied by getDirectionFactor, which is ±1 on X only, so vertical
            // motion comes from gravity alone.
            translation = (velocity * getDirectionFactor() + new Vector2(0, forceGravity)) * timeUnit;
            if (GroundCollisionEnabled)
            {
                // Ground collision resolution runs before the move, so the position update below
                // uses whatever forceCollision holds after it.
                obslugaKolizji();
            }
            world += new Vector3(translation + forceCollision, 0);
            // The wall check runs after the move and relies on the forceCollision and translation
            // just computed.
            turnOverIfCollisionWithWall(turnOn);
            // An upward push (negative Y, against gravity) clears accumulated fall speed, so the
            // enemy does not build up velocity while resting.
            if (forceCollision.Y < 0)
            {
                forceGravity = 0;
            }
        }

        public virtual void obslugaKolizji()
        {
            Profiler.start("Enemy.obslugaKolizjiZZiemia");
            level.collisionManager.obslugaKolizjiZZiemia(this);
            Profiler.end("Enemy.obslugaKolizjiZZiemia");
        }

        /// <summary>
        /// After kill or onStomp set `die`, this waits until animationTime passes the current
        /// animation's total length, then marks the enemy dead. The death particle depends on
        /// whether it was stomped, arcade levels add a score particle, and the death sound plays
        /// whether or not particles are enabled.
        /// </summary>
        public void checkIsDead()
        {
            if (die && animation.totalAnimationTime < animationTime)
            {
                dead = true;
                UpdateAlways = false;
                if (playRemoveParticleWhenDead)
                {
                    if (wasStomped)
                    {
                        if (deathByStompParticle != null)
                        {
                            TheGame.Get.ParticleManager.TriggerParticle(
                                deathByStompParticle, world + collisionBox.center);
                        }
                    }
                    else
                    {
                        if (deathParticle != null)
                        {
                            TheGame.Get.ParticleManager.TriggerParticle(
                                deathParticle, world + collisionBox.center);
                        }
                    }
                    if (level.isArcadeLevel() && score > 0)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("arcade50", world + collisionBox.center);
                    }
                }
                if (deathSound != null) level.playSound(deathSound, world);
            }
        }

        /// <summary>
        /// Can overshoot slightly below zero; every check only tests for a value above zero.
        /// </summary>
        public void updateProtectionTime()
        {
            if (_protectionTime > 0)
            {
                _protectionTime -= timeUnit;
            }
        }

        public void updateFallOverTime()
        {
            if (_fallOverTime > 0)
            {
                _fallOverTime -= timeUnit;
            }
        }

        public bool isHitWall()
        {
            return _hitWall;
        }

        /// <summary>
        /// Reads the group action from the script; each entry must parse as an integer and is
        /// looked up in the layer's enemy map, and the enemy's own id is skipped.
        /// </summary>
        public void loadGroup(LevelLayerEnemy layer)
        {
            String[] groups = Utils.findAction(script, ScriptCommands.GROUP_ENEMY);
            if (groups != null)
            {
                foreach (String id2 in groups)
                {
                    Int32 id = Int32.Parse(id2);
                    if (!this.id.Equals(id))
                    {
                        _group.Add(layer.enemiesMap[id]);
                    }
                }
            }
        }
        /// <summary>
        /// Only the first listed direction is used; the loop breaks after one entry.
        /// </summary>
        public void loadStartDirection()
        {
            String[] directions = Utils.findAction(script, ScriptCommands.START_DIRECTION);
            if (directions != null)
            {
                foreach (String direction in directions)
                {
                    this.direction = Utils.parseDirectionByX(direction);
                    break;
                }
            }
        }
        #endregion

        #region Protection
        protected bool isProtected()
        {
            return this._protectionTime > 0;
        }
        #endregion

        #region Random frame flag
        protected bool isStartFromRandomFrame()
        {
            return this._startFromRandomFrame;
        }
        #endregion

        #region bounce flag
        public bool isBounce()
        {
            return this._bounce;
        }
        #endregion

        #region fall over time flag
        public bool isFallOver()
        {
            return this._fallOverTime > 0;
        }
        #endregion

        #region collision with region
        /*
         * Turn over when hit RegionTurn type.
         */
        public void regionCollisionHandler(Level level)
        {
            level.collisionManager.obslugaKolizjiZRegionami(this);
        }

        public bool wasDeadAtLastCheckpoint = false;
        #endregion

        #region collision with player
        /*
         * Player hit
         */
        public virtual void collisionWithPlayerHandler(Level level)
        {
            if (isCollisionWithPlayer(level) && !dead && !die && !isProtected() &&
                !(level.player.currentState is PlayerHide))
            {
                level.player.makeDamage(this);
                _protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
            }
        }

        /// <summary>
        /// Lethal hit from above: the box is widened by StompBoxExtension on both X sides. The
        /// player must be falling in some sense (gravity above jump force, bouncing, WasFalling, or
        /// turning in air), must not be stomping, and must be moving down more than 0.1 this frame.
        /// </summary>
        public bool isHitCollisionWithPlayer(Level level)
        {
            if (!die && isCollisionWithPlayer(level, new Vector3(StompBoxExtension, 0, 0)))
            {
                if (level.player.forceGravity > level.player.forceJump || level.player.isBouncing() ||
                    level.player.WasFalling || level.player.isTurnAir())
                {
                    if (!level.player.isStomping() && level.player.translation.Y > 0.1f)
                    {
                        return !isProtected();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// On a successful hit from above, the player bounces and the enemy dies via kill.
        /// </summary>
        public void onHit(Level level, AnimationDefinition hit)
        {
            if (isHitCollisionWithPlayer(level))
            {
                level.player.makeBounce();
                kill(level, hit);
            }
        }

        protected string deathParticle = "enemyRemove";
        protected string deathByStompParticle = "enemyRemoveStomp";
        protected string hitParticle = "enemyHit";
        protected string deathSound = "Enemy_Remove";

        /// <summary>
        /// Only sets `die`; checkIsDead later sets `dead` once the hit animation finishes, and with
        /// a null hit the current animation is kept.
        /// </summary>
        public void kill(Level level, AnimationDefinition hit)
        {
            this.die = true;
            if (hit != null)
            {
                this.animation = hit;
            }
            this.velocity = Vector2.Zero;
            level.player.score += score;
            if (hitParticle != null)
            {
                TheGame.Get.ParticleManager.TriggerParticle(hitParticle, world + collisionBox.center);
            }
            level.playSound("Enemy_Hit", world);
        }

        /// <summary>
        /// A non-lethal bounce off the enemy. `_bounce` is cleared on every call, so isBounce is
        /// true only on the frame the bounce happened; the 0.1 protection stops it retriggering at
        /// once.
        /// </summary>
        public void onHitBounce(Level level, AnimationDefinition hit, AnimationDefinition next)
        {
            _bounce = false;
            if (isBounceCollisionWithPlayer(level))
            {
                _bounce = true;
                animation = hit;
                nextAnimation = next;
                level.player.makeBounce();
                _protectionTime = 0.1f;
                if (this is EnemyMoveHitBounceStomp)
                {
                    level.playSound("EnemyMetal_Hit", world);
                }
            }
        }

        /// <summary>
        /// Same as onHitBounce, except the player must be stomping rather than not stomping.
        /// </summary>
        public void onStompBounce(Level level, AnimationDefinition hit, AnimationDefinition next)
        {
            _bounce = false;

            if (!die && isCollisionWithPlayer(level, new Vector3(StompBoxExtension, 0, 0)))
            {
                if (level.player.forceGravity > level.player.forceJump || level.player.isBouncing() ||
                    level.player.WasFalling || level.player.isTurnAir())
                {
                    if (level.player.isStomping() && !isProtected())
                    {
                        _bounce = true;
                        animation = hit;
                        nextAnimation = next;
                        level.player.makeBounce();
                        _protectionTime = 0.1f;
                    }
                }
            }
        }

        /// <summary>
        /// Same widened-box and falling test as isHitCollisionWithPlayer, but without the 0.1
        /// downward translation threshold.
        /// </summary>
        protected bool isBounceCollisionWithPlayer(Level level)
        {
            if (!die && isCollisionWithPlayer(level, new Vector3(StompBoxExtension, 0, 0)))
            {
                if (level.player.forceGravity > level.player.forceJump || level.player.isBouncing() ||
                    level.player.WasFalling || level.player.isTurnAir())
                {
                    if (!level.player.isStomping())
                    {
                        return !isProtected();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Landing on this enemy hurts the player instead. This uses the unwidened box and only
        /// requires gravity above jump force.
        /// </summary>
        public void onHitDamage(Level level, AnimationDefinition hit, AnimationDefinition next)
        {
            _bounce = false;
            if (!die && isCollisionWithPlayer(level))
            {
                if (level.player.forceGravity > level.player.forceJump && !level.player.isStomping() &&
                    !isProtected())
                {
                    animation = hit;
                    nextAnimation = next;
                    level.player.makeDamage(this);
                    _protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
                }
            }
        }


        private bool wasStomped = false;
        /// <summary>
        /// A stomp kill; unlike kill, it records wasStomped, so checkIsDead chooses
        /// deathByStompParticle, and it plays the stomp sound instead of the hit sound.
        /// </summary>
        public virtual void onStomp(Level level, AnimationDefinition stomp)
        {
            if (isStompCollisionWithPlayer(level))
            {
                this.die = true;
                animation = stomp;
                this.velocity = Vector2.Zero;
                wasStomped = true;
                level.player.score += score;
                level.player.makeBounce();
                level.playSound("Enemy_StompDead", world);
                if (onStompParticle != null)
                {
                    TheGame.Get.ParticleManager.TriggerParticle(onStompParticle, world + collisionBox.center);
                }
            }
        }
        protected string onStompParticle = null;

        /// <summary>
        /// Accepts either a current stomp or WasStomping, so a stomp that ended this frame still
        /// counts.
        /// </summary>
        private bool isStompCollisionWithPlayer(Level level)
        {
            if (!die && isCollisionWithPlayer(level, new Vector3(StompBoxExtension, 0, 0)))
            {
                if (level.player.isStomping() || level.player.WasStomping)
                {
                    return !isProtected();
                }
            }
            return false;
        }

        /// <summary>
        /// A stomp onto this enemy damages the player rather than the enemy.
        /// </summary>
        public void onStompDamage(Level level, AnimationDefinition stomp, AnimationDefinition next)
        {
            if (!die && isCollisionWithPlayer(level))
            {
                if (level.player.isStomping() && !isProtected())
                {
                    animation = stomp;
                    nextAnimation = next;
                    level.player.makeDamage(this);
                    _protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
                }
            }
        }

        /// <summary>
        /// A ground stomp nearby: the player must not overlap the widened box, yet the distance
        /// between the two collision-box centres must be below `distance`.
        /// </summary>
        public bool isStompedInArea(Level level, float distance)
        {
            return !die && !isCollisionWithPlayer(level, new Vector3(StompBoxExtension, 0, 0)) &&
                level.player.isGroundStomp() && !isProtected() &&
                Vector3.Distance(level.player.world + level.player.collisionBox.center, world + collisionBox.center) < distance;
        }

        /// <summary>
        /// Knocks the enemy over for `time` via `_fallOverTime` and plays firstAnimation, then
        /// next.
        /// </summary>
        public void onStompInArea(Level level, AnimationDefinition firstAnimation, AnimationDefinition next, float time, float distance)
        {
            if (isStompedInArea(level, distance))
            {
                this._fallOverTime = time;
                this.animation = firstAnimation;
                this.nextAnimation = next;
            }
        }

        /// <summary>
        /// Caches the result of the latest isCollisionWithPlayer call.
        /// </summary>
        private bool collisionWithPlayer = false;
        private bool collisionWithPlayerChecked = false;
        public Vector3 onViewOffset = Vector3.Zero;

        public bool isCollisionWithPlayer(Level level)
        {
            return isCollisionWithPlayer(level, Vector3.Zero);
        }

        /// <summary>
        /// Shifts the other enemy's box by the world offset, so both boxes are compared in this
        /// enemy's local space.
        /// </summary>
        public bool isCollisionWithEnemy(Level level, Enemy enemy)
        {
            Vector3 vector3 = enemy.world - world;
            return Utils.moveBoundingBox(enemy.collisionBox.boundingBox, vector3).Intersects(this.collisionBox.boundingBox);
        }

        public bool isCollisionWithPlayer(Level level, Vector3 boxEnlarge)
        {
            return isCollisionWithPlayer(level, boxEnlarge, Vector3.Zero);
        }

        /* box enlarge with corralation with world position */
        public bool isCollisionWithPlayer(Level level, Vector3 boxEnlarge, Vector3 offset)
        {
            Vector3 v = level.player.world - (world + offset);
            BoundingBox box = gameObject.collisionBox.boundingBox;
            box.Min -= boxEnlarge;
            box.Max += boxEnlarge;
            collisionWithPlayer = Utils.moveBoundingBox(level.player.collisionBox.boundingBox,
                v).Intersects(box) && !level.player.die && !level.player.dead;
            return collisionWithPlayer;
        }
        #endregion

        #region enemy is turn
        /// <summary>
        /// The result multiplies velocity in groundMoveHandler: 1 when facing right, -1 otherwise.
        /// </summary>
        public int getDirectionFactor()
        {
            if (!isTurnRight())
            {
                return -1;
            }
            return 1;
        }
        #endregion

        #region collision with region
        public virtual void collisionWithRegion(IRegion region, Vector2 response)
        {
            turnOverIfCollisionWithRegion(region);
        }

        /// <summary>
        /// Both boxes are compared in the region's frame. If only the enemy's left edge lies
        /// strictly inside the region it faces right; if only its right edge does, it faces left.
        /// Example: region X 0..100 and enemy 90..110 gives Right; fully inside or fully outside
        /// changes nothing.
        /// </summary>
        public void turnOverIfCollisionWithRegion(IRegion region)
        {
            if (region.type == RegionType.EnemyTurn && !ignoreTurnRegion)
            {
                Vector3 v = world - region.world;
                BoundingBox box = Utils.moveBoundingBox(collisionBox.boundingBox, v);
                float rightSide = box.Max.X;
                float leftSide = box.Min.X;
                float bookRightSide = region.collisionBox.boundingBox.Max.X;
                float bookLeftSide = region.collisionBox.boundingBox.Min.X;
                bool leftInLedge = bookLeftSide < leftSide && leftSide < bookRightSide;
                bool rightInLedge = bookLeftSide < rightSide && rightSide < bookRightSide;
                if (leftInLedge && !rightInLedge)
                {
                    direction = Direction.Right;
                }
                else if (!leftInLedge && rightInLedge)
                {
                    direction = Direction.Left;
                }
            }
        }

        /// <summary>
        /// Needs both a horizontal collision push and horizontal movement; the flag is set even
        /// when turnOn is false, but the direction flips only when it is true.
        /// </summary>
        public void turnOverIfCollisionWithWall(bool turnOn)
        {
            if (Math.Abs(forceCollision.X) > 0 && Math.Abs(translation.X) > 0)
            {
                this._hitWall = true;
                if (turnOn)
                {
                    if (direction == Direction.Right)
                    {
                        direction = Direction.Left;
                    }
                    else
                    {
                        direction = Direction.Right;
                    }
                }
            }
        }

        #endregion
        #region Loader settings from enemy.conf
        /// <summary>
        /// Static, so one settings instance is shared by every enemy.
        /// </summary>
        public static Properties settings = new Properties("Content/enemy.conf");
        /*
         * Load from enemy.conf file.
         * Name - property name
         */

        protected void initielizeSettings(Level level)
        {
            String key = (level.getWorldName() + "." + name).ToUpper();
            String attrs = settings.get(key);
            if (attrs != null && attrs.Length > 0)
            {
                String[] splits = attrs.Split(',');
                foreach (String attr in splits)
                {
                    String si = settings.get(key + "." + attr);
                    System.Reflection.PropertyInfo systemProperty = this.GetType().GetProperty(attr);
                    if (systemProperty != null)
                    {
                        systemProperty.SetValue(this, float.Parse(si, System.Globalization.CultureInfo.InvariantCulture), null);
                    }
                }
            }
        }
        #endregion

        /**
         * Resets the object's position
         */
        public override void reset()
        {
            base.reset();
            translation = Vector2.Zero;
            forceJump = 0;
            forceGravity = 0;
            forceCollision = Vector2.Zero;
            dead = false;
            die = false;
            direction = startDirection;
            if (startFromRandomFrame)
            {
                animationTime = Utils.getRandomStartFrame(startAnimation.totalAnimationTime);
            }
            else
            {
                animationTime = 0;
            }
            animation = startAnimation;
            if (vertexs == null)
            {
                vertexs = startAnimation.GetVerticesForFrame(0);
            }
            velocity = new Vector2(MOVE_SPEED, 0);
            _protectionTime = 0;
            this._fallOverTime = 0;
            wasStomped = false;
            ignoreTurnRegion = false;
        }


        /// <summary>
        /// Controls only the death particles; checkIsDead plays the death sound regardless.
        /// </summary>
        protected bool playRemoveParticleWhenDead = true;
        /// <summary>
        /// Sideways widening, on each side, of the enemy box used by the stomp and bounce checks.
        /// </summary>
        public int StompBoxExtension = 18;
        protected bool ignoreTurnRegion = false;

        public bool earlyDraw = false;

        public virtual void EnterWater()
        {
            
        }

        /// <summary>
        /// Also true while the death animation is still playing.
        /// </summary>
        public virtual bool IsEliminated()
        {
            return dead || die;
        }

        public virtual void OnEnterRegionRemoveEnemy(Region regon)
        {
            
        }

        public virtual void handleRegionTrigger(IRegion region)
        {

        }

        public virtual void execute(IRegion source, IRegion executedBy)
        {
        }

        public virtual void OnBulletHit()
        {
        }

        #region default attributes
        /// <summary>
        /// Read from the script at load and applied to `direction` on every reset.
        /// </summary>
        private Direction startDirection;
        private bool startFromRandomFrame = false;

        /// <summary>
        /// Must be set by LoadContentForEnemy; reset uses it for the animation, the random start
        /// time and the initial vertices.
        /// </summary>
        protected AnimationDefinition startAnimation;
        #endregion


        public bool IsTurnable { get; set; }

        public AnimationDefinition deathAnimation = null;
        public AnimationDefinition crashAnimation = null;
        public AnimationDefinition crashUpAnimation = null;

        public float distanceBasedActivation;
    }
}
