using UnityEngine;
using System.Collections.Generic;

// A teleporter on a street. A cart whose head crosses it is sent to the first CartTeleporter of the
// level it names (worldIndexTo, levelKeyTo), leaving that one in exitDir (0 keeps the cart's own
// direction); see GameController.TeleportCart. The move waits for the teleporter's next Update so
// that it never happens in the middle of the cart's own movement step.
public class CartTeleporter : LocerOwner, ISerializableData<CartTeleporterData>
{
	private const float w = 16f;
	private const float h = 28f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private AudioClip teleportSfx;

	// Edited by PropertiesUI through these field names.
	private int exitDir;
	private int worldIndexTo;
	private string levelKeyTo;

	private List<Cart> cartsToTeleport = new List<Cart>();

	public int ExitDir { get { return exitDir; } }
	public int WorldIndexTo { get { return worldIndexTo; } }
	public string LevelKeyTo { get { return levelKeyTo; } }

	public void Initialize(Level _levelRef, CartTeleporterData data)
	{
		base.Initialize(_levelRef, data);
		exitDir = data.exitDir;
		worldIndexTo = data.worldIndexTo;
		levelKeyTo = data.levelKeyTo;

		GameUtils.SizeSprite(bodySprite, w, h, false);

		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		// The arrow shows the exit direction; a teleporter with no exit direction shows no arrow.
		GameUtils.SizeSprite(bodySprite, exitDir == 0 ? w : w * exitDir, h, false);
	}

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1)
			return;

		if (cart.IsDead || cartsToTeleport.Contains(cart))
			return;

		cartsToTeleport.Add(cart);
	}

	protected override void Update()
	{
		base.Update();

		if (cartsToTeleport.Count == 0)
			return;

		List<Cart> carts = cartsToTeleport;
		cartsToTeleport = new List<Cart>();
		for (int i = 0; i < carts.Count; i++)
		{
			if (carts[i] == null || carts[i].IsDead)
				continue;

			sfxControllerRef.PlaySoundInLevel(levelRef, teleportSfx, myLocer.GlobalPos(), 0.5f, true);
			levelRef.CartUseCartTeleporter(carts[i], this);
		}
	}

	// ISerializableData

	public CartTeleporterData SerializeAsData()
	{
		CartTeleporterData data = new CartTeleporterData();
		data.pos = transform.localPosition;
		data.exitDir = exitDir;
		data.worldIndexTo = worldIndexTo;
		data.levelKeyTo = levelKeyTo;
		return data;
	}
}
