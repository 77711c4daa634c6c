/*
 * Drives an enemy that walks, can be stunned by a bounce, and while stunned can be punched by the
 * player into a straight horizontal flight. The flight ends against walls, ceilings, other enemies
 * or hazardous machines, and destroys what it hits. Each frame UpdateForEnemy handles the bounce
 * stun, stomp, ground movement and player contact. It then hands off to UpdatePunch while in stun
 * and UpdateFlight while in fly. The punch follows the player's own punch state: punchInitialized
 * marks a punch this enemy started, and the player's punchFinished flag launches the flight.
 * Subclasses customise it through LoadContentForEnemy, OnFlightEnded, StunFinished, IsMoving and
 * IsStunnable.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using IndieEngine;


namespace Oozi
{
    public class EnemyStunPunch : Enemy
    {
        protected AnimationDefinition fly;
        protected AnimationDefinition flyHit;
        protected AnimationDefinition hit;
        protected AnimationDefinition move;
        protected AnimationDefinition stomp;
        protected AnimationDefinition stun;
        protected AnimationDefinition stunToFly;
        protected AnimationDefinition stunHit;
        protected AnimationDefinition stunStomp;
        protected AnimationDefinition moveToStun;
        protected AnimationDefinition crash;
        protected AnimationDefinition stunToMove;

        /// <summary>
        /// Horizontal flight speed, multiplied by timeUnit and the direction factor on each flight
        /// frame.
        /// </summary>
        public float FLIGHT_SPEED { get; set; }

        private float timeStunned = 0.0f; // startowy czas oglusznienia wroga
        private float flightTime = 0.0f;

        private bool punchInitialized = false; //zmienna mowiaca czy uderzenie zostalo rozpoczete

        //particle effects
        protected string punchParticle = null;
        protected string flyParticle = null;
        protected string hitParticle = null;
        protected string crashParticle = null;

        protected bool isFlying = false; // czy typ przeciwnika leci
        /// <summary>
        /// When true, enemies hit during flight die with their crashUpAnimation if they have one.
        /// </summary>
        protected bool isCrushingUp = false;

        public EnemyStunPunch(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("fly");
            flyHit = loadAnimation("flyHit");
            hit = loadAnimation("hit");
            move = loadAnimation("move");
            stomp = loadAnimation("stomp");
            stun = loadAnimation("stun");
            stunToFly = loadAnimation("stun_To_Fly");
            stunHit = loadAnimation("stunHit");
            stunStomp = loadAnimation("stunStomp");
            moveToStun = loadAnimation("move_To_Stun");
            crash = loadAnimation("crash");
            crashAnimation = crashAnimation;
            stunToMove = loadAnimation("stun_To_Move");

            startAnimation = move;

            onStompParticle = null;

            flyParticle = "rockMonsterFly";
            hitParticle = "rockMonsterHit";
            punchParticle = "rockMonsterPunch";
            crashParticle = "rockMonsterCrash";

            deathAnimation = crash;

            FLIGHT_SPEED = 1000;  //predkosc wroga podczas lotu po uderzeniu
        }

        // wylaczamy standardowa obsluge kolizji po dotknieciu gracza
        public override void collisionWithPlayerHandler(Level level)
        {
        }

        public override void UpdateForEnemy()
        {
            _bounce = false;

            regionCollisionHandler(level);

            updateProtectionTime();

            // A bounce from move plays moveToStun and then stun; a bounce in any other stunnable
            // state restarts stun. A new stun also clears punchInitialized, so a punch can be
            // started again.
            if (IsStunnable() && isBounceCollisionWithPlayer(level))
            {
                if (animation == move)
                    onHitBounce(level, moveToStun, stun);
                else
                    onHitBounce(level, stun, null);

                if (hitParticle != null)
                    TheGame.Get.ParticleManager.TriggerParticle(hitParticle, world + collisionBox.center);

                timeStunned = 0.0f;
                punchInitialized = false;
                level.playSound("Enemy_Stun", world);
            }

            // Stomps count only while walking or stunned; flying and crashing enemies ignore them.
            if (animation == move || animation == stun || animation == moveToStun)
                onStomp(level, stomp);

            if (IsMoving())
            {
                groundMoveHandler(level);

                // The base player-contact handler is called explicitly here, since this class
                // overrides it as empty. It runs only while walking, and not while the player is
                // or was stomping.
                if (!level.player.isStomping() && !level.player.WasStomping)
                {
                    base.collisionWithPlayerHandler(level);
                }
            }

            if (animation == fly)
                UpdateFlight();

            if (animation == stun)
                UpdatePunch();

            // An unpunched stun that plays to its end returns the enemy to walking through
            // StunFinished.
            if (animation == stun && isAnimationFinished())
            {
                StunFinished();
            }

        }

        protected void UpdatePunch()
        {
            // If the player has left PlayerPunch, the punch is cleared so the prompt and button
            // can start a new one.
            if (!(level.player.currentState is PlayerPunch))
                punchInitialized = false;

            // jesli wrog dotyka playera w obrebie jego placu a player nie jest oszolomiony
            if (isCollisionWithPlayer(level, new Vector3(50.0f, 0.0f, 0.0f)) && level.player.forceBounce == 0.0f && !punchInitialized)
            {
                level.actionButtonMarker.markerActive = true;
                level.actionButtonMarker.show(world + collisionBox.center + new Vector3(-50.0f, -100.0f, 0.0f));

                // The special action button starts the player's punch and gives the enemy 3 units
                // of protection time. It also turns the player to face the enemy.
                if (InputModule.Get.MainController.getBool(TheGame.ActionSpecial) && !level.player.DisableMovement)
                {
                    level.player.Punch();
                    level.actionButtonMarker.markerActive = true;
                    timeStunned = 0.0f;
                    punchInitialized = true;
                    _protectionTime = 3.0f;

                    // player zwrócony w kurek wroga
                    if (level.player.world.X + level.player.collisionBox.center.X > world.X + collisionBox.center.X)
                        level.player.direction = Direction.Left;
                    else
                        level.player.direction = Direction.Right;
                }
            }

            // When the player's punch finishes, the enemy takes the player's facing, so it flies
            // away from the player. It is nudged 25 units that way and -4 on Y. ignoreTurnRegion
            // and UpdateAlways stay set until the flight ends.
            if (punchInitialized && level.player.punchFinished)
            {
                isFlying = true;

                animation = fly;
                direction = level.player.direction;
                flightTime = 0.0f;

                if (punchParticle != null)
                    TheGame.Get.ParticleManager.TriggerParticle(punchParticle, world + collisionBox.center);

                world += new Vector3(getDirectionFactor() * 25, -4, 0.0f);
                ignoreTurnRegion = true;

                UpdateAlways = true;
            }
        }

        protected void UpdateFlight()
        {
            // With FLIGHT_SPEED 1000 and a timeUnit of 0.016, the enemy moves 16 units per frame.
            flightTime += timeUnit;

            world += new Vector3(FLIGHT_SPEED * timeUnit * getDirectionFactor(), 0.0f, 0.0f);

            if (flyParticle != null)
                TheGame.Get.ParticleManager.TriggerParticle(flyParticle, world + collisionBox.center);

            obslugaKolizji();

            bool anyCollisions = false;

            anyCollisions = CollideWithOtherEnemies();

            // After obslugaKolizji, a nonzero forceCollision.X, a negative forceCollision.Y or any
            // hit from CollideWithOtherEnemies ends the flight. The enemy dies with flyHit, its
            // velocity is zeroed, UpdateAlways is cleared and OnFlightEnded runs.
            if (forceCollision.X != 0.0f || forceCollision.Y < 0.0f || anyCollisions)
            {
                kill(level, flyHit);
                velocity = Vector2.Zero;
                UpdateAlways = false;
                OnFlightEnded();
            }
        }

        /// <summary>
        /// Hook called once when a flight ends; it does nothing here.
        /// </summary>
        protected virtual void OnFlightEnded()
        {

        }

        protected bool CollideWithOtherEnemies()
        {
            bool anyCollisions = false;

            // Every other living enemy touched is sent OnBulletHit and counts as a collision, even
            // if it is immortal or immune. Only mortal, non-immune ones are killed: with
            // crashUpAnimation when crushing up, otherwise with crashAnimation, and with
            // deathAnimation as the fallback.
            foreach (Enemy enemy in level.enemyLayer.objectsToDisplay)
                if (enemy != this && isCollisionWithEnemy(level, enemy) && !enemy.die)
                {
                    enemy.OnBulletHit();
                    anyCollisions = true;

                    if (!enemy.isImmortal && !enemy.isImmuneToBullets)
                    {
                        if (isCrushingUp && enemy.crashUpAnimation != null)
                            enemy.kill(level, enemy.crashUpAnimation);
                        else
                        {
                            if (enemy.crashAnimation != null)
                                enemy.kill(level, enemy.crashAnimation);
                            else
                                enemy.kill(level, enemy.deathAnimation);
                        }
                        enemy.UpdateAlways = true;
                    }
                    if (crashParticle != null)
                        TheGame.Get.ParticleManager.TriggerParticle(crashParticle, world + collisionBox.center);
                }

            // Among machines, only bullets and spike grounds whose isDanger is set stop the
            // flight; other machines are passed through.
            foreach (Machine machine in level.machineLayer.objectsToDisplay.Keys)
                if (isCollisionWithObject(machine))
                {
                    if (machine is MachineBullet || (machine is MachineSpikeGround && (machine as MachineSpikeGround).isDanger))
                    {
                        anyCollisions = true;
                        if (crashParticle != null)
                            TheGame.Get.ParticleManager.TriggerParticle(crashParticle, world + collisionBox.center);
                    }
                }

            return anyCollisions;
        }

        /// <summary>
        /// The default end of a stun plays stunToMove and then queues move.
        /// </summary>
        protected virtual void StunFinished()
        {
            animation = stunToMove;
            nextAnimation = move;
        }

        protected virtual bool IsMoving()
        {
            return animation == move;
        }

        protected virtual bool IsStunnable()
        {
            return animation == move;
        }

        /// <summary>
        /// Reset puts the enemy back to walking and clears the punch, flight and always-update
        /// flags.
        /// </summary>
        public override void reset()
        {
            base.reset();
            animation = move;

            UpdateAlways = false;
            punchInitialized = false;
            isFlying = false;
        }
    }
}
