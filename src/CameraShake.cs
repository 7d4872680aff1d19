/*
 * Each time it is enabled, sets the local position every frame to the position captured at enable
 * plus random x and y offsets of up to ShakeAmount, for ShakeDuration seconds of game time, then
 * restores that position and disables itself.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public float ShakeAmount = 0.1f;
    public float ShakeDuration = 0.5f;

    private Vector3 originalPosition;
    private float shakeTimeLeft;

    private void OnEnable()
    {
        originalPosition = transform.localPosition;
        shakeTimeLeft = ShakeDuration;
    }

    private void Update()
    {
        if (shakeTimeLeft > 0)
        {
            transform.localPosition = originalPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * ShakeAmount;
            shakeTimeLeft -= Time.deltaTime;
        }
        else
        {
            transform.localPosition = originalPosition;
            enabled = false;
        }
    }
}
