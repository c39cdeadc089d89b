/*
 * Chase camera: each physics step it eases toward the player's "pos" child and copies the player's
 * rotation, and while the left mouse button is held it orbits the player about its own up axis.
 */
using UnityEngine;

public class CamController : MonoBehaviour
{
    public GameObject Player;
    public GameObject cam;
    public float speed;
    public float rotationSpeed;

    private void Awake()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        cam = Player.transform.Find("pos").gameObject;
    }

    private void FixedUpdate()
    {
        gameObject.transform.position = Vector3.Lerp(transform.position, cam.transform.position, Time.deltaTime * speed);
        gameObject.transform.rotation = Player.transform.rotation;

        if(Input.GetMouseButton(0))
        {
            transform.RotateAround(Player.transform.position, transform.up, Input.GetAxis("Mouse X") * rotationSpeed);
        }
    }
}
