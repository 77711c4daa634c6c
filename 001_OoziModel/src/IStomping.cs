/*
 * Reports whether an object is stomping; stomp regions fire only when it returns true.
 */
namespace Oozi.Model
{
    public interface IStomping
    {
        bool isStomping();
    }
}
