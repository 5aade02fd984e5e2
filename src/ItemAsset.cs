/*
 * Swaps an item's model sprite between its normal, damaged and repaired looks, and finds random
 * points inside the item's collider shape. The shadow copies each sprite only while
 * shadowFollowModel is set. Awake shows the normal sprite, so every item starts undamaged.
 */
using GestureRecognizer;
using Sirenix.OdinInspector;
using UnityEngine;

public class ItemAsset : MonoBehaviour
{
    public Sprite normal;
    public Sprite damaged;
    public Sprite repaired;

    /// <summary>
    /// When false, state changes never touch the shadow, so it keeps whatever sprite it already
    /// has.
    /// </summary>
    public bool shadowFollowModel;

    [FoldoutGroup("Ref")]
    public SpriteRenderer model;
    [FoldoutGroup("Ref")]
    public SpriteRenderer shadow;
    [FoldoutGroup("Ref")]
    public PolygonCollider2D collider;

    private void Awake()
    {
        ResetItem();
    }

    public void ResetItem()
    {
        model.sprite = normal;

        if (shadowFollowModel)
        {
            shadow.sprite = normal;

        }
    }

    public void SetItemDamaged()
    {
        model.sprite = damaged;

        if (shadowFollowModel)
        {
            shadow.sprite = damaged;
        }
    }

    public void SetItemRepaired()
    {
        model.sprite = repaired;

        if (shadowFollowModel)
        {
            shadow.sprite = repaired;
        }
    }

    public Vector3 GetRandomPointOnItem()
    {
        Bounds bound = collider.bounds;
        Vector3 center = bound.center;

        float randX = 0;
        float randY = 0;
        int attempts = 0;
        // Rejection sampling: points are drawn uniformly in the collider's bounding box until one
        // falls inside the polygon. The loop stops after at most 101 draws, when attempts reaches
        // 101, and then returns the last draw even if it lies outside the shape. z is always 0.
        do
        {
            randX = Random.Range(center.x - bound.extents.x, center.x + bound.extents.x);
            randY = Random.Range(center.y - bound.extents.y, center.y + bound.extents.y);

            attempts++;
        }
        while (!collider.OverlapPoint(new Vector2(randX, randY)) && attempts <= 100);

        Debug.Log("attempts: " + attempts);

        return new Vector3(randX, randY, 0);
    }

    /// <summary>
    /// Odin inspector buttons for setting up an item in the editor. SetShadow also turns
    /// shadowFollowModel on.
    /// </summary>
    [Button("SetItem", ButtonSizes.Large)]
    void Set()
    {
        ResetItem();
    }

    [Button("SetShadow", ButtonSizes.Large)]
    void SetShadow()
    {
        shadow.sprite = normal;
        shadowFollowModel = true;
    }
}
