/*
 * Decides on entry whether to show the first-run tutorial or go straight to LoginUIState, using a
 * launch counter stored in PlayerPrefs under "FirstLogin". OnEnter's check runs before LateUpdate
 * stores 1 on the first frame the key is missing. So the first launch shows the tutorial, and
 * later entries count up and skip it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstTeaching : UGUIStateBehavier
{
    public bool guideOn;

	private void Awake()
	{
		Init (Singleton<StateMachineManager>.Instance.UIFSM);
		UIFSM.State ("FirstTeaching")
			.On ("GoLogin").Enter ("LoginUIState");
		gameObject.SetActive (false);
	}

	public override void OnEnter(string prevState)
	{
		gameObject.SetActive (true);
        CheckStart();

	}

	public override void OnExit(string nextState)
	{
		gameObject.SetActive(false);

	}

    private void CheckStart()
    {
        if (guideOn)
        {
            if (PlayerPrefs.HasKey("FirstLogin"))
            {
                // Example: the second entry reads 1, stores 2 and logs it before leaving for
                // login.
                PlayerPrefs.SetInt("FirstLogin", PlayerPrefs.GetInt("FirstLogin") + 1);
                Debug.Log("第" + PlayerPrefs.GetInt("FirstLogin") + "次登录");
                UIFSM.Trigger("GoLogin");
            }
            else
            {
                Debug.Log("第一次打开APP，下面执行教学方法");
                gameObject.SetActive(true);
            }
        }
        else
        {
            UIFSM.Trigger("GoLogin");
        }
    }

    private void LateUpdate()
    {
        if (!PlayerPrefs.HasKey("FirstLogin"))
        {
            PlayerPrefs.SetInt("FirstLogin", 1);
            Debug.Log("首次打开数据存储成功，下次可直接调取");
        }
    }

    public void SkipBtn()
    {
        UIFSM.Trigger("GoLogin");
    }

}
