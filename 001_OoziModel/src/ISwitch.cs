/*
 * Switch with an id, on and off methods that fit the Action delegate, and a reset.
 */
namespace Oozi.Model
{
    public interface ISwitch : IReset
    {
        int id { get; }

        void on(IRegion source, IRegion executedBy);

        void off(IRegion source, IRegion executedBy);
    }
}
