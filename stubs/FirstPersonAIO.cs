// Stand-in for the FirstPersonAIO player controller: with no input device here it moves nothing; it
// keeps the switches and the camera rotation that the game sets.
using UnityEngine;

public class FirstPersonAIO : MonoBehaviour
{
    public bool enableCameraMovement = true;
    public bool playerCanMove = true;
    public Vector2 cameraRotation;

    public void RotateCamera(Vector2 Rotation, bool useInterpolation)
    {
        cameraRotation = Rotation;
    }
}
