/*
 * Why a street lights up, passed as an int to Street.LightUpWithDelay: directly, because a cart
 * entered it, or indirectly, spreading from a street that lit up before it.
 */
public static class LightUpSourceTypes
{
	public const int CART_ENTRY_DIRECT = 0;
	public const int CART_ENTRY_INDIRECT = 1;
}
