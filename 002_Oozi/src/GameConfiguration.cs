/*
 * Declares a public class with no members and no behaviour.
 */
namespace Oozi
{
	public class GameConfiguration
    {
	}
}
