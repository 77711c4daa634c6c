/*
 * Contract for objects that can report a statistic as a string.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;

namespace Oozi
{
    public interface IStatistic
    {
        String getStatistic();
    }
}
