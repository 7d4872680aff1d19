using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioClip engineThrottle;
    public float engineThrottlePitchFactor = 1f;
    public float engineThrottleVolume = 1f;

    private AudioSource engineSource;

    private void Start()
    {
        engineSource = GetComponent<AudioSource>();
        engineSource.clip = engineThrottle;
        engineSource.loop = true;
        engineSource.Play();
    }

    private void Update()
    {
        // Pitch rises with the revs, from the factor at idle to twice it at the top.
        engineSource.pitch = engineThrottlePitchFactor * Mathf.Lerp(1f, 2f, Drive.Instance.Revs);
        engineSource.volume = engineThrottleVolume;
    }
}
