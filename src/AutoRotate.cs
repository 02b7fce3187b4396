using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public Vector3 axis = new Vector3(0, 0, 0);
    public float speed;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Multiplying by deltaTime makes speed degrees per second, independent of frame rate.
        transform.Rotate(axis * speed * Time.deltaTime);
    }
}
