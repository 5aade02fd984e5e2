/*
 * Handles gesture recognition. It groups gesture data by difficulty for weighted random picks,
 * builds the gesture list for an item, and keeps an instantiated copy of each recognition pattern,
 * so flips never alter the loaded asset. Each recognised result is kept as a string id until
 * GetCurrentGesture consumes it. InitCo must finish before any other call.
 */
using GestureRecognizer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class GestureManager : MonoSingleton<GestureManager>
{
    public Recognizer recognizer;
    public DrawDetector detector;

    private Dictionary<int, WeightedList<RefGesture>> gestureListByDifficulty = new Dictionary<int, WeightedList<RefGesture>>();
    private Dictionary<RefGesture, GesturePattern> patternByGesture = new Dictionary<RefGesture, GesturePattern>();

    //All data will be loaded at the first place
    public IEnumerator InitCo()
    {
        foreach (var refgesture in GameData.Instance.GetRefGestureList())
        {
            // Each difficulty gets its own weighted list, with each gesture's weight deciding how
            // often it is picked.
            if (!gestureListByDifficulty.ContainsKey(refgesture.gestureDifficulty))
            {
                gestureListByDifficulty.Add(refgesture.gestureDifficulty, new WeightedList<RefGesture>());
            }

            gestureListByDifficulty[refgesture.gestureDifficulty].Add(refgesture, refgesture.gestureWeight);
        }

        Dictionary<string, GesturePattern> loadedPatterns = new Dictionary<string, GesturePattern>();

        AsyncOperationHandle<IList<GesturePattern>> opHandle = Addressables.LoadAssetsAsync<GesturePattern>(
                "Gesture", (pattern) => {
                    GesturePattern instancePattern = Instantiate(pattern);
                    instancePattern.name = pattern.name;
                    // Patterns are keyed by their own id, which is matched to each gesture's
                    // RefKey below. Two patterns with the same id make Add throw.
                    loadedPatterns.Add(pattern.id, instancePattern);
                });

        yield return opHandle;

        foreach (var refgesture in GameData.Instance.GetRefGestureList())
        {
            if (loadedPatterns.TryGetValue(refgesture.RefKey, out var mappedPattern))
            {
                patternByGesture.Add(refgesture, mappedPattern);
            }
            else
            {
                // A gesture without a pattern is only logged. SetActiveGesture on it later throws
                // KeyNotFoundException.
                Debug.LogError("Pattern Not Found:" + refgesture.RefKey);
            }
        }

        // No pattern is active, so nothing is recognised until SetActiveGesture.
        recognizer.patterns.Clear();
    }


    public RefGesture GetRandomGestureByDifficulty(int difficulty)
    {
        // Throws KeyNotFoundException if no gesture has this difficulty.
        return gestureListByDifficulty[difficulty].GetRandom();
    }

    public List<GestureData> ParseGestureListFromItem(RefItem item, RefLevel level)
    {
        var gestureList = new List<GestureData>();
        // A config containing "FORCE$" fixes the gestures. The text after the first '$' is split
        // on '#' into gesture ids, which are used in that order with no flip.
        if (item.itemConfig.Contains("FORCE$"))
        {
            var forcedGestureList = new List<GestureData>();

            var fixedGestures = item.itemConfig.Split('$')[1].Split('#');

            foreach (var gestureId in fixedGestures)
            {
                forcedGestureList.Add(new GestureData(GameData.Instance.GetRefGestureById(gestureId), SpecialGesture.NONE));
            }


            return forcedGestureList;
        }
        else
        {
            var specialWeightedList = new WeightedList<string>();
            var specialDict = ClientUtil.StringToIntDictionary(level.specialGestureConfig, '@', '#');

            foreach (var pair in specialDict)
            {
                specialWeightedList.Add(pair.Key, pair.Value);
            }


            var gestureConfig = ClientUtil.StringToIntDictionary(item.itemConfig, '@', '#');
            foreach (var key in gestureConfig.Keys)
            {
                // Each key of the item config is a difficulty and its value is a count. For
                // example, key "2" with value 3 adds three weighted-random difficulty-2 gestures.
                int difficulty = int.Parse(key);
                for (int i = 0; i < gestureConfig[key]; i++)
                {
                    SpecialGesture special =  SpecialGesture.NONE;
                    // The X flip chance is rolled first, and the Y chance only if it fails, so
                    // FLIPXY never comes from this method.
                    if(ClientUtil.ChanceSuccess100(Config.CHANCE_SPECIAL_GESTURE_FLIP_X))
                    {
                        special =  SpecialGesture.FLIPX;
                    }
                    else if(ClientUtil.ChanceSuccess100(Config.CHANCE_SPECIAL_GESTURE_FLIP_Y))
                    {
                        special = SpecialGesture.FLIPY;
                    }

                    gestureList.Add(new GestureData(GetRandomGestureByDifficulty(difficulty), special));
                }
            }
            return gestureList;
        }


    }

    private string recoginziedGesture;
    public void HandleGestureRecognized(RecognitionResult result)
    {
        // Empty means no pattern matched. "?" is then stored so the input handler sees a non-empty
        // id that it reports as not recognised.
        if (result != RecognitionResult.Empty)
        {
            Debug.Log(result.gesture.id + "=" + Mathf.RoundToInt(result.score.score * 100f) + "%");

            recoginziedGesture = result.gesture.id;
        }
        else
        {
            recoginziedGesture = "?";
        }
        // Drawn lines are cleared after every result, so the next attempt starts blank.
        detector.ClearLines();
        detector.UpdateLines();
    }

    public string GetCurrentGesture(bool clear = false)
    {
        // A null return means nothing new has been recognised since the last consuming read.
        var gesture = recoginziedGesture;
        if (clear)
        {
            recoginziedGesture = null;
        }

        return gesture;
    }


    public void SetActiveGesture(GestureData gestureData)
    {
        // Throws if the gesture had no pattern loaded in InitCo. The shared instantiated copy is
        // reset first, so it is the stored shape mirrored as this gesture says, whatever came before.
        var pattern = patternByGesture[gestureData.refGesture];
        pattern.Reset();

        if(gestureData.special == SpecialGesture.FLIPX)
        {
            pattern.FlipX();
        }
        else if(gestureData.special == SpecialGesture.FLIPY)
        {
            pattern.FlipY();
        }
        else if(gestureData.special == SpecialGesture.FLIPXY)
        {
            pattern.FlipX();
            pattern.FlipY();
        }
        else
        {
            pattern.Reset();
        }

        // The pattern is added, not swapped in, so an earlier pattern stays active until
        // ClearActiveGesture runs.
        recognizer.patterns.Add(pattern);
        detector.gameObject.SetActive(true);
        // The detector's minimum and maximum line counts come from the gesture data.
        detector.MinLines = gestureData.refGesture.minLine;
        detector.MaxLines = gestureData.refGesture.maxLine;
    }

    public void ClearActiveGesture()
    {
        detector.gameObject.SetActive(false);
        detector.MinLines = 0;
        detector.MaxLines = 0;
        detector.ClearLines();
        detector.UpdateLines();
        recognizer.patterns.Clear();
    }

    public void StartDetecting()
    {
        recognizer.gameObject.SetActive(true);
    }

    public void EndDetecting()
    {
        recognizer.gameObject.SetActive(false);
    }

    private void Awake()
    {
        // Recognition starts switched off until StartDetecting is called through the input
        // handler's OnActivated.
        EndDetecting();
    }
}
