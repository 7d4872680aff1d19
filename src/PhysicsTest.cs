/*
 * Shifts its object 0.01 units along the parent's z axis each frame, so its speed follows frame
 * rate.
 */
using UnityEngine;

public class PhysicsTest : MonoBehaviour
{
    private void Update()
    {
        transform.localPosition += new Vector3(0, 0, 0.01f);
    }
}
