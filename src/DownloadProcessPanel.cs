using UnityEngine;
using UnityEngine.UI;//用到UI功能

public class DownloadProcessPanel : MonoBehaviour
{
	public Text myTitle;
	public Text myProcess;
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}



	public void Enter()
	{
		this.gameObject.SetActive(true);
	}
	public void SetTitle(string _title)
	{
		myTitle.text = _title;
	}
    public void UpdataProcess(float _process)
    {
        // The cast truncates, so 0.375 displays as 37%, not rounded to 38.
        myProcess.text = "进度：" + (int)(_process * 100) + "%";
    }

    public void Exit()
	{
		this.gameObject.SetActive(false);
	}
}
