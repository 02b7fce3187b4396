/*
 * Formats one purchase-history row from buyInfo in Start, which runs after MyBuyUIState assigns
 * buyInfo right after instantiating the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneChargeBuy : MonoBehaviour
{
    public Button backButton;

    public Text gmtCreate;
    public Text bookName;
    public Text point;
    public MyBuyInfo buyInfo;

    // Use this for initialization
    void Start()
    {
        if (buyInfo!=null)
        {
            // Only buyWay "1" fills the texts; other values leave the prefab's text as it is.
            if (buyInfo.buyWay == "1")
            {
                bookName.text = "兑换-" + buyInfo.bookName;
                gmtCreate.text = buyInfo.gmtCreate;
                point.text = "积分-" + buyInfo.point;
            }
        }      
    }

    // Update is called once per frame
    void Update()
    {

    }
}
