using UnityEngine;

// A star on a street. Any cart that can collect stars (the Player, the other player NPC) collects
// it by touching it with its head. Whether it is collected is kept per save slot in StarsStatuses,
// under its index in its level's stars list, not in its StarData.
public class Star : LocerOwner, ISerializableData<StarData>
{
	private const float DIAMETER = 32f;

	[SerializeField] private CircleCollider2D circleCollider;
	[SerializeField] private AudioClip collectSfx;

	private StarBody body;
	private int starIndex;
	private bool isCollected;

	// Edited by PropertiesUI through these field names.
	private bool doSaveSnapshotWhenCollected;
	private bool isNotYours;
	private bool isSecretStar;

	private bool bodyIsNotYours;
	private bool bodyIsSecretStar;

	public bool DoSaveSnapshotWhenCollected { get { return doSaveSnapshotWhenCollected; } }
	public bool IsCollected { get { return isCollected; } }
	public bool IsNotYours { get { return isNotYours; } }
	public bool IsSecretStar { get { return isSecretStar; } }

	public void Initialize(Level _levelRef, StarData data, int _starIndex)
	{
		base.Initialize(_levelRef, data);
		starIndex = _starIndex;
		doSaveSnapshotWhenCollected = data.doSaveSnapshotWhenCollected;
		isNotYours = data.isNotYours;
		isSecretStar = data.isSecretStar;

		isCollected = GameManagers.Instance.DataManager.starStatuses.GetIsCollected(WorldIndex, levelRef.LevelKey, starIndex);

		circleCollider.transform.localScale = Vector3.one;
		circleCollider.radius = 0.5f * DIAMETER;

		MakeBody();
		UpdateVisuals();
	}

	private string GetStarTypeString()
	{
		if (isSecretStar)
		{
			return "Secret";
		}
		if (isNotYours)
		{
			return "NotYours";
		}
		return "Regular";
	}

	private void MakeBody()
	{
		if (body != null)
		{
			Destroy(body.gameObject);
		}
		GameObject starBodyPrefab = (GameObject)Resources.Load("Prefabs/Props/StarBody" + GetStarTypeString());
		body = Instantiate<GameObject>(starBodyPrefab).GetComponent<StarBody>();
		body.transform.SetParent(transform);
		body.transform.localScale = Vector3.one;
		body.transform.localPosition = Vector3.zero;
		body.Initialize(SerializeAsData(), isCollected);

		bodyIsNotYours = isNotYours;
		bodyIsSecretStar = isSecretStar;
	}

	public override void OnPropertyChanged()
	{
		if (bodyIsNotYours != isNotYours || bodyIsSecretStar != isSecretStar)
		{
			MakeBody();
		}
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		body.IsCollected = isCollected;
		circleCollider.enabled = !isCollected;
	}

	// A star faces no way, so it stays upright whatever street it sits on.
	protected override void UpdateAngle()
	{
		transform.localEulerAngles = Vector3.zero;
	}

	// Collisions

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (CartUtils.IsCollider2DFromCartHead(col))
		{
			Cart cart = CartUtils.GetCartFromCollider2D(col);
			OnCartHeadTouchMe(cart);
		}
	}

	private void OnCartHeadTouchMe(Cart cart)
	{
		if (isCollected || cart == null || cart.IsDead || !cart.CanCollectStars)
			return;

		GetCollectedByCart(cart);
	}

	private void GetCollectedByCart(Cart cart)
	{
		isCollected = true;
		GameManagers.Instance.DataManager.starStatuses.SetIsCollected(WorldIndex, levelRef.LevelKey, starIndex, true);

		UpdateVisuals();
		body.PlayCollectedEffect();
		sfxControllerRef.PlaySoundInLevel(levelRef, collectSfx, myLocer.GlobalPos(), 0.6f, true);

		cart.OnCollectedStar(this);
		levelRef.OnSomethingSaveworthyChanged();
		levelRef.OnStarCollected(this);
	}

	// ISerializableData

	public StarData SerializeAsData()
	{
		StarData data = new StarData();
		data.pos = transform.localPosition;
		data.isNotYours = isNotYours;
		data.isSecretStar = isSecretStar;
		data.doSaveSnapshotWhenCollected = doSaveSnapshotWhenCollected;
		return data;
	}
}
