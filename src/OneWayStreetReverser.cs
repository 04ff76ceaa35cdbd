/*
 * Tells the level to flip one-way streets when a cart head's first unit crosses this prop, using
 * which side the head ended on relative to the facing. The sprite width is signed by the level's
 * push direction times the facing.
 */
using UnityEngine;

public class OneWayStreetReverser : LocerOwner, ISerializableData<OneWayStreetReverserData>
{
	[SerializeField] AudioClip flippedSfx;
	[SerializeField] SpriteRenderer bodySprite;

	private const float w = 16f;
	private const float h = 19f;
	private int dirFacing;

	public void Initialize(Level _levelRef, OneWayStreetReverserData data)
	{
		base.Initialize(_levelRef, data);
		dirFacing = data.dirFacing;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateBodySpriteSize();
	}

	public override void OnPropertyChanged()
	{
		base.OnPropertyChanged();
		UpdateBodySpriteSize();
	}

	private void UpdateBodySpriteSize()
	{
		// A negative product mirrors the sprite; a push direction partway between -1 and 1 also
		// narrows it.
		GameUtils.SizeSprite(bodySprite, w * levelRef.OneWayStreetsPushDir * dirFacing, h, false);
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (unitIndex != 1)
			return;

		if (!wasHead)
			return;

		// With facing 1, a head ending at a greater loc gives true; facing -1 inverts the result.
		bool flipOneWayStreets = myLocer.Loc < cart.Head.LocCenter;
		if (dirFacing < 0)
		{
			flipOneWayStreets = !flipOneWayStreets;
		}

		levelRef.OnOneWayStreetReverserPassedAcross(flipOneWayStreets);
	}

	public void OnOneWayStreetsPushDirSettled()
	{
		UpdateBodySpriteSize();
	}

	protected override void Update()
	{
		base.Update();

		// Resized each frame only while the push direction is between its end values;
		// OnOneWayStreetsPushDirSettled does the final resize.
		if (levelRef.OneWayStreetsPushDir != 1f && levelRef.OneWayStreetsPushDir != -1f)
			UpdateBodySpriteSize();
	}

	public OneWayStreetReverserData SerializeAsData()
	{
		OneWayStreetReverserData data = new OneWayStreetReverserData();
		data.pos = transform.localPosition;
		data.dirFacing = dirFacing;
		return data;
	}
}
