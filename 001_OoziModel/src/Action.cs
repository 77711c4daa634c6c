/*
 * Delegate for trigger and switch actions: the source region, then the region that caused it.
 */
namespace Oozi.Model
{
    public delegate void Action(IRegion source, IRegion executedBy);
}
