/*
 * Layer identity: index, type and name, as stored in LevelDefinition.layers.
 */
namespace Oozi.Model
{
    public interface ILayer
    {
        int getIndex();

        LayerType getType();

        string getName();
    }
}
