/*
 * A base class for regions driven by their script text. It wraps a Region and forwards the IRegion
 * and IBox properties to it. It also offers helpers that read a start direction and time or speed
 * sequences from the script. LoadContent, Update, reset and EnterWater do nothing here and are
 * meant to be overridden. The setters for id, shape and script throw the value away, so those
 * always reflect the wrapped region.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public class MachineRegion : IUpdate, IRegion, IBox
    {

        protected Region region;
        /// <summary>
        /// Not assigned here; a subclass must set it, as the spawn region does in LoadContent.
        /// </summary>
        protected Level level;
        public int id { get { return region.id; } set { } }

        public MachineRegion(Region region)
        {
            this.region = region;
        }
        public virtual void LoadContent(ILevel level)
        {
        }
        public virtual void Update(GameTime gameTime, float timeUnit)
        {
        }
        public virtual void reset()
        {

        }
        /// <summary>
        /// Uses only the first value of START_DIRECTION. If the command is missing or has no
        /// values, it falls back to Left.
        /// </summary>
        public Direction loadStartDirection()
        {
            string[] mr = Utils.findAction(region.script, ScriptCommands.START_DIRECTION);
            if (mr != null)
                foreach (string m in mr)
                    return Utils.parseDirectionByX(m);
            return Direction.Left;

        }
        /// <summary>
        /// Script values are milliseconds turned into seconds, so "500" becomes 0.5. float.Parse
        /// throws on text that is not a number. The method returns null when the command is
        /// missing.
        /// </summary>
        public float[] loadTimeSequence()
        {
            string[] mr = Utils.findAction(region.script, ScriptCommands.TIME_SEQUENCE);

            if (mr != null)
            {
                float[] time = new float[mr.Length];
                for (int i = 0; i < mr.Length; i++)
                    time[i] = float.Parse(mr[i]) / 1000f;

                return time;
            }

            return null;
        }
        /// <summary>
        /// Same as loadTimeSequence but without scaling; returns null when SPEED_SEQUENCE is
        /// missing.
        /// </summary>
        public float[] loadSpeedSequence()
        {
            string[] mr = Utils.findAction(region.script, ScriptCommands.SPEED_SEQUENCE);

            if (mr != null)
            {
                float[] time = new float[mr.Length];
                for (int i = 0; i < mr.Length; i++)
                    time[i] = float.Parse(mr[i]);

                return time;
            }

            return null;
        }

        #region Proxy
        public Vector3 world { get { return region.world; } set { region.world = value; } }
        public CollisionBox collisionBox { get { return region.collisionBox; } set { region.collisionBox = value; } }
        public RegionShape shape { get { return region.shape; } set { } }
        public RegionType type { get { return region.type; } set { region.type = value; } }
        public CollisionType collisionType { get { return region.collisionType; } set { region.collisionType = value; } }
        public string script { get { return region.script; } set { } }
        public bool dead { get { return region.dead; } set { region.dead = value; } }
        public VertexPositionColor[] debugFrame { get { return region.debugFrame; } set { region.debugFrame = value; } }
        #endregion
        public virtual void EnterWater()
        {

            
        }
    }
}
