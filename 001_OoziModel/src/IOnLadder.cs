/*
 * Callback made when an object is on a ladder; it receives the ladder region.
 */
namespace Oozi.Model
{
    public interface IOnLadder
    {
        void onLadder(IRegion ladder);
    }
}
