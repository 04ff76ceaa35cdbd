using UnityEngine;

// A switch on the street intersection at its position. It is active while a cart lies across that
// intersection (a cart's joint sits on it); when every switch of a channel is active at once, the
// channel's IntersectionLocks open (IntersectionLockChannel), and they lock again when one lets go.
public class IntersectionSwitch : Prop, ISerializableData<IntersectionSwitchData>
{
	private const float DIAMETER = 26f;
	private const float MAX_DISTANCE_TO_INTERSECTION = 20f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private AudioClip activateSfx;

	// Edited by PropertiesUI through this field name.
	private int channel;

	private bool isActive;
	private StreetIntersection myIntersection;
	private Street myIntersectionStreet;

	public int Channel { get { return channel; } }
	public bool IsActive { get { return isActive; } }

	private bool IsChannelValid { get { return channel >= 0 && channel < levelRef.intersectionLockChannels.Length; } }

	public void Initialize(Level _levelRef, IntersectionSwitchData data)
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
		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void Update()
	{
		// Streets get new intersections whenever they are reconnected (edit mode).
		if (myIntersection == null || myIntersectionStreet == null || !myIntersectionStreet.DoesHaveConnectionOfIntersection(myIntersection) || myIntersection.myIntersectionSwitch != this)
		{
			AttachToIntersectionAtMyPos();
		}

		bool isActiveNow = myIntersection != null && myIntersection.JointOnMe != null;
		if (isActiveNow != isActive)
		{
			isActive = isActiveNow;
			if (isActive)
			{
				sfxControllerRef.PlaySoundInLevel(levelRef, activateSfx, GlobalPos, 0.4f, true);
			}
			UpdateVisuals();
			if (IsChannelValid)
			{
				levelRef.OnIntersectionSwitchActivatedOrDeactivated(this);
			}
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
			myIntersection.myIntersectionSwitch = this;
		}
	}

	private void DetachFromMyIntersection()
	{
		if (myIntersection != null && myIntersection.myIntersectionSwitch == this)
		{
			myIntersection.myIntersectionSwitch = null;
		}
		myIntersection = null;
		myIntersectionStreet = null;
	}

	private void UpdateVisuals()
	{
		GameUtils.SetSpriteAlpha(bodySprite, isActive ? 1f : 0.4f);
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

	public IntersectionSwitchData SerializeAsData()
	{
		IntersectionSwitchData data = new IntersectionSwitchData();
		data.pos = Pos;
		data.channel = channel;
		return data;
	}
}
