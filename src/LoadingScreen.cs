/*
 * Shows a fill bar and a caption driven by a progress counter that other code advances. Open shows
 * the "Container" child and stores the LoadingOpration, which Update then reads every frame; Close
 * only hides the container.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public Image fillBar;
    public TextMeshProUGUI display;

    private GameObject container;
    private LoadingOpration operation;

    private void Awake()
    {
        container = transform.Find("Container").gameObject;
    }

    public void Open(LoadingOpration operation)
    {
        container.SetActive(true);
        this.operation = operation;
    }

    public void Close()
    {
        container.SetActive(false);
    }

    private void Update()
    {
        if (operation != null)
        {
            fillBar.fillAmount = operation.percentage;
            display.text = operation.desription;
        }
    }
}

public class LoadingOpration
{
    public string desription { get; set; }
    private int currentProgress;
    private int totalProgress;

    public float percentage
    {
        // Ratio of finished steps to total steps: AddTotal(4) followed by AddFinished(1) gives
        // 0.25, and no total yet gives 0.
        get { return totalProgress == 0 ? 0f : (float)currentProgress / totalProgress; }
    }

    public LoadingOpration()
    {
        currentProgress = 0;
        totalProgress = 0;
    }

    /// <summary>
    /// Resets both counters so the same object can track another load.
    /// </summary>
    public void Clear()
    {
        currentProgress = 0;
        totalProgress = 0;
    }

    public void AddTotal(int amount = 1)
    {
        totalProgress += amount;
    }

    public void AddFinished(int amount = 1)
    {
        currentProgress += amount;
    }
}
