/*
 * Movement directions plus None; spawners copy their start direction onto enemies.
 */
namespace Oozi.Model
{
    public enum Direction { Left, Right, Up, Down, None }
}
