/*
 * Animates a fish enemy through jump, fall and move phases, and each phase is entered through its
 * own transition clip. initJump, initFall and initMove each set the transition as the current
 * animation, store the matching phase clip in nextAnimaction and restart the animation clock. A
 * SequenceEngine is created only when the object's script contains a sequence. UpdateForEnemy
 * advances that engine, then swaps in the stored clip once the transition's total time has passed.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	public class EnemyFish03 : Enemy, JumpSequence, MoveSequence, ISequence
	{
		protected AnimationDefinition fall, fallToMove, hit, jump, jumpToFall, move, moveToJump;
		private SequenceEngine engine;
		private AnimationDefinition nextAnimaction;

		public EnemyFish03(ModelGameObject gameObject) : base(gameObject) { }

		public override void LoadContentForEnemy()
		{
			this.fall = loadAnimation("Fall");
			this.fallToMove = loadAnimation("Fall_to_Move");
			this.hit = loadAnimation("Hit");
			this.jump = loadAnimation("Jump");
			this.jumpToFall = loadAnimation("Jump_to_Fall");
			this.move = loadAnimation("Move");
			this.moveToJump = loadAnimation("Move_to_Jump");
			// The enemy starts directly in the jump clip, with nothing queued.
			this.startAnimation = this.jump;

			if (SequenceEngine.isContainSequence(this.script))
			{
				this.engine = new SequenceEngine(this, this.script, level);
			}
		}

		public void initJump()
		{
			this.animation = this.moveToJump;
			this.nextAnimaction = this.jump;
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
			this.animation = this.fallToMove;
			this.nextAnimaction = this.move;
			this.animationTime = 0;
		}

		public override void UpdateForEnemy()
		{
			if (this.engine != null)
			{
				this.engine.update(this.timeUnit);
			}

			updateProtectionTime();

			// For example, with a transition lasting 0.5, once animationTime reaches 0.51 the
			// queued clip takes over, the queue is cleared and the clock goes back to 0. With
			// nothing queued, the current clip keeps running.
			if (this.nextAnimaction != null && this.animation.totalAnimationTime < this.animationTime)
			{
				this.animation = this.nextAnimaction;
				this.nextAnimaction = null;
				this.animationTime = 0;
			}
		}

		public override void reset()
		{
			base.reset();
			// The engine exists only when the script held a sequence, so reset skips it otherwise.
			if (this.engine != null)
			{
				this.engine.reset();
			}
		}
	}
}
