/*
 * Builds one row of challenge tiles for a track set, with one tile per available challenge type,
 * and blends the row between two layouts. Initialize creates the tiles and stores the row's
 * positions for the all-worlds and single-world layouts. UpdateVisualsFromLoc then applies alphas
 * and a blend factor to the name, every tile and the row. GetTileGO indexes tiles by enum value,
 * which matches their creation order only when the available types list runs in enum order.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengesMenu_ChallengeRow : MonoBehaviour
{
    [SerializeField] RectTransform rectTransform;
    [SerializeField] Text t_trackName;
    [SerializeField] GameObject go_tilePrefab;

    ChallengesMenu_ChallengeTile[] tiles;

    Color trackNameDefaultColor;

    Vector2 pos_allWorlds;
    Vector2 pos_world;

    ChallengeTrackSet myChallengeTrackSet;

    public ChallengeTrackSet MyChallengeTrackSet { get { return myChallengeTrackSet; } }

    public GameObject GetFirstTileGO()
    {
        return tiles[0].gameObject;
    }

    public GameObject GetTileGO(ChallengeTypes _type)
    {
        int i = (int)_type;
        return tiles[i].gameObject;
    }

    public void Initialize(ChallengeTrackSet _myTrackSet, ChallengeTrackSet _previousTrackSet, bool _isWorldBoxLocked, int _row)
    {
        myChallengeTrackSet = _myTrackSet;

        t_trackName.text = myChallengeTrackSet.Name;
        // The starting color is saved, so ApplyTextAlpha always works from it.
        trackNameDefaultColor = t_trackName.color;

        int challengeTypeCount = GameManagers.Instance.ChallengesManager.AvailableChallengeTypes.Count;
        tiles = new ChallengesMenu_ChallengeTile[challengeTypeCount];

        for (int i = 0; i < tiles.Length; i++)
        {
            ChallengeTypes challengeType = GameManagers.Instance.ChallengesManager.AvailableChallengeTypes[i];

            Challenge previousChallenge = 
                _previousTrackSet == null ? 
                null : 
                _previousTrackSet.GetChallenge(challengeType);
            // The inverse of IsNextChallengeAvailable for the previous set's challenge of the same
            // type. That challenge is null for a row with no previous set.
            bool isPrevChallengeSilverOrBetter = !GameManagers.Instance.ChallengesManager.IsNextChallengeAvailable(previousChallenge);

            // Each tile comes from the prefab and receives this row's transform and its own index.
            tiles[i] = (Instantiate(go_tilePrefab) as GameObject).GetComponent<ChallengesMenu_ChallengeTile>();
            tiles[i].Initialize(
                transform, 
                myChallengeTrackSet.GetChallenge(challengeType),
                _isWorldBoxLocked,
                isPrevChallengeSilverOrBetter,
                i);
        }

        // Only y depends on the row number, and x is always 0.
        pos_allWorlds = new Vector2(0, ChallengesMenu_WorldBox.GetPosRow_allWorlds(_row));
        pos_world = new Vector2(0, ChallengesMenu_WorldBox.GetPosRow_world(_row));
    }

    public void OnWorldBoxSetInteractable(bool _isWorldBoxInteractable)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].OnWorldBoxSetInteractable(_isWorldBoxInteractable);
        }
    }

    void ApplyTextAlpha(float _alpha)
    {
        GameUtils.SetUIGraphicColorWithCompoundAlpha(t_trackName, trackNameDefaultColor, _alpha);
    }

    void ApplyPositionLoc(float _loc)
    {
        // Lerp clamps loc to 0..1: 0 gives the all-worlds position and 1 the world position. For
        // example, y 100 and y 300 at loc 0.25 give y 150.
        rectTransform.anchoredPosition = Vector2.Lerp(pos_allWorlds, pos_world, _loc);
    }

    /// <summary>
    /// The name's alpha is set apart from the tiles' alpha, so the two can fade separately, while
    /// position uses the same loc for every tile and the row.
    /// </summary>
    public void UpdateVisualsFromLoc(float loc, float tilesAlpha, float rowTextAlpha)
    {
        ApplyTextAlpha(rowTextAlpha);

        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].ApplyAlpha(tilesAlpha);
            tiles[i].ApplyPositionScaleLoc(loc);
        }

        ApplyPositionLoc(loc);
    }
}
