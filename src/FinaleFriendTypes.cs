/*
 * The four kinds of finale friend, as the ints that FriendVictoriesController and the friends-star
 * save keys use: a regular enemy, a lockstep enemy, an obedient enemy and a cart echo.
 */
public static class FinaleFriendTypes
{
	public const int REGULAR = 0;
	public const int LOCKSTEP = 1;
	public const int OBEDIENT = 2;
	public const int ECHO = 3;

	public static int GetTypeFromCart(Cart _cart)
	{
		if (_cart is CartEcho)
		{
			return ECHO;
		}

		Enemy enemy = _cart as Enemy;
		if (enemy != null)
		{
			if (enemy.IsLockstep)
			{
				return LOCKSTEP;
			}
			if (enemy.IsObedient)
			{
				return OBEDIENT;
			}
		}

		return REGULAR;
	}
}
