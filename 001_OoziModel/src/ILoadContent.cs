/*
 * Loads content against a level; every implementer must also supply reset through IReset.
 */
namespace Oozi.Model
{

    public interface ILoadContent : IReset
    {
        void LoadContent(ILevel level);
    }
}
