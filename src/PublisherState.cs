/*
 * Shows one toggle's label and swaps two images by the state of the Toggle on the same GameObject:
 * img2 is visible while it is on, img1 while it is off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PublisherState : MonoBehaviour {
    public Text pubText;
    public Image img1;
    public Image img2;
    // Use this for initialization
    void Start () {
        
        gameObject.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                OnToggleClick(gameObject.GetComponent<Toggle>(), value);
            });
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetName(string name)
    {
        pubText.text = name;
    }

    public void OnToggleClick(Toggle toggle, bool value)
    {
        img1.gameObject.SetActive(!value);
        img2.gameObject.SetActive(value);
    }
}
