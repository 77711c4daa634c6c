/*
 * Owns the machine regions of one level layer. Each region is created, loaded and indexed in a
 * spatial box map when content loads. Each frame, the map is queried with the camera's safe area
 * and only the regions found are updated. The visible and total counts are kept for the statistic
 * string. reset reaches every region, including ones off screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;

namespace Oozi
{
    public class LevelLayerMachineRegion : LevelLayerAbstract, IStatistic
    {
        protected Layer<IRegion> layer;

        private BoxMap<MachineRegion> boxMap;

        private List<MachineRegion> items;

        /// <summary>
        /// Filled by the box map query. Only its keys are used as the set of regions to update.
        /// </summary>
        public Dictionary<MachineRegion, Object> objectsToDisplay = new Dictionary<MachineRegion, object>();

        protected float timeUnit;

        public LevelLayerMachineRegion(ILevel level, Layer<IRegion> layer):base((Level)level, layer.name)
        {
            this.layer = layer;

            // Cell size is 300 × 300 over the level extent taken from getLevelSize()[1].
            boxMap = new BoxMap<MachineRegion>(this.level.getLevelSize()[1], new Vector2(300f, 300f));
            items = new List<MachineRegion>();
        }

        protected override void LoadContentLayer()
        {
            Configuration.logTime("Layer - "+layer.name);
            foreach (Region region in layer.items)
            {
                LoadContentPerItem(region);
            }
            Configuration.logTimeMessage("Layer - " + layer.name, "Loaded Content - " + layer.name);
        }

        public void findObjectsOnView()
        {
            objectsToDisplay.Clear();
            boxMap.findItems(camera.getSafeAreaStart(), camera.getSafeAreaEnd(), objectsToDisplay);
        }

        public void LoadContentPerItem(Region region)
        {
            // The factory picks the machine type from the region. The item is loaded before it is
            // indexed.
            MachineRegion item = MachineRegionFactory.create(region);
            item.LoadContent(level);
            items.Add(item);
            boxMap.add(item);
        }

        protected override void UpdateLayer(GameTime gameTime)
        {
            timeUnit = AnimationUtil.timeUnit(gameTime);
            objectsToDisplay.Clear();
            global = 0;
            local = 0;

            // Off-screen regions get no Update call at all, so their state is frozen until they
            // enter the safe area.
            findObjectsOnView();
            foreach (MachineRegion region in objectsToDisplay.Keys)
            {
                region.Update(gameTime, timeUnit);
            }

            local = objectsToDisplay.Count;
            // global counts the layer's raw items, not the created machines. getStatistic prints
            // e.g. "Machines[12 from 80]".
            global = layer.items.Count;
        }
        

        public string getStatistic()
        {
            return String.Format("{0}[{1} from {2}]", layer.name, local, global);
        }


        public void reset()
        {
            foreach (MachineRegion item in items)
            {
                item.reset();
            }
        }
    }
}
