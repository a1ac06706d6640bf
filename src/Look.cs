using UnityEngine;

public class Look : MonoBehaviour
{
    public static float sensitivityModifier;

    [SerializeField] private float sensitivity;

    private void Start()
    {
        if (sensitivityModifier <= 0)
            sensitivityModifier = 1f;
    }

    private void Update()
    {
        transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivity * sensitivityModifier, 0);
        transform.Find("Cameras").Rotate(-Input.GetAxis("Mouse Y") * sensitivity * sensitivityModifier, 0, 0);
    }
}
