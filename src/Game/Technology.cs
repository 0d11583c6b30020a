/*
 * Empty class with no fields or behavior.
 */
namespace DalreLor.Shared.Game
{
	public class Technology
	{
	}
}
