/*
 * Enemy whose motion phases each play a transition clip and then a looping clip: move to jump,
 * jump to fall and fall to move, plus a plain idle wait. The init methods are the members of the
 * sequence interfaces it implements. A SequenceEngine is built with this object only when the
 * script contains a sequence, and it is advanced each update before the queued clip is swapped in.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;

namespace Oozi{
	public class EnemyFish02 : Enemy, JumpSequence, MoveSequence, WaitSequence, ISequence {

        protected AnimationDefinition   idle;
        protected AnimationDefinition   fall;
        protected AnimationDefinition   fallToMove;
        protected AnimationDefinition   jump;
        protected AnimationDefinition   jumpToFall;
        protected AnimationDefinition   move;
        protected AnimationDefinition   moveToJump;

        /// <summary>
        /// Clip to switch to once the current transition clip has run past its length; null means
        /// keep the current clip.
        /// </summary>
        private AnimationDefinition nextAnimaction;

        private SequenceEngine engine;

        public EnemyFish02(ModelGameObject gameObject) : base(gameObject) { }
        
		
		public override void LoadContentForEnemy() {

            fall = loadAnimation("Fall");
            fallToMove = loadAnimation("Fall_to_Move");
            idle = loadAnimation("Idle");
            jump = loadAnimation("Jump");
            jumpToFall = loadAnimation("Jump_to_Fall");
            move = loadAnimation("Move");
            moveToJump = loadAnimation("Move_to_Jump");

			// The initial clip is jump itself, with no transition queued.
			startAnimation = jump;

            if (SequenceEngine.isContainSequence(this.script))
                this.engine = new SequenceEngine(this, this.script, level);
		}
        public void initJump()
        {
            this.animation = moveToJump;
            this.nextAnimaction = jump;
            this.animationTime = 0;
        }
        public void initFall()
        {
            this.animation = jumpToFall;
            this.nextAnimaction = fall;
            this.animationTime = 0;
        }
        public void initMove()
        {
            this.animation = fallToMove;
            this.nextAnimaction = move;
            this.animationTime = 0;
        }
        /// <summary>
        /// Waiting has no transition, so idle plays directly and any queued clip is dropped.
        /// </summary>
        public void initWait()
        {
            this.animation = idle;
            this.nextAnimaction = null;
            this.animationTime = 0;
        }
		public override void UpdateForEnemy() {

            if (this.engine != null)
                this.engine.update(this.timeUnit);

            // The swap happens on the first update where animationTime exceeds totalAnimationTime,
            // e.g. 0.6 against 0.5; the timer then restarts at 0 for the looping clip.
            if (this.nextAnimaction != null && this.animation.totalAnimationTime < this.animationTime)
            {
                this.animation = this.nextAnimaction;
                this.nextAnimaction = null;
                this.animationTime = 0;
            }

            updateProtectionTime();
            onStomp(level, idle);
            onHit(level, idle);
        }

        public override void reset()
        {
            base.reset();
            if (engine != null)
                engine.reset();
        }
	}
}
