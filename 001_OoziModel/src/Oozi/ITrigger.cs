/*
 * Trigger with an id, a region handler, an execute action and a reset.
 */
using Oozi.Model;

namespace Oozi
{
    public interface ITrigger : IReset
    {
        int id { get; }

        void handleRegionTrigger(IRegion region);

        void execute(IRegion source, IRegion executedBy);
    }
}
