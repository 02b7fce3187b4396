/*
 * Fills a list from integer data by cloning the prefabItem template once per value under the
 * template's own parent, then calling Init on each clone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageItem : MonoBehaviour
{
    public Item prefabItem;
    private List<Item> listItem = new List<Item>();

    public void Init(List<int> datas)
    {
        int count = datas.Count;
        for (int i = 0; i < count; i++)
        {
            listItem.Add(CreateItem(datas[i]));
        }
    }

    private Item CreateItem(int data)
    {
        Item item = Instantiate<Item>(prefabItem);
        item.gameObject.SetActive(true);
        // Parenting after Instantiate keeps the world transform, so local scale and position are
        // reset afterwards.
        item.transform.SetParent(prefabItem.transform.parent);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        item.Init(data);

        return item;
    }
}
