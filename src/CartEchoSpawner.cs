using UnityEngine;

// A spawner on a street that makes echoes of the carts that cross it. When a cart (not an echo)
// crosses it in its dirFacing (either way when 0), the spawner records that cart: it keeps the
// cart's state from that moment, has the cart record its inputs, and after the echo prep duration
// spawns a CartEcho that sets off from that state and replays the inputs that long behind the cart.
// It spawns numEchoesPerCart echoes (at least one) a prep duration apart, or keeps spawning them
// for as long as the cart lives when it is a repeater. A triggered CartEchoSpawnerSwitch stops it.
public class CartEchoSpawner : LocerOwner, ISerializableData<CartEchoSpawnerData>
{
	private const float w = 18f;
	private const float h = 18f;
	private const float ECHO_PREP_DURATION_DEFAULT = 2.5f;
	private const float ECHO_LIFETIME_DURATION = -1f;	// echoes live until something ends them

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private SpriteRenderer arrowSprite;
	[SerializeField] private AudioClip startRecordingSfx;
	[SerializeField] private AudioClip spawnSfx;

	private System.Guid myGuid;
	private System.Guid sourceCartGuid;
	private Cart sourceCartRef;
	private CartData sourceCartInitialData;

	// Edited by PropertiesUI through these field names.
	private bool doesSpawnFinaleFriends;
	private bool isRepeater;
	private float echoPrepDurationOverride;
	private int dirFacing;
	private int numEchoesPerCart;

	private float worldTimeWhenSpawnCartEcho;
	private float worldTimeWhenStartedPreparingCartEcho;
	private int numConsecutiveEchoesSpawned;
	private Vector2 myLocerGlobalPosWhenStartedRecording;

	public System.Guid MyGuid { get { return myGuid; } }
	public bool DoesSpawnFinaleFriends { get { return doesSpawnFinaleFriends; } }

	private float EchoPrepDuration { get { return echoPrepDurationOverride > 0 ? echoPrepDurationOverride : ECHO_PREP_DURATION_DEFAULT; } }
	private int NumEchoesToSpawn { get { return Mathf.Max(1, numEchoesPerCart); } }
	private float WorldTime { get { return levelRef.WorldRef.WorldTime; } }

	public void Initialize(Level _levelRef, CartEchoSpawnerData data)
	{
		base.Initialize(_levelRef, data);
		myGuid = data.myGuid == System.Guid.Empty ? System.Guid.NewGuid() : data.myGuid;
		doesSpawnFinaleFriends = data.doesSpawnFinaleFriends;
		isRepeater = data.isRepeater;
		echoPrepDurationOverride = data.echoPrepDurationOverride;
		dirFacing = data.dirFacing;
		numEchoesPerCart = data.numEchoesPerCart;
		sourceCartInitialData = data.sourceCartInitialData;
		worldTimeWhenSpawnCartEcho = data.worldTimeWhenSpawnCartEcho;
		worldTimeWhenStartedPreparingCartEcho = data.worldTimeWhenStartedPreparingCartEcho;
		numConsecutiveEchoesSpawned = data.numConsecutiveEchoesSpawned;
		myLocerGlobalPosWhenStartedRecording = data.myLocerGlobalPosWhenStartedRecording;

		// A spawner saved while preparing an echo picks its source cart up again.
		sourceCartGuid = data.sourceCartGuid;
		if (sourceCartGuid != System.Guid.Empty && sourceCartInitialData != null)
		{
			sourceCartRef = LevelUtils.GetCartByGuid(levelRef.WorldRef, sourceCartGuid);
			if (sourceCartRef == null)
			{
				GameManagers.Instance.EventManager.CartInitializedEvent += OnACartInitialized;
			}
		}
		else
		{
			sourceCartGuid = System.Guid.Empty;
		}

		GameManagers.Instance.EventManager.CartEchoSpawnerSwitchTriggeredEvent += OnCartEchoSpawnerSwitchTriggered;

		GameUtils.SizeSprite(bodySprite, w, h, false);
		UpdateVisuals();
	}

	public override void OnPropertyChanged()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		bodySprite.color = Colors.GetCartEchoHeadColor(sourceCartInitialData);
		GameUtils.SetSpriteAlpha(bodySprite, IsPreparingCartEcho() ? 1f : 0.6f);

		arrowSprite.enabled = dirFacing != 0;
		GameUtils.SizeSprite(arrowSprite, dirFacing < 0 ? -w : w, h, false);
	}

	public bool IsPreparingCartEcho()
	{
		return sourceCartRef != null;
	}

	public bool IsCartSourceCartRef(Cart cart)
	{
		return sourceCartRef != null && sourceCartRef == cart;
	}

	private void OnACartInitialized(Cart newCart)
	{
		if (newCart.MyGuid == sourceCartGuid)
		{
			GameManagers.Instance.EventManager.CartInitializedEvent -= OnACartInitialized;
			sourceCartRef = newCart;
			sourceCartRef.StartRecordingInputSnapshots(GetRelevantRecordingTime());
			UpdateVisuals();
		}
	}

	// Starting

	protected override void OnCartHeadOrTailUnitPassAcrossMyLocer(Cart cart, bool wasHead, int unitIndex)
	{
		if (!wasHead || unitIndex != 1)
			return;

		if (cart is CartEcho || cart.IsDead || IsPreparingCartEcho())
			return;

		int dirPassed = cart.Head.LocCenter > myLocer.Loc ? 1 : -1;
		if (dirFacing != 0 && dirPassed != dirFacing)
			return;

		StartPreparingCartEcho(cart);
	}

	private void StartPreparingCartEcho(Cart cart)
	{
		sourceCartRef = cart;
		sourceCartGuid = cart.MyGuid;
		sourceCartInitialData = cart.SerializeAsData();
		if (doesSpawnFinaleFriends)
		{
			sourceCartInitialData.isFinaleFriend = true;
		}

		worldTimeWhenStartedPreparingCartEcho = WorldTime;
		worldTimeWhenSpawnCartEcho = WorldTime + EchoPrepDuration;
		numConsecutiveEchoesSpawned = 0;
		myLocerGlobalPosWhenStartedRecording = myLocer.GlobalPos();

		sourceCartRef.StartRecordingInputSnapshots(GetRelevantRecordingTime());
		sfxControllerRef.PlaySoundInLevel(levelRef, startRecordingSfx, myLocer.GlobalPos(), 0.4f, true);

		levelRef.WorldRef.OnCartEchoSpawnerStartPreparingCartEcho();
		levelRef.OnSomethingSaveworthyChanged();
		UpdateVisuals();
	}

	// How far back the source cart must keep its inputs for the next echo to replay them.
	private float GetRelevantRecordingTime()
	{
		return worldTimeWhenSpawnCartEcho - worldTimeWhenStartedPreparingCartEcho;
	}

	// Every frame

	protected override void Update()
	{
		base.Update();

		if (!IsPreparingCartEcho() || Time.timeScale == 0)
			return;

		if (sourceCartRef.IsDead)
		{
			ClearCartEchoPreparing();
			return;
		}

		float timeLeft = worldTimeWhenSpawnCartEcho - WorldTime;
		if (timeLeft > 0)
		{
			sourceCartRef.UpdateVisualsFromEchoRecordingMe(Colors.GetCartEchoHeadColor(sourceCartInitialData), Colors.GetCartEchoBodyColor(sourceCartInitialData), timeLeft);
		}
		else
		{
			SpawnCartEcho();
		}
	}

	private void SpawnCartEcho()
	{
		numConsecutiveEchoesSpawned++;
		float timeBehindSourceCart = WorldTime - worldTimeWhenStartedPreparingCartEcho;

		levelRef.SpawnCartEcho(this, sourceCartRef, sourceCartInitialData, ECHO_LIFETIME_DURATION, timeBehindSourceCart);
		sfxControllerRef.PlaySoundInLevel(levelRef, spawnSfx, myLocer.GlobalPos(), 0.5f, true);
		levelRef.OnSomethingSaveworthyChanged();

		if (isRepeater || numConsecutiveEchoesSpawned < NumEchoesToSpawn)
		{
			worldTimeWhenSpawnCartEcho += EchoPrepDuration;
			sourceCartRef.StartRecordingInputSnapshots(GetRelevantRecordingTime());
		}
		else
		{
			ClearCartEchoPreparing();
		}
	}

	// Stopping

	private void OnCartEchoSpawnerSwitchTriggered(CartEchoSpawnerSwitch spawnerSwitch, Cart cart)
	{
		// As with echoes: a switch in another level only counts when the player triggered it.
		if (!(cart is Player) && spawnerSwitch.GetLevelRef() != levelRef)
			return;

		ClearCartEchoPreparing();
	}

	private void ClearCartEchoPreparing()
	{
		if (!IsPreparingCartEcho())
			return;

		Cart cart = sourceCartRef;
		sourceCartRef = null;
		sourceCartGuid = System.Guid.Empty;
		worldTimeWhenSpawnCartEcho = -1f;
		worldTimeWhenStartedPreparingCartEcho = -1f;

		if (!cart.IsDead)
		{
			cart.OnCartEchoSpawnerFinishPreparingMyEcho();
			cart.ReconsiderRecordingInputSnapshots();
		}

		levelRef.WorldRef.OnCartEchoSpawnerClearCartEchoPreparing();
		UpdateVisuals();
	}

	protected override void OnDestroy()
	{
		GameManagers.Instance.EventManager.CartInitializedEvent -= OnACartInitialized;
		GameManagers.Instance.EventManager.CartEchoSpawnerSwitchTriggeredEvent -= OnCartEchoSpawnerSwitchTriggered;
		base.OnDestroy();
	}

	// ISerializableData

	public CartEchoSpawnerData SerializeAsData()
	{
		CartEchoSpawnerData data = new CartEchoSpawnerData();
		data.pos = transform.localPosition;
		data.myGuid = myGuid;
		data.sourceCartGuid = sourceCartGuid;
		data.doesSpawnFinaleFriends = doesSpawnFinaleFriends;
		data.isRepeater = isRepeater;
		data.echoPrepDurationOverride = echoPrepDurationOverride;
		data.sourceCartInitialData = sourceCartInitialData;
		data.worldTimeWhenSpawnCartEcho = worldTimeWhenSpawnCartEcho;
		data.worldTimeWhenStartedPreparingCartEcho = worldTimeWhenStartedPreparingCartEcho;
		data.dirFacing = dirFacing;
		data.numConsecutiveEchoesSpawned = numConsecutiveEchoesSpawned;
		data.numEchoesPerCart = numEchoesPerCart;
		data.myLocerGlobalPosWhenStartedRecording = myLocerGlobalPosWhenStartedRecording;
		return data;
	}
}
