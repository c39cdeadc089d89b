/*
 * A guided missile that stays on an aircraft hardpoint until something sets fired. The next Update
 * snaps it to the hardpoint once more, starts the effects and calls LaunchMissile, which sets
 * launched so the launch happens only once. After that, FixedUpdate steers toward the locked enemy
 * and raises speed each step.
 */
using UnityEngine;

public class MissileSystem : MonoBehaviour
{
    public TargetingSystem targetedEnemy;
    public Transform enemy;

    public float missileTopSpeed;
    public float missileDrag;

    public float speed;
    public float acceleration;
    public float rotationForce;

    public GameObject aircraftHardpoint;

    private bool launched = false;
    public bool fired = false;

    private Rigidbody missile;
    public GameObject afterburner;
    public ParticleSystem explosion;
    public ParticleSystem smoke;
    public FlightSystem aircraft;

    // Start is called before the first frame update
    void Start()
    {
        missile = GetComponent<Rigidbody>();

        afterburner.SetActive(false);
        smoke.Stop();
        explosion.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        if (fired == false)
        {
            missile.transform.position = aircraftHardpoint.transform.position;
            missile.transform.rotation = aircraftHardpoint.transform.rotation;
        }

        if (fired == true && launched == false)
        {
            missile.transform.position = aircraftHardpoint.transform.position;

            afterburner.SetActive(true);
            smoke.Play();
            LaunchMissile();
        }
    }

    void FixedUpdate()
    {
        if (launched == true && enemy != null)
        {
            Vector3 direction = enemy.position - missile.position;
            direction.Normalize();

            // The cross product is the axis that turns the nose toward the target; it gets shorter
            // as the nose lines up, so the turn slows as the missile aligns.
            Vector3 steering = Vector3.Cross(transform.forward, direction);

            if (Vector3.Distance(enemy.position, missile.position) < 5)
            {
                speed = 0;
                missile.velocity = transform.forward * speed;

                explosion.Play();
            } else 
            {
                missile.angularVelocity = steering * rotationForce;
                missile.velocity = missile.transform.forward * speed;

                missile.drag = missile.velocity.magnitude * missileDrag;
            }

            // Above top speed, velocity is clamped and speed stops growing; otherwise speed is
            // multiplied, e.g. 100 at acceleration 1.02 becomes 102 on the next step.
            if (missile.velocity.magnitude > missileTopSpeed)
            {
                missile.velocity = missile.velocity.normalized * missileTopSpeed;
            } else 
            {
                speed *= acceleration;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Any collision destroys both the object hit and the missile.
        Destroy(collision.collider.gameObject);
        Destroy(gameObject);
    }

    private void LaunchMissile()
    {
        enemy = targetedEnemy.lockedEnemy.transform;

        launched = true;

        speed = aircraft.forwardSpeed;

        // Launch speed is the aircraft's forward speed, never below 100.
        if (speed < 100)
        {
            speed = 100;
        }
    }
}
