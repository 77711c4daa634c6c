/*
 * Holds all the machines of one level layer, builds them from the layer's items when content
 * loads, and picks which ones to update and draw in each frame. Machines are kept in three places:
 * a list, a map keyed by id, and a spatial box map. findObjectsOnView queries the box map around
 * the camera, then adds grouped machines, always-updated machines and machines activated by
 * distance. UpdateLayer rebuilds that set and updates it. DrawLayer, LateDrawLayer and
 * LatestDrawLayer reuse the same set, so UpdateLayer must run before them in a frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Microsoft.Xna.Framework.Audio;

namespace Oozi
{
    public class LevelLayerMachine : LevelLayerAbstract, IStatistic
    {
        protected Layer<ModelGameObject> layer;
        protected string defaultState = "Idle";

        protected Dictionary<Machine, Object> objectToRemove = new Dictionary<Machine, Object>();
        /// <summary>
        /// Used as a set: findObjectsOnView stores null for each machine it adds, and every reader
        /// here only walks the keys.
        /// </summary>
        public Dictionary<Machine, Object> objectsToDisplay = new Dictionary<Machine, Object>();

        public List<Machine> machines = new List<Machine>();

        /// <summary>
        /// Keyed by machine id and filled only by LoadContentPerItem, so a machine added later
        /// through add is not found here.
        /// </summary>
        public Dictionary<int, Machine> map = new Dictionary<int, Machine>();

        /// <summary>
        /// Spatial index searched by findObjectsOnView; a machine that is not in it can still be
        /// shown only through grouping, UpdateAlways or distance activation.
        /// </summary>
        private BoxMap<Machine> boxMap;

        protected float timeUnit;

        public LevelLayerMachine(Level level,Layer<ModelGameObject> layer) : base(level,layer.name)
        {
            this.layer = layer;
            boxMap = new BoxMap<Machine>(level.getLevelSize()[1], new Vector2(300, 300));
        }

        protected override void LoadContentLayer()
        {

            Configuration.logTime("Layer - " + layer.name);
            //load items
            foreach (ModelGameObject item in layer.items)
            {
                LoadContentPerItem(item);
            }

            // Runs only after every item has been loaded, so any lookup that loadGroup makes
            // through this layer sees the whole layer's machines and map.
            foreach(Machine m in machines){
                m.loadGroup(this);
            }

            Configuration.logTimeMessage("Layer - " + layer.name, "Loaded Content - " + layer.name);
        }

        /// <summary>
        /// Static scratch list shared by all layer instances and cleared before and after each use.
        /// </summary>
        private static List<Machine> AddFromGroup = new List<Machine>();
        
        public void findObjectsOnView()
        {
            // The set is rebuilt from scratch every call, so a machine that has left the view area
            // drops out unless it is added again below.
            objectsToDisplay.Clear();

            if (!Configuration.DEBUG_SHOW_COLLISION)
            {
                // Normally the query is widened by 1500 units on each side in X and 1000 in Y, so
                // machines just off screen keep updating; with collision debugging on, only the
                // exact view is searched.
                boxMap.findItems(camera.getViewStart() + new Vector3(-1500, -1000, 0), camera.getViewEnd() + new Vector3(1500, 1000, 0), objectsToDisplay);
            }
            else
            {
                boxMap.findItems(camera.getViewStart(), camera.getViewEnd(), objectsToDisplay);
            }

            // add group
            AddFromGroup.Clear();

            // Extra machines are collected into AddFromGroup first, because adding keys to
            // objectsToDisplay while enumerating it would make the enumerator throw.
            foreach (Machine m in objectsToDisplay.Keys)
            {
                if (m._group.Count > 0)
                {
                    foreach (Machine grouped in m._group)
                    {
                        // Dead group members are skipped entirely: they are neither marked visible
                        // nor added.
                        if(!grouped.dead)
                        {
                            // les groups sont tjrs visible (couple 4 bâtiments, rochers sur cavernes?)
                            grouped.visible = true;

                            if (!objectsToDisplay.ContainsKey(grouped))
                            {
                                AddFromGroup.Add(grouped);
                            }
                        }
                    }
                }
            }
            
            foreach (Machine m in machines)
            {
                // These machines are added even when far from the camera, as long as they are not
                // dead.
                if (m.UpdateAlways && !m.dead)
                {
                    AddFromGroup.Add(m);
                }

                // active on proximity e.g.geyser.
                if (m.distanceBasedActivation != 0)
                {
                    // Strict less-than: with distanceBasedActivation 500, a player at (0,0,0) and
                    // a machine at (300,400,0) are exactly 500 apart, so the machine is not added.
                    if ((d.player.world - m.world).Length() < m.distanceBasedActivation && !m.dead)
                    {
                        AddFromGroup.Add(m);
                    }
                }
            }

            foreach (Machine m in AddFromGroup)
            {
                // The indexer overwrites instead of throwing, so a machine queued twice, for
                // example both grouped and UpdateAlways, ends up in the set once.
                objectsToDisplay[m] = null;
            }

            AddFromGroup.Clear();
        }

        public virtual void LoadContentPerItem(ModelGameObject gameObject)
        {
            d.loadDefinition(gameObject);

            // The machine gets its id here; map.Add and d.triggers.Add throw if two items produce
            // the same id.
            Machine machine = MachineFactory.createMachine(gameObject);

            machine.LoadContent(d);

            machines.Add(machine);
            boxMap.add(machine);

            map.Add(machine.id, machine);
            d.triggers.Add(machine.id, machine);
        }

        protected override void UpdateLayer(GameTime gameTime)
        {
            timeUnit = AnimationUtil.timeUnit(gameTime);

            // findObjectsOnView clears the set again itself; the counters are reset here so
            // getStatistic reflects only this frame.
            objectsToDisplay.Clear();
            global = 0;
            local = 0;

            findObjectsOnView();

            // Dead machines can still be in the set because boxMap.findItems does no dead check,
            // so the check is made here.
            foreach (Machine obj in objectsToDisplay.Keys)
            {
                // can be dead with Update always option.
                if (!obj.dead)
                {
                    obj.Update(gameTime, timeUnit);
                }
            }

            local = objectsToDisplay.Count;
            // Counts the layer's model items, not the machines list, so machines added later with
            // add do not raise it.
            global = layer.items.Count;

            foreach (Machine m in objectToRemove.Keys)
            {
                removeItemFromLayer(m);
            }
        }

        /// <summary>
        /// Unlike LoadContentPerItem, this registers the machine in neither map nor d.triggers.
        /// </summary>
        public void add(Machine machine)
        {
            machines.Add(machine);

            boxMap.add(machine);
        }
        public void remove(Machine machine)
        {
            machines.Remove(machine);
            boxMap.remove(machine);
        }
        /// <summary>
        /// Leaves the machines list untouched, so a machine taken out of the box map can still be
        /// shown by UpdateAlways or distance activation.
        /// </summary>
        public void addToBoxMap(Machine machine)
        {
            boxMap.add(machine);
        }
        public void removeFromBoxMap(Machine machine)
        {
            boxMap.remove(machine);
        }

        public void removeItemFromLayer(Machine machine)
        {
        }

        protected override void DrawLayer(GameTime gameTime)
        {
            
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            // Early-draw machines go first, so later passes draw over them.
            foreach (Machine obj in objectsToDisplay.Keys)
            {
                if (obj.earlyDraw)
                {
                    DrawMachine(obj);
                }
            }
            foreach (Machine obj in objectsToDisplay.Keys)
            {
                // Late and latest machines are left for LateDrawLayer and LatestDrawLayer;
                // MachineSpikeWall is left out of this pass even without those flags.
                if (!obj.earlyDraw && !obj.lateDraw && !obj.latestDraw && !(obj is MachineSpikeWall))
                {
                    DrawMachine(obj);
                }
            }
        }

        public void LateDrawLayer()
        {
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            foreach (Machine obj in objectsToDisplay.Keys)
            {
                if (obj.lateDraw)
                {
                    DrawMachine(obj);
                }
            }
        }

        public void LatestDrawLayer()
        {
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            foreach (Machine obj in objectsToDisplay.Keys)
            {
                if (obj.latestDraw)
                {
                    DrawMachine(obj);
                }
            }
        }

        /// <summary>
        /// Draws the machine's textured triangle list and then calls its own Draw; it does nothing
        /// for dead machines or for machines with fewer than three vertices.
        /// </summary>
        public void DrawMachine(Machine machine)
        {
            // can have no texture or different texture e.g. ball.
            if (!machine.dead && machine.vertexs.Length >= 3)
            {
                if (machine is MachineFruit)
                {
                    TheGame.Get.ParticleManager.Draw(3);
                }

                GraphicsDevice.BlendState = BlendState.AlphaBlend;


                basicEffect.Texture = machine.texture;
                basicEffect.TextureEnabled = true;
                basicEffect.VertexColorEnabled = true;
                basicEffect.View = camera.getViewMatrix();
                basicEffect.Projection = camera.getProjectionMatrix();

                // Only turnable machines facing left are mirrored.
                bool horizontalFlip =  machine.IsTurnable && machine.direction == Direction.Left;
                // Reflecting in the plane x = 0 negates X in model space before scaling and moving
                // to the world position.
                Matrix flip = horizontalFlip  ? Matrix.CreateReflection(new Plane(1,0,0,0)) : Matrix.Identity;
                // After mirroring, the sprite is shifted right by the collision box's second point
                // X to bring it back over its box. For example, with scale 1, world X 0 and
                // points[1].X 100, a vertex at X 10 ends at X 90.
                Matrix flipTranslation = horizontalFlip ? Matrix.CreateTranslation(new Vector3(machine.collisionBox.points[1].X, 0, 0)) : Matrix.Identity;


                // XNA multiplies row vectors, so the chain runs left to right: flip, then scale,
                // then world translation, then the flip shift, which is therefore not scaled.
                basicEffect.World = flip * Matrix.CreateScale(scale) *
                    Matrix.CreateTranslation(machine.world) * flipTranslation;

                foreach (EffectPass effectPass in
                    basicEffect.CurrentTechnique.Passes)
                    {
                        effectPass.Apply();

                        // The triangle count is the vertex count divided by three: 6 vertices draw
                        // 2 triangles, and any leftover 1 or 2 vertices are ignored.
                        GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, machine.vertexs, 0, machine.vertexs.Length / 3);
                    
                    }

                // Machine-specific drawing happens after the base quad, with the same camera
                // matrices.
                machine.Draw(camera.getViewMatrix(), camera.getProjectionMatrix());
            }
        }

        /// <summary>
        ///  checks whether the object is on the safe view.
        /// </summary>
        public virtual bool isOnView(ModelGameObject obj)
        {
            // The object's local bounding box is moved to its world position before the camera
            // test.
            return camera.isOnSafeView(Utils.moveBoundingBox(obj.collisionBox.boundingBox, obj.world));
        }
        public virtual bool isIntersectsWithPlayer(ModelGameObject obj)
        {
            // The object's box is moved by its offset from the player, which puts it in the
            // player's local frame, and is then tested against the player's unmoved box.
            return d.player.collisionBox.boundingBox.Intersects(Utils.moveBoundingBox(obj.collisionBox.boundingBox, obj.world - d.player.world));
        }
        #region IStatistic Members

        public string getStatistic()
        {
            // For example, a layer named Front with 12 machines in the current set and 340 items
            // gives "Front[12 from 340]".
            return string.Format("{0}[{1} from {2}]", layer.name, local, global);
        }

        #endregion

        public void reset()
        {
            // Resets every machine in the list, including ones added after load with add.
            foreach (Machine m in machines)
            {
                m.reset();
            }
        }
    }

}
