/*
 * Contract for machines that bounce the player: an activated flag, the bounce force, and a call
 * that activates the machine.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;
namespace Oozi
{
    /// <summary>
    /// Interfejs machin umożliwiających player'owi podskoczyć.
    /// </summary>
    public interface IMachineJump
    {
        Boolean activated { get; }
        float forceBounce { get; }
        void active();
    }
}
