/*
 * Slides the object along real_velocity, slowing linearly to a stop over CzasHamowania seconds,
 * while easing its local rotation toward a random turn about the up axis of MinStopni to MaxStopni
 * degrees, left or right.
 */
using UnityEngine;

public class DeathRotation : MonoBehaviour
{
    public float MinStopni = 5.0f;
    public float MaxStopni = 15.0f;
    public float Predkosc = 2.0f;
    public float CzasHamowania = 1.0f;

    [HideInInspector]
    public Vector3 real_velocity;

    private float hamowanie_timer = 0;
    private Quaternion target;

    void Start()
    {
        float stopniy = Random.Range(MinStopni, MaxStopni);
        if (Random.value > 0.5f)
            stopniy = -stopniy;

        target = transform.localRotation * Quaternion.AngleAxis(stopniy, Vector3.up);
    }

    void Update()
    {
        // Lerp clamps its parameter, so once the timer passes CzasHamowania the movement stays at
        // zero.
        transform.position += real_velocity * Mathf.Lerp(1, 0, hamowanie_timer / CzasHamowania) * Time.deltaTime;
        transform.localRotation = Quaternion.Slerp(transform.localRotation, target, Predkosc * Time.deltaTime);
        hamowanie_timer += Time.deltaTime;
    }
}
