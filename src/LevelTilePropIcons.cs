/*
 * Builds a centred row of tinted icons for a level tile, one per feature that the given level data
 * contains, plus a darkened backing panel behind them. Initialize must be called once with the
 * level data. Each feature check calls AddIcon, which creates a child SpriteRenderer and appends
 * it to the shared list. The loop then positions every entry in the list by its index. A panel is
 * added only when at least one icon exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelTilePropIcons : MonoBehaviour {

	// Constants
	const float ICON_DIAMETER = 160;
	/// <summary>
	/// Gap between neighbouring icons; each icon claims ICON_DIAMETER + ICON_SPACING = 210 units of
	/// row width.
	/// </summary>
	const float ICON_SPACING = 50;

    // Components
	List<SpriteRenderer> iconSpriteRenderers;

	// References
	private LevelData levelDataRef;
	[SerializeField] private Sprite cartEchoSpawnerSprite;
	[SerializeField] private Sprite coverupSprite;
	[SerializeField] private Sprite enemySprite;
	[SerializeField] private Sprite fastTravelSpotSprite;
	[SerializeField] private Sprite lengtherSprite;
	[SerializeField] private Sprite oneWayStreetSprite;
	[SerializeField] private Sprite padkeySprite;
	[SerializeField] private Sprite streetFlipperSprite;
	[SerializeField] private Sprite whiteSquareSprite;


	// Interface Methods - - - - - - - - - -

	public void Initialize (LevelData _levelDataRef) {
		levelDataRef = _levelDataRef;

		// Set transform
		transform.localPosition = new Vector3(0, 0, -1);
		
		// Create container
		iconSpriteRenderers = new List<SpriteRenderer>();

		// Create icons - - -

		// Cart Echo Spawner
		if (levelDataRef.cartEchoSpawnerDatas.Count > 0) {
			// Only the first spawner's source cart picks the colour, and one icon stands for any
			// number of spawners.
			AddIcon(this.cartEchoSpawnerSprite, Colors.GetCartEchoHeadColor(levelDataRef.cartEchoSpawnerDatas[0].sourceCartInitialData));
		}

		// Enemies Use Player Input
		if (levelDataRef.HasUsesPlayerInputEnemies()) {
			// The order of these checks is the order icons join the list, and so their
			// left-to-right order in the row.
			AddIcon(this.enemySprite, Colors.ENEMY_HEAD_LINE_COLOR_USES_PLAYER_INPUT);
		}

		// Enemies Use Lockstep  Behavior
		if (levelDataRef.HasLockstepEnemies()) {
			AddIcon(this.enemySprite, Colors.ENEMY_HEAD_LINE_COLOR_LOCKSTEP);
		}

		// Enemies Use Obedient Behavior
		if (levelDataRef.HasObedientEnemies()) {
			AddIcon(this.enemySprite, Colors.ENEMY_HEAD_LINE_COLOR_OBEDIENT);
		}

		// Enemies Use Regular Behavior
		if (levelDataRef.HasRegularEnemies()) {
			AddIcon(this.enemySprite, Colors.ENEMY_HEAD_LINE_COLOR);
		}

		// Lengthers
		if (levelDataRef.lengtherDatas.Count > 0) {
			AddIcon(this.lengtherSprite, Color.white);
		}

		// Coverups
		if (levelDataRef.coverupDatas.Count > 0) {
			AddIcon(this.coverupSprite, Colors.GetCoverupColor(0));
		}

		// Street Flippers
		if (levelDataRef.streetFlipperDatas.Count > 0) {
			AddIcon(this.streetFlipperSprite, Colors.GetMovingStreetPrimaryColor(0));
		}

		// One Way Streets
		if (levelDataRef.oneWayStreetDatas.Count > 0) {
			AddIcon(this.oneWayStreetSprite, Color.white);
		}

		// Padkeys
		if (levelDataRef.padkeyDatas.Count > 0) {
			AddIcon(this.padkeySprite, Color.white);
		}

		// Fast Travel Spots
		if (levelDataRef.fastTravelSpotDatas.Count > 0) {
			AddIcon(this.fastTravelSpotSprite, Color.white);
		}


		// Place icons  - - -

		for (int i = 0; i < iconSpriteRenderers.Count; i++) {
			// Start from the left edge of a row n × 210 wide, then add half a gap plus 210 per
			// index. For two icons, the first line gives -210 + 80 = -130. Adding 25 + 210i then
			// puts the icons at -105 and 105, symmetric about the centre.
			iconSpriteRenderers[i].transform.localPosition = new Vector3(-(ICON_DIAMETER + ICON_SPACING) * iconSpriteRenderers.Count * 0.5f + ICON_DIAMETER * 0.5f, 0, 0);
			iconSpriteRenderers[i].transform.localPosition += new Vector3(ICON_SPACING * 0.5f + (ICON_DIAMETER + ICON_SPACING)  * i, 0, 0);
		}

		// Create placemat - - -

		// Create gray version of BG Color
		if (iconSpriteRenderers.Count > 0) {
			Color bgColor = Colors.GetBGColor_ViewGameplay(Colors.GetBGTheme(levelDataRef.worldIndex));
			// Each colour channel is scaled to 90% and alpha is kept; for example, 0.5 becomes
			// 0.45.
			bgColor = new Color(bgColor.r * 0.9f, bgColor.g * 0.9f, bgColor.b * 0.9f, bgColor.a);
			SpriteRenderer placematSpriteRenderer = new GameObject().AddComponent<SpriteRenderer>();
			placematSpriteRenderer.name = "PropIconPlacemat";
			placematSpriteRenderer.sprite = this.whiteSquareSprite;
			placematSpriteRenderer.color = bgColor;
			// Sits one below the icons' order of 11, so it draws behind them.
			placematSpriteRenderer.sortingOrder = 10;
			placematSpriteRenderer.transform.SetParent(this.transform);
			placematSpriteRenderer.transform.SetAsLastSibling(); // Because we are setting the sorting order, hierarchy order doesn't matter, but making it last sibling is tidier anyway
			placematSpriteRenderer.transform.localPosition = Vector3.zero;
			// Width covers every icon slot plus a 120-unit margin, so two icons give 540 × 330.
			GameUtils.SizeSprite(placematSpriteRenderer, (ICON_DIAMETER + ICON_SPACING) * iconSpriteRenderers.Count + 120, 330, false);
		}
	}


	// Helpers - - - - - - - - - -
	private void AddIcon (Sprite sourceSprite, Color iconColor) {

		SpriteRenderer iconSpriteRenderer = new GameObject().AddComponent<SpriteRenderer>();
		// Count is read before Add, so the names run PropIcon0, PropIcon1, and so on; the list
		// must already exist.
		iconSpriteRenderer.name = "PropIcon" + iconSpriteRenderers.Count;

		iconSpriteRenderer.sprite = sourceSprite;
		iconSpriteRenderer.color = iconColor;
		iconSpriteRenderer.sortingOrder = 11;

		// Parenting
		iconSpriteRenderer.transform.SetParent(this.transform);

		// Sizing
		GameUtils.SizeSprite(iconSpriteRenderer, ICON_DIAMETER, ICON_DIAMETER, true);

		// The index in this list drives the icon's position in Initialize's placement loop.
		iconSpriteRenderers.Add(iconSpriteRenderer);
	}
}
