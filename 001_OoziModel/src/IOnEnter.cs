/*
 * Regions that react when another region enters them, once their content is loaded.
 */
namespace Oozi.Model
{
    public interface IOnEnter : ILoadContent, IReset
    {
        void onEnter(IRegion intruder);
    }
}
