/*
 * Builds a world's list of track challenges by loading a text resource chosen by world index and
 * parsing it line by line. The constructor loads the asset and hands it to the parser. A plain
 * challenge block becomes one ChallengeTrackSet built from the lines after its header. A
 * whole-world block becomes one more set that merges every set parsed before it. The line index is
 * shared by the parser and the whole-world helper, so each block's lines are consumed exactly
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldChallenges
{
    private const string CHALLENGE_HEADER = "- challenge -";
    private const string WHOLE_WORLD_CHALLENGE_HEADER = "- whole world challenge -";

    public List<ChallengeTrackSet> trackChallenges;
    private int worldIndex;

    public WorldChallenges(int _worldIndex)
    {
        worldIndex = _worldIndex;
        TextAsset textAsset = Resources.Load<TextAsset>(GameProperties.GetChallengeFilePath(worldIndex));
        trackChallenges = new List<ChallengeTrackSet>();
        AddChallengesFromTextAsset(textAsset);
    }

    private void AddChallengesFromTextAsset(TextAsset textAsset)
    {
        // If the resource is missing, the parser returns at once and trackChallenges stays empty.
        if (textAsset == null)
            return;

        string[] fileLines = TextUtils.GetStringArrayFromTextAsset(textAsset);

        for (int i = 0; i < fileLines.Length; i++)
        {
            // A challenge block is its header followed by exactly six lines: name, comma-separated
            // level keys, start and end positions, then three comma-separated float target lines.
            // Each ++i consumes one of them, so the loop's own i++ resumes right after the block.
            if (fileLines[i] == CHALLENGE_HEADER)
            {
                // read each line
                string thisName = fileLines[++i];
                string[] thisLevelKeys = fileLines[++i].Split(',');
                // The positions line must hold two Vector2 strings separated by ';', start first
                // and end second.
                string[] bgLevelPosStrings = fileLines[++i].Split(';');

                Vector2 bgLevelPosStart = TextUtils.GetVector2FromString(bgLevelPosStrings[0]);
                Vector2 bgLevelPosEnd = TextUtils.GetVector2FromString(bgLevelPosStrings[1]);

                float[] targetsVanillaTime = TextUtils.GetFloatArrayFromString(fileLines[++i], ',');
                float[] targetsVanillaDistance = TextUtils.GetFloatArrayFromString(fileLines[++i], ',');
                float[] targetsLavaboardTime = TextUtils.GetFloatArrayFromString(fileLines[++i], ',');

                // create and save the challenge
                ChallengeTrackSet challenge = new ChallengeTrackSet(
                    worldIndex,
                    trackChallenges.Count, thisName, thisLevelKeys,
                    bgLevelPosStart, bgLevelPosEnd,
                    targetsVanillaTime,
                    targetsVanillaDistance,
                    targetsLavaboardTime);

                // Each set was given trackChallenges.Count before being added, so its index
                // matches its position in the list.
                trackChallenges.Add(challenge);
            }

            // additional variants: "WholeWorld"
            if (fileLines[i] == WHOLE_WORLD_CHALLENGE_HEADER)
            {
                // new logic: add a challenge tracks, using all other levels in world
                AddWholeWorldTrackChallenges(fileLines, ref i);
            }
        }
    }

    /// <summary>
    /// Must come after at least one challenge block, since it reads the first and last entries of
    /// trackChallenges.
    /// </summary>
    private void AddWholeWorldTrackChallenges(string[] fileLines, ref int lineIndex)
    {
        ChallengeTrackSet firstChallenge = trackChallenges[0];
        ChallengeTrackSet lastChallenge = trackChallenges[trackChallenges.Count - 1];
        // If the first set is named "A" and the last "C", the result is "A-C".
        string challengeName = firstChallenge.Name + "-" + lastChallenge.Name;

        // get set of all unique levelKeys from all "normal" challenges
        List<string> allLevelKeys = new List<string>();
        for (int i = 0; i < trackChallenges.Count; i++)
        {
            for (int j = 0; j < trackChallenges[i].AllLevelKeys.Length; j++)
            {
                string levelKey = trackChallenges[i].AllLevelKeys[j];
                // Keys are deduplicated in first-seen order: sets with keys a,b and b,c give
                // a,b,c.
                if (!allLevelKeys.Contains(levelKey))
                {
                    allLevelKeys.Add(levelKey);
                }
            }
        }

        Vector2 posStart = firstChallenge.PosStart;
        Vector2 posEnd = lastChallenge.PosEnd;

        // Its three target lines follow the header directly, and lineIndex is passed by ref, so
        // parsing resumes after them.
        float[] targetsVanillaTime = TextUtils.GetFloatArrayFromString(fileLines[++lineIndex], ',');
        float[] targetsVanillaDistance = TextUtils.GetFloatArrayFromString(fileLines[++lineIndex], ',');
        float[] targetsLavaboardTime = TextUtils.GetFloatArrayFromString(fileLines[++lineIndex], ',');


        ChallengeTrackSet wholeWorldChallenge = new ChallengeTrackSet(worldIndex, trackChallenges.Count, challengeName, allLevelKeys.ToArray(),
                                                                      posStart, posEnd,
                                                                      targetsVanillaTime,
                                                                      targetsVanillaDistance,
                                                                      targetsLavaboardTime);

        trackChallenges.Add(wholeWorldChallenge);
    }
}
