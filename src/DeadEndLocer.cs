using UnityEngine;

// Sits at an end of a street (loc 0 or 1) that connects to no other street. It belongs to no
// LocerOwner, and no cart can pass across it, so a cart's head or tail bounces off the dead end.
public class DeadEndLocer : Locer
{
	public DeadEndLocer(Street _Street, float _Loc)
		: base(_Street, _Loc, null)
	{
		SetIsPassable(false);
	}
}
