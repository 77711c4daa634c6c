/*
 * PlayerState names the player states, which state classes such as PlayerTurn and PlayerTeleport
 * pass to their base; state is a separate internal enum of ten lowercase values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;

namespace Oozi
{
    public enum PlayerState
    {
        Dead, Idle, Run, Turn, TurnAir, Jump, DoubleJump, Bounce, Fall, Stomp, Slide, Crouch, LookUp, Spawn, Hit, ClimbIdle, ClimbUp, ClimbDown,
        ClimbJump, Punch, Wall, Hook, SlideLow, Throw, Hide, Teleport, ButtonPress
    }
    enum state { crouching, lookingUp, climbing, running, falling, borderUp, borderDown, idle, fall, jump }
}
