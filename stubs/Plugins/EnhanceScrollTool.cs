// Stand-in for the EnhanceScrollView carousel script: lays its items out round the centre one (not the real script).
using System.Collections.Generic;
using UnityEngine;

// A carousel item; RealIndex is its place in the caller's data.
public class EnhanceItem : MonoBehaviour
{
    public int RealIndex;
}

public class EnhanceScrollTool : MonoBehaviour
{
    // Each step away from the centre moves an item this share of its width and shrinks it by ScaleStep.
    const float Spacing = 0.6f, ScaleStep = 0.2f, MinScale = 0.4f;

    public int startCenterIndex;
    public List<EnhanceItem> listEnhanceItems = new List<EnhanceItem>();

    int centre = -1;

    // Places every item by its index's offset from the centre index: the centre in front at full size,
    // the others beside it to the left and right, smaller the further away.
    public void ToolInitial()
    {
        listEnhanceItems.RemoveAll(i => !i);
        if (listEnhanceItems.Count == 0)
        {
            centre = -1;
            return;
        }
        centre = Mathf.Clamp(startCenterIndex, 0, listEnhanceItems.Count - 1);
        for (int i = 0; i < listEnhanceItems.Count; i++)
        {
            int offset = i - centre;
            var rt = (RectTransform)listEnhanceItems[i].transform;
            float scale = Mathf.Max(MinScale, 1f - ScaleStep * Mathf.Abs(offset));
            rt.anchoredPosition = new Vector2(offset * rt.sizeDelta.x * Spacing, 0);
            rt.localScale = new Vector3(scale, scale, 1);
        }
    }

    internal override string Describe()
    {
        if (centre < 0 || centre >= listEnhanceItems.Count || !listEnhanceItems[centre]) return null;
        return "Carousel(" + listEnhanceItems.Count + " items, centre: " + listEnhanceItems[centre].name + ")";
    }
}
