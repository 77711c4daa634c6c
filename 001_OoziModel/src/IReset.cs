/*
 * Reset contract and its delegate; trigger regions chain reset methods into one Reset.
 */
namespace Oozi.Model
{
    public delegate void Reset();

    public interface IReset
    {
        void reset();
    }
}
