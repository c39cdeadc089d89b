using UnityEngine;

public class Radar : MonoBehaviour
{
    public GameObject player;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // Spins the radar face around its Z axis by the player's heading.
        gameObject.transform.rotation = Quaternion.Euler(0, 0, player.transform.eulerAngles.y);
    }
}
