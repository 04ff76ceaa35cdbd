using UnityEngine;

// A lock on the street intersection at its position. While its channel is locked (until every
// IntersectionSwitch of the channel is active at once, see IntersectionLockChannel), the
// intersection is blocked and no cart passes through it (StreetIntersection.IsBlocked).
public class IntersectionLock : Prop, ISerializableData<IntersectionLockData>
{
	private const float DIAMETER = 22f;
	private const float MAX_DISTANCE_TO_INTERSECTION = 20f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private AudioClip unlockSfx;

	// Edited by PropertiesUI through this field name.
	private int channel;

	private StreetIntersection myIntersection;
	private Street myIntersectionStreet;
	private bool wasLocked;

	public int Channel { get { return channel; } }

	public bool IsLocked
	{
		get
		{
			if (channel < 0 || channel >= levelRef.intersectionLockChannels.Length)
				return false;
			return levelRef.intersectionLockChannels[channel].IsLocked;
		}
	}

	public void Initialize(Level _levelRef, IntersectionLockData data)
	{
		base.Initialize(_levelRef);
		channel = data.channel;
		Pos = data.pos;
		if (mainHandle != null)
		{
			PositionHandles();
		}

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);

		AttachToIntersectionAtMyPos();
		wasLocked = IsLocked;
		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	// Streets get new intersections whenever they are reconnected (edit mode), so the lock finds
	// its intersection again whenever the one it knows is no longer on its street.
	private void Update()
	{
		if (myIntersection == null || myIntersectionStreet == null || !myIntersectionStreet.DoesHaveConnectionOfIntersection(myIntersection) || myIntersection.myIntersectionLock != this)
		{
			AttachToIntersectionAtMyPos();
		}

		// The channel settles whether it is locked once all the level's switches are in.
		if (IsLocked != wasLocked)
		{
			wasLocked = IsLocked;
			UpdateVisuals();
		}
	}

	private void AttachToIntersectionAtMyPos()
	{
		DetachFromMyIntersection();

		if (levelRef.streets == null)
			return;

		myIntersection = LevelUtils.GetIntersectionClosestToLocalPos(levelRef, Pos, MAX_DISTANCE_TO_INTERSECTION, out myIntersectionStreet);

		if (myIntersection != null)
		{
			myIntersection.myIntersectionLock = this;
		}
	}

	private void DetachFromMyIntersection()
	{
		if (myIntersection != null && myIntersection.myIntersectionLock == this)
		{
			myIntersection.myIntersectionLock = null;
		}
		myIntersection = null;
		myIntersectionStreet = null;
	}

	public void OnIntersectionSwitchActivatedOrDeactivated()
	{
		bool isLocked = IsLocked;
		if (wasLocked && !isLocked)
		{
			sfxControllerRef.PlaySoundInLevel(levelRef, unlockSfx, GlobalPos, 0.6f, true);
		}
		wasLocked = isLocked;
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		GameUtils.SetSpriteAlpha(bodySprite, IsLocked ? 1f : 0.25f);
	}

	protected override void OnMainHandlePositionChanged(Vector3 handlePos)
	{
		Pos = handlePos;
		AttachToIntersectionAtMyPos();
		PositionHandles();
	}

	protected override void OnDestroy()
	{
		DetachFromMyIntersection();
		base.OnDestroy();
	}

	// ISerializableData

	public IntersectionLockData SerializeAsData()
	{
		IntersectionLockData data = new IntersectionLockData();
		data.pos = Pos;
		data.channel = channel;
		return data;
	}
}
