/*
 * Turns each configured hotspot button into a toggle for its detail object and voice clip, keeping
 * at most one detail open. Start wires every button to ShowDetailsHotPoint, which finds the
 * clicked entry, closes any other open one, then flips the clicked one, swapping the ARPage open
 * or closed sprite and playing or stopping its voice through VoiceManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowDetails : MonoBehaviour {
    [Serializable]
	public class SubPart{
        public Button hotpoint;
        public GameObject subObj;
        public AudioClip voice;
	}
	public SubPart[] subpart;
	void Start(){
        if (subpart.Length != 0)
        {
            foreach (SubPart item in subpart)
            {
                // Each listener passes its own entry's button so the handler can look up which
                // entry was clicked.
                item.hotpoint.onClick.AddListener(() => { ShowDetailsHotPoint(item.hotpoint); });
                item.hotpoint.gameObject.SetActive(true);
                item.subObj.SetActive(false);
            }
        }
	}

	public void ShowDetailsHotPoint(Button sender){
        int btnNum = FindBtnNum(sender);
        for (int i = 0; i < subpart.Length; i++)
        {
            if (subpart[i].subObj.activeSelf && i != btnNum)
            {
                subpart[i].subObj.SetActive(false);
                subpart[i].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.closeHotPointImage;
            }
        }

        // Example: if entry 2 is open and clicked again, it closes and the voice stops; clicking
        // entry 0 instead closes entry 2 in the loop above and opens entry 0.
        if (subpart[btnNum].subObj.activeSelf)
        {
            subpart[btnNum].subObj.SetActive(false);
            subpart[btnNum].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.closeHotPointImage;
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        }
        else
        {
            subpart[btnNum].subObj.SetActive(true);
            subpart[btnNum].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.openHotPointImage;
            UnitySingleton<VoiceManager>.Instance.PlayVoice(subpart[btnNum].voice);
        }
    }

    int FindBtnNum(Button Btn)
    {
        for (int i = 0; i < subpart.Length; i++)
        {
            if (subpart[i].hotpoint == Btn)
            {
                return i;
            }
        }
        Debug.LogError("执行到这里表示找不到按钮,点击的按钮并没有关联到Inspector面板");
        return 65536;
    }
}
