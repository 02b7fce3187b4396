/*
 * Formats one recharge row from chargeInfo once, in Start, after MyRechargeUIState has assigned
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneChargePay : MonoBehaviour
{
    public Text pointText;
    public Text timeText;
    public Text feeText;
    public Text channelText;


    public MyRechargeInfo chargeInfo;            

    // Use this for initialization
    void Start()
    {
        if (chargeInfo!=null)
        {
            pointText.text = "积分充值+" + chargeInfo.point;
            timeText.text = chargeInfo.gtmPay;
            // totalFee is an integer divided by 100 for display: "1250" gives 12.5 and the text
            // "-12.5元"; a non-integer value makes int.Parse throw.
            feeText.text =  "-"+ int.Parse(chargeInfo.totalFee)/100f + "元";

            if (chargeInfo.channel=="22")
            {
                channelText.text = "微信支付";
            }
            else
            {
                channelText.text = "微信支付";
            }
        }      
    }
    
  
}
