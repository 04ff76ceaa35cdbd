/*
 * Shows a world name, or a challenge's world and track name, in one text field. For a challenge,
 * it places a type icon just past the text's preferred width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeNameDisplay : MonoBehaviour
{
    [SerializeField] Image i_trackTypeIcon;
    [SerializeField] Text t_trackName;

    [SerializeField] Sprite[] challengeTypeSprites;

    public void SetWorldText(int worldIndex)
    {
        i_trackTypeIcon.enabled = false;
        t_trackName.text = GameProperties.GetWorldNamePlayerFacing(worldIndex);
    }

    public void SetChallengeText(Challenge challenge)
    {
        i_trackTypeIcon.enabled = true;
        // For example, world name W and track T read "W.T.".
        t_trackName.text = GameProperties.GetWorldNamePlayerFacing(challenge.WorldIndex) + '.' + challenge.TrackName + '.';
        int challengeTypeIndex = (int)challenge.Type;

        // The icon's x is the text's x plus its preferred width. It is nudged by (-5, 3) for time
        // challenges and by (4, -2) otherwise. The sprite is indexed by the challenge type's enum
        // value.
        float textWidth = LayoutUtility.GetPreferredWidth(t_trackName.rectTransform);
        Vector2 iconOffset = challengeTypeIndex == (int)ChallengeTypes.Time ? new Vector2(-5, 3) : new Vector2(4, -2);

        i_trackTypeIcon.sprite = challengeTypeSprites[challengeTypeIndex];
        i_trackTypeIcon.rectTransform.anchoredPosition = 
            new Vector2(
                t_trackName.rectTransform.anchoredPosition.x + textWidth + iconOffset.x,
                t_trackName.rectTransform.anchoredPosition.y + iconOffset.y);

    }
}
