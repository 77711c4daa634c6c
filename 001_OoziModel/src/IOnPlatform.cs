/*
 * Callback made when an object is on a platform; it receives the platform region.
 */
namespace Oozi.Model
{
    public interface IOnPlatform
    {
        void onPlatform(IRegion platform);
    }
}
