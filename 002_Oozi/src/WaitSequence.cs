/*
 * Declares an interface whose implementers supply one parameterless initWait method.
 */
namespace Oozi
{
    public interface WaitSequence
    {
        void initWait();
    }
}
