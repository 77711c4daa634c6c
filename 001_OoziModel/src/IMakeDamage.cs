/*
 * Implemented by objects that take damage; damage regions call it on entry.
 */
namespace Oozi.Model
{
    public interface IMakeDamage
    {
        void makeDamage();
    }
}
