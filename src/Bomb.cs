using UnityEngine;

// A bomb on a street. While live, any cart that touches it with its head or tail blows up, and the
// bomb blows up with it and is spent (a spent bomb is saved as not live).
public class Bomb : LocerOwner, ISerializableData<BombData>
{
	private const float DIAMETER = 20f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private CircleCollider2D circleCollider;
	[SerializeField] private ParticleSystem explosionParticleBurst;
	[SerializeField] private AudioClip blowUpSfx;

	private bool isLive;


	public void Initialize(Level _levelRef, BombData data)
	{
		base.Initialize(_levelRef, data);
		isLive = data.isLive;

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);
		circleCollider.transform.localScale = Vector3.one;
		circleCollider.radius = 0.5f * DIAMETER;

		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = isLive;
		circleCollider.enabled = isLive;
	}

	// Collisions

	private void OnTriggerEnter2D(Collider2D col)
	{
		Cart cart = CartUtils.GetCartFromCollider2D(col);
		if (cart != null)
		{
			OnCartTouchMe(cart);
		}
	}

	private void OnCartTouchMe(Cart cart)
	{
		if (!isLive || cart.IsDead)
			return;

		levelRef.OnCartTouchBomb(cart, this);
	}

	public void BlowUp()
	{
		isLive = false;
		UpdateVisuals();

		explosionParticleBurst.Emit(40);
		sfxControllerRef.PlaySoundInLevel(levelRef, blowUpSfx, myLocer.GlobalPos(), 0.6f, true);

		levelRef.OnSomethingSaveworthyChanged();
	}

	// ISerializableData

	public BombData SerializeAsData()
	{
		BombData data = new BombData();
		data.pos = transform.localPosition;
		data.isLive = isLive;
		return data;
	}
}
