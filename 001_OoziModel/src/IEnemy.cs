/*
 * Enemy contract: a loadable, resettable, updatable region with a direction, a gravity value and a
 * removal hook.
 */
namespace Oozi.Model
{
    public interface IEnemy : IRegion, IBox, ILoadContent, IReset, IUpdate
    {
        Direction direction { get; set; }
        float FORCE_GRAVITY { get; set; }

        void OnEnterRegionRemoveEnemy(Region region);
    }
}
