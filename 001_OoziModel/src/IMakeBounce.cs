/*
 * Implemented by objects that can be bounced; stomp regions pass a force of 850.
 */
namespace Oozi.Model
{
    public interface IMakeBounce
    {
        void makeBounce(float force);
    }
}
