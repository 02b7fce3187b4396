/*
 * Turns the object 2 degrees per frame about its local Y axis, in the negative direction.
 */
using UnityEngine;

public class PoleRotate : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(new Vector3(0, -2,0));
    }
}
