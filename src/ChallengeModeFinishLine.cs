using UnityEngine;

// The finish line of a challenge track. Level adds it in challenge mode, at the current challenge's
// end position in its end level; when the player's head crosses it, the challenge is finished
// (EventManager.OnReachChallengeModeFinishLine). It is not part of the level's saved data.
public class ChallengeModeFinishLine : LocerOwner
{
	private const float w = 10f;
	private const float h = 48f;

	[SerializeField] private SpriteRenderer bodySprite;

	private bool hasBeenReached;

	public override bool CanBeDestroyedFromLevel { get { return false; } }

	public void Initialize(Level _levelRef, Vector2 pos)
	{
		LocerData data = new LocerData();
		data.pos = pos;
		base.Initialize(_levelRef, data);

		GameUtils.SizeSprite(bodySprite, w, h, false);
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1 || !(cart is Player) || hasBeenReached)
			return;

		hasBeenReached = true;
		GameManagers.Instance.EventManager.OnReachChallengeModeFinishLine();
	}

	// Level keeps no list of finish lines, so only the locer is taken off its street here.
	protected override void OnDestroy()
	{
		RemoveMyLocerFromItsStreet();
	}
}
