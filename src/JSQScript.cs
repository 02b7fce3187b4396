using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 点数生成脚本（给表现板用）
/// </summary>
public class JSQScript :UnitySingleton<JSQScript>
{
    //是否随机
    [HideInInspector]
    public bool isRandom;

    //存储数字
    float[] displayDigits = new float[4];

    // Start is called before the first frame update
    void Start()
    {
        //每0.7秒进行连带随机
        InvokeRepeating("DisplayDigitsRandom", 0.7f,0.7f);
    }

    /// <summary>
    /// 连续随机数生成
    /// </summary>
    void DisplayDigitsRandom()
    {
        //如果随机就生成
        if (isRandom)
        {
            for (int i = 0; i < 4; i++)
            {
                // The int overload excludes its upper bound, so each digit runs from 0 to 9.
                displayDigits[i] = Random.Range(0, 10);
            }
            // The point goes after the second digit, as in the display's "00.00": the new digits
            // "1234" become "12.34".
            GetComponentInChildren<Text>().text = (Mathf.Floor(displayDigits[0]).ToString() + Mathf.Floor(displayDigits[1]).ToString() + Mathf.Floor(displayDigits[2]).ToString() + Mathf.Floor(displayDigits[3]).ToString()).Insert(2, ".");
        }
    }

    /// <summary>
    /// 是否开始分数生成
    /// </summary>
    public void DisplayDigitsStart(bool bol)
    {
        isRandom = bol;
    }

    /// <summary>
    /// 数字显示表现板
    /// </summary>
    public void DisplayDigitsNumber(string str)
    {
        // Random updates stop first, so the fixed value is not overwritten on the next 0.7 s tick.
        DisplayDigitsStart(false);
        GetComponentInChildren<Text>().text = str;
    }
}
