using UnityEngine;

// The star waiting for a finale friend in its friend-victory level (world 7). Level adds one of the
// four types (FinaleFriendTypes) by level key; the free finale friend collects it by touching it.
// Whether it has been collected is kept per save slot under SaveKeys.IsFriendsStarCollected.
public class FriendsStar : MonoBehaviour
{
	private const float DIAMETER = 48f;
	private const float AURA_DIAMETER = 400f;

	[SerializeField] private SpriteRenderer bodySprite;
	[SerializeField] private SpriteRenderer auraSprite;
	[SerializeField] private CircleCollider2D circleCollider;
	[SerializeField] private ParticleSystem collectedParticleBurst;
	[SerializeField] private AudioClip collectSfx;

	private Level levelRef;
	private MusicController musicControllerRef;
	private SfxController sfxControllerRef;

	private int friendsStarType;
	private bool isCollected;
	private float auraAlpha = 1f;
	private float auraAlphaTarget = 1f;

	public bool IsCollected { get { return isCollected; } }

	// Where each friend's star waits: where that friend's path begins once it has the star
	// (FreeFinaleFriend_*.DefineMyPathPoints); the lockstep friend goes its path from the moment it is
	// freed, so its star lies along it, before the spiral. Turned a quarter for the mobile levels.
	private static Vector2 GetStarPos(int _friendsStarType)
	{
		Vector2 pos;
		switch (_friendsStarType)
		{
			case FinaleFriendTypes.LOCKSTEP:
				pos = new Vector2(180f, -240f);
				break;
			case FinaleFriendTypes.OBEDIENT:
				pos = new Vector2(-80f, 240f);
				break;
			case FinaleFriendTypes.ECHO:
				pos = new Vector2(-80f, 200f);
				break;
			default:
				pos = new Vector2(4980f, -1160f);
				break;
		}
		float rotation = GameProperties.UseMobileLevels() ? 90f : 0f;
		return GameMathUtils.GetRotatedVector3(pos, rotation);
	}

	public void Initialize(Level _levelRef, MusicController _musicControllerRef, SfxController _sfxControllerRef, int _friendsStarType)
	{
		levelRef = _levelRef;
		musicControllerRef = _musicControllerRef;
		sfxControllerRef = _sfxControllerRef;
		friendsStarType = _friendsStarType;

		int saveSlotIndex = GameManagers.Instance.DataManager.CurrentSaveSlotIndex;
		isCollected = PlayerPrefs.GetInt(SaveKeys.IsFriendsStarCollected(saveSlotIndex, friendsStarType)) == 1;

		transform.SetParent(levelRef.ContentsGO.transform);
		transform.localScale = Vector3.one;
		transform.localPosition = GetStarPos(friendsStarType);

		GameUtils.SizeSprite(bodySprite, DIAMETER, DIAMETER, false);
		GameUtils.SizeSprite(auraSprite, AURA_DIAMETER, AURA_DIAMETER, false);
		circleCollider.transform.localScale = Vector3.one;
		circleCollider.radius = 0.5f * DIAMETER;

		UpdateVisuals();
	}

	public void SetAuraAlphaTarget(float _alphaTarget)
	{
		auraAlphaTarget = _alphaTarget;
	}

	private void Update()
	{
		if (auraAlpha != auraAlphaTarget)
		{
			auraAlpha += (auraAlphaTarget - auraAlpha) / 30f;
			if (Mathf.Abs(auraAlphaTarget - auraAlpha) < 0.001f)
			{
				auraAlpha = auraAlphaTarget;
			}
			GameUtils.SetSpriteAlpha(auraSprite, auraAlpha);
		}
	}

	private void UpdateVisuals()
	{
		bodySprite.enabled = !isCollected;
		auraSprite.enabled = !isCollected;
		circleCollider.enabled = !isCollected;
		GameUtils.SetSpriteAlpha(auraSprite, auraAlpha);
	}

	// Collisions

	private void OnTriggerEnter2D(Collider2D col)
	{
		FreeFinaleFriend freeFinaleFriend = CartUtils.GetFreeCartFromCollider2D(col) as FreeFinaleFriend;
		if (freeFinaleFriend != null)
		{
			OnFreeFinaleFriendTouchMe(freeFinaleFriend);
		}
	}

	private void OnFreeFinaleFriendTouchMe(FreeFinaleFriend freeFinaleFriend)
	{
		if (isCollected)
			return;

		isCollected = true;
		int saveSlotIndex = GameManagers.Instance.DataManager.CurrentSaveSlotIndex;
		PlayerPrefs.SetInt(SaveKeys.IsFriendsStarCollected(saveSlotIndex, friendsStarType), 1);

		UpdateVisuals();
		collectedParticleBurst.Emit(40);
		sfxControllerRef.PlaySound(collectSfx, 1f, false);

		freeFinaleFriend.OnCollectFriendsStar();
		GameManagers.Instance.EventManager.OnFreeFinaleFriendCollectFriendsStar();
	}
}
