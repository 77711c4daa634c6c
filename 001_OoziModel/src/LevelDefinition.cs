/*
 * Data for a loaded level: map area, background name, player object, tile and other layers, the
 * start checkpoint, a time limit, three requirement values and marker positions by id.
 * collisionLayer and regionLayer stay null until assigned; the lists, the machine layer and the
 * marker dictionary start empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public class LevelDefinition
    {
        public Vector2[] mapArea;

        public string background;

        public ModelGameObject player;

        public List<Layer<Tile>> tileLayers = new List<Layer<Tile>>();
        public Layer<IRegion> collisionLayer;
        public Layer<IRegion> regionLayer;
        public Layer<IRegion> machineLayer = new Layer<IRegion>();
        public List<ILayer> layers = new List<ILayer>();

        public int playerStartAtCheckPoint;

        public float timeLimit;
        public float requirement1;
        public float requirement2;
        public float requirement3;

        public Dictionary<int, Vector3> markers = new Dictionary<int, Vector3>();
    }
}
