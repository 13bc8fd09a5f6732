/*
 * Lists the three aim kinds, with explicit int values zero through two.
 */
namespace Sniper.Entity
{
	public enum AimType : int
	{
		IronSight = 0,
		Marksman = 1,
		Sniper = 2
	}

}
