/*
 * Shows a row of gesture icons for the current action sequence and slides the row left as each
 * action is completed. SetActionDisplayCo spawns one indicator per gesture in the neutral color,
 * with its gesture sprite and special marker. CompleteAction then recolors the next indicator as a
 * success or failure, hides its icon and shifts the row by one step. UpdateDisplayAt changes one
 * indicator's gesture in place, and ClearActionDisplayWithAnimCo slides the whole row off before
 * destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;

public class ActionBarView : BaseView<ActionBarView>
{
    /// <summary>
    /// Holds the parts of one spawned indicator: its color light, its gesture icon and the parent
    /// of its special markers.
    /// </summary>
    private class LightContainer
    {
        public Image colorIcon;
        public Image actionIcon;
        public Transform specials;

        public LightContainer(Image colorIcon, Image actionIcon, Transform specials)
        {
            this.colorIcon = colorIcon;
            this.actionIcon = actionIcon;
            this.specials = specials;
        }
    }

    public Transform content;
    public Transform animRoot;
    public AssetReference monitorObj;

    // 行為間距（左移）
    float actionItemXOffset = 1.8f;

    List<LightContainer> currentContainers = new List<LightContainer>();

    [ReadOnly] public Color neturalColor;
    [ReadOnly] public Color successColor;
    [ReadOnly] public Color failedColor;

    Vector3 rightBeginPos;

    /// <summary>
    /// Index of the next indicator to complete. It also equals the number of steps the row has
    /// moved left.
    /// </summary>
    int currentIndex;

    public void CompleteAction(bool isSucess)
    {
        // A call past the last indicator only logs an error and changes nothing.
        if (currentContainers.Count > 0 && currentIndex < currentContainers.Count)
        {
            var action = currentContainers[currentIndex++];
            action.colorIcon.color = isSucess ? successColor : failedColor;
            action.actionIcon.enabled = false;
            // After the third completion, for example, the row moves to x = -3 * 1.8 = -5.4.
            UpdateViewPosition(currentIndex);
        }
        else
        {
            Debug.LogError("Wrong Index");
        }
    }

    public void UpdateDisplayAt(int index, GestureData gesture)
    {
        var container = currentContainers[index];
        // Only the child named after the gesture's special value stays active.
        foreach (Transform t in container.specials)
        {
            t.gameObject.SetActive(t.name == gesture.special.ToString());
        }
        Addressables.LoadAssetAsync<Sprite>(MakeLoadKey(gesture.refGesture)).Completed += (op) =>
        {
            container.actionIcon.sprite = op.Result;
        };
    }

    public IEnumerator ClearActionDisplayWithAnimCo()
    {
        // The target lies past the whole row plus eight more steps, so the row slides out. For
        // example, five indicators move to x = -13 * 1.8 = -23.4 over one second.
        UpdateViewPosition(currentContainers.Count + maxActionInRow, duration: 1f);

        yield return new WaitForSeconds(1f);

        ClearActionDisplay();
    }

    public void ClearActionDisplay()
    {
        currentIndex = 0;
        currentContainers.Clear();
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    public IEnumerator SetActionDisplayCo(List<GestureData> gestures)
    {
        ClearActionDisplay();

        // The row jumps eight steps right with no animation, to x = 14.4, and then animates back
        // to x = 0, so the new row slides in from the right.
        UpdateViewPosition(-maxActionInRow, duration: 0);
        UpdateViewPosition(currentIndex);

        foreach (var gesture in gestures)
        {
            var op = Addressables.InstantiateAsync(monitorObj, content, instantiateInWorldSpace : false, trackHandle : true);
            // Each spawn is awaited, so containers are added in gesture order and match the
            // indexes used by CompleteAction and UpdateDisplayAt.
            yield return op;

            var obj = op.Result.GetComponent<UIObject>();
            var colorIcon = obj.TryGetComponent<Image>("colorIcon");
            var actionIcon = obj.TryGetComponent<Image>("actionIcon");

            var specials = obj.TryGetGameObject("special").transform;
            foreach (Transform t in specials)
            {
                if (t.name == gesture.special.ToString())
                {
                    t.gameObject.SetActive(true);
                    break;
                }
            }
            colorIcon.color = neturalColor;
            Addressables.LoadAssetAsync<Sprite>(MakeLoadKey(gesture.refGesture)).Completed += (op2) =>
            {
                actionIcon.sprite = op2.Result;
            };

            currentContainers.Add(new LightContainer(colorIcon, actionIcon, specials));
        }
        yield break;
    }

    void UpdateViewPosition(int index, float duration = 0.5f)
    {
        var targetPos = animRoot.position;
        // Only x changes: the row sits at -index * 1.8 and keeps its y and z. A duration of 0 sets
        // the position at once; any other duration lets iTween move it.
        targetPos.x = -1 * index * actionItemXOffset;
        if (duration == 0)
        {
            animRoot.transform.position = targetPos;
        }
        else
        {
            iTween.MoveTo(animRoot.gameObject, targetPos, duration);
        }
    }

    private string MakeLoadKey(RefGesture gesture)
    {
        return string.Format("GestureSprite/{0}.png", gesture.RefKey);
    }

    /// <summary>
    /// Number of extra steps used when sliding the row in and out of view.
    /// </summary>
    int maxActionInRow = 8;
}
