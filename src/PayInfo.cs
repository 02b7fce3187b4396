/*
 * Holds one point package's id, price and points, and writes the same price-and-points label into
 * two texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayInfo : MonoBehaviour
{
	public string pointId;
	public double price;
	public string point;
    public Text infoText;
    public Text selectText;
	
	public void SetInfoText()
	{
        infoText.text = price + "元" + point+"积分";
        selectText.text = price + "元" + point + "积分";
    }
}
