/*
 * Draws a screen-space crosshair over each enemy tagged at start and chooses a lock target. Start
 * builds parallel arrays indexed like enemy, with one instantiated crosshair per enemy. Update
 * moves each crosshair to its enemy's screen position, shows it while the enemy's renderer is
 * visible, and locks an enemy whose crosshair is within 10 pixels of the aim marker.
 */
using UnityEngine;

public class TargetingSystem : MonoBehaviour
{
    public Camera cam;

    public Transform crosshairParent;
    public GameObject aim;
    public GameObject crosshair;
    public Color lockColor;
    public Color activeColor;

    private int size;
    public GameObject[] enemy;
    public GameObject lockedEnemy;

    public GameObject[] newCrosshair;
    private Vector2[] screenPos;
    public Renderer[] enemyVisibility;

    // Start is called before the first frame update
    void Start()
    {

        enemy = GameObject.FindGameObjectsWithTag("Enemy");

        size = enemy.Length;

        int i = 0;

        newCrosshair = new GameObject[size];
        screenPos = new Vector2[size];
        enemyVisibility = new Renderer[size];

        foreach (GameObject e in enemy)
        {
            enemyVisibility[i] = e.GetComponent<Renderer>();

            newCrosshair[i] = Instantiate(crosshair, crosshairParent);
            screenPos[i] = cam.WorldToScreenPoint(e.transform.position);
            newCrosshair[i].transform.position = screenPos[i];

            newCrosshair[i].SetActive(false);

            i++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < size; i++)
        {
            // Destroyed enemies compare equal to null in Unity, so their slot stays in the arrays
            // with its crosshair hidden.
            if (enemy[i] == null)
            {
                newCrosshair[i].SetActive(false);
                continue;
            }

            screenPos[i] = cam.WorldToScreenPoint(enemy[i].transform.position);
            newCrosshair[i].transform.position = screenPos[i];

            if (enemyVisibility[i].isVisible)
            {
                newCrosshair[i].SetActive(true);

                if (Vector2.Distance(newCrosshair[i].transform.position, aim.transform.position) < 10)
                {
                    newCrosshair[i].GetComponent<UnityEngine.UI.Image>().color = lockColor;
                    // lockedEnemy is never cleared here, so it keeps the last lock; when several
                    // crosshairs overlap the aim, the highest index wins.
                    lockedEnemy = enemy[i];
                }
                else
                {
                    newCrosshair[i].GetComponent<UnityEngine.UI.Image>().color = activeColor;
                }
            } else
            {
                newCrosshair[i].SetActive(false);
            }
        }
    }
}
