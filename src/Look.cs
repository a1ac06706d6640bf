/*
 * Yaws the object by horizontal mouse input and pitches its Cameras child by vertical input, both
 * scaled by sensitivity and the shared modifier, with pitch clamped to ±90 degrees.
 */
using UnityEngine;

public class Look : MonoBehaviour
{
    public static float sensitivityModifier;

    [SerializeField] private float sensitivity;
    private float pitch;

    private void Start()
    {
        if (sensitivityModifier <= 0)
            sensitivityModifier = 1f;
    }

    private void Update()
    {
        transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivity * sensitivityModifier, 0);
        float lastPitch = pitch;
        pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * sensitivity * sensitivityModifier, -90f, 90f);
        transform.Find("Cameras").Rotate(pitch - lastPitch, 0, 0);
    }
}
