/*
 * One-time registration hook; spawn regions use it to add themselves to the level.
 */
namespace Oozi.Model
{
    public interface IInitialize
    {
        void Initalize(ILevel level);
    }
}
