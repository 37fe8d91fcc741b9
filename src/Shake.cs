using UnityEngine;

/// <summary>
/// Shakes this object's local position for a while, then puts it back.
/// </summary>
public class Shake : MonoBehaviour
{
    private Vector3 _restPosition;
    private float _timeLeft;
    private float _intensity;

    public void ShakeTrigger(float time, float intensity)
    {
        if (_timeLeft <= 0)
            _restPosition = transform.localPosition;
        _timeLeft = time;
        _intensity = intensity;
    }

    private void Update()
    {
        if (_timeLeft <= 0)
            return;
        _timeLeft -= Time.deltaTime;
        transform.localPosition = _timeLeft > 0
            ? _restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * _intensity
            : _restPosition;
    }
}
