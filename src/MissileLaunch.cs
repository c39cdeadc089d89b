using System.Collections.Generic;
using UnityEngine;

public class MissileLaunch : MonoBehaviour
{
    public List<MissileSystem> missiles;
    /// <summary>
    /// Next missile to fire; each F release with an enemy locked fires one in list order, and after
    /// the last it does nothing.
    /// </summary>
    private int next = 0;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.F) && next < missiles.Count && missiles[next].targetedEnemy.lockedEnemy != null)
        {
            missiles[next].fired = true;
            next++;
        }
    }
}
