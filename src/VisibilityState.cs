/*
 * The states that Level.SetVisibilityState takes, as ints that match Level's own constants:
 * hidden, shown as a facade while briefly and partly in view, or shown with its full contents
 * (which a level not yet visited loads lazily when it comes briefly into view).
 */
public static class VisibilityState
{
	public const int OFF__INVISIBLE = Level.NOT_VISIBLE;
	public const int ON__BRIEFLY_PARTIALLY_VISIBLE = Level.VISIBLE_FACADE;
	public const int ON__BRIEFLY_VISIBLE_AND_LAZY_LOADING = Level.VISIBLE_CONTENTS;
	public const int ON__VISIBLE = Level.VISIBLE_CONTENTS;
	public const int Complete = Level.VISIBLE_CONTENTS;
}
