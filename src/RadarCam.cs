/*
 * Minimap camera that eases toward the player, stays above it and looks straight down, turned to
 * the player's heading.
 */
using UnityEngine;

public class RadarCam : MonoBehaviour
{
    public GameObject player;
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    void FixedUpdate()
    {
        gameObject.transform.position = Vector3.Lerp(transform.position, player.transform.position, Time.fixedDeltaTime * speed);
        // The 10-unit rise is added after each lerp, so for a still player the height settles near
        // 10 / (fixedDeltaTime * speed).
        gameObject.transform.position = new Vector3(transform.position.x, transform.position.y + 10f, transform.position.z);
        gameObject.transform.rotation = Quaternion.Euler(90, player.transform.eulerAngles.y, 0);
    }
}
