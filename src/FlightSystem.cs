/*
 * Flies an aircraft Rigidbody with simple arcade physics. Each physics step runs in a fixed order:
 * fuel burn, engine power, forward speed, nose alignment, thrust and lift, drag, ground clearance,
 * pilot input, then the HUD. Forward speed and alignment are computed early in the step and later
 * scale lift and control torque, so an aircraft that is stopped or sliding sideways gets little
 * lift and little control. The same step also drives three wheel colliders for taxiing.
 */
using UnityEngine;
using TMPro;

public class FlightSystem : MonoBehaviour
{
    private Rigidbody aircraft;
    private float aircraftAngularDrag;

    [SerializeField] private float dragIncreaseFactor;
    [SerializeField] private float airBrake;

    public float wheelMotor = 0.0001f;

    [SerializeField] private float throttleChange = 0.5f;

    public float aeroDynamicEffect = 0.02f;
    public float roll = 1f;
    public float pitch = 1f;
    public float yaw = 0.5f;

    public Renderer afterburnerMat;

    public WheelCollider wheelRL;
    public WheelCollider wheelRR;
    public WheelCollider wheelF;

    public TextMeshProUGUI hud;

    private float throttle;
    [SerializeField] private float throttleAfterBurner;

    private float fuelConsumption;
    public float fuel;
    public float fuelEconomy;

    private Vector3 force;
    private float engineThrust;
    public float serviceCeiling;
    public float enginePower;
    public float forwardSpeed;
    public float thrust;
    public float liftFactor;
    private float angleOfAttack;
    public float altitude;

    private void Start()
    {
        aircraft = GetComponent<Rigidbody>();

        aircraftAngularDrag = aircraft.angularDrag;

        afterburnerMat = afterburnerMat.GetComponent<Renderer>();
    }

    private void FixedUpdate()
    {
        AircraftFuel();
        AircraftEnginePower();
        AircraftForwardSpeed();
        AircraftAOA();
        AircraftLinearForces();
        AircraftDrag();
        AircraftAltitude();
        UserControl();
        ScreenHUD();

        wheelRL.motorTorque = wheelMotor;
        wheelRR.motorTorque = wheelMotor;
        wheelF.motorTorque = wheelMotor;

        // Steering uses the same Horizontal axis as roll; full input turns the nose wheel 45
        // degrees either way.
        float wheelAngle = 45 * Input.GetAxis("Horizontal");
        wheelF.steerAngle = wheelAngle;
    }

    private void UserControl()
    {
        // These locals hide the pitch, roll and yaw fields, which are read below through this as
        // per-axis torque gains.
        float pitch = Input.GetAxis("Vertical");
        float roll = Input.GetAxis("Horizontal");
        int yaw = 0;

        // While a key is held, throttle moves by throttleChange every physics step, and the clamp
        // below keeps it between 0 and 100 percent.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            throttle += throttleChange;
        } else if (Input.GetKey(KeyCode.LeftControl))
        {
            throttle -= throttleChange;
        }

        if (Input.GetKey(KeyCode.Q))
        {
            yaw = -1;
        } else if (Input.GetKey(KeyCode.E))
        {
            yaw = 1;
        } else
        {
            yaw = 0;
        }

        // UserControl runs after AircraftDrag, so while Space is held the air-brake value replaces
        // the speed-based drag. After release, the next AircraftDrag call restores the speed-based
        // drag.
        if (Input.GetKey(KeyCode.Space))
        {
            aircraft.drag = airBrake;
        }

        Vector3 torque = Vector3.zero;

        pitch = Mathf.Clamp(pitch, -1, 1);
        roll = Mathf.Clamp(roll, -1, 1);
        throttle = Mathf.Clamp(throttle, 0f, 100f);

        torque += pitch * this.pitch * transform.right;
        torque += -roll * this.roll * transform.forward;
        torque += yaw * this.yaw * transform.up;

        // Torque is scaled by forward speed and alignment, so the controls do nothing at rest and
        // get weaker as the aircraft slides sideways.
        aircraft.AddTorque(torque * forwardSpeed * angleOfAttack);

    }

    private void AircraftFuel()
    {
        if (throttle > throttleAfterBurner)
        {
            // Per-step burn is fuelEconomy / 50 / 3600, and four times that above the afterburner
            // threshold; e.g. fuelEconomy 7200 burns 0.04 per step, or 0.16 with afterburner.
            fuelConsumption = fuelEconomy / 50 / 3600 * 4;
            fuel -= fuelConsumption;

            afterburnerMat.material.SetFloat("_Gradient", -0.0045f * throttleAfterBurner);
        } else if (throttle > 0f)
        {
            fuelConsumption = fuelEconomy / 50 / 3600;
            fuel -= fuelConsumption;

            afterburnerMat.material.SetFloat("_Gradient", 0.35f);
        } else
        {
            afterburnerMat.material.SetFloat("_Gradient", 0.45f);
        }
        // Keeps fuel from going below zero, so the zero check in AircraftEnginePower can cut
        // thrust.
        fuel = Mathf.Clamp(fuel, 0f, fuel);
    }

    private void AircraftEnginePower()
    {
        // Thrust is available only with fuel left and at or below the service ceiling; throttle
        // then scales it as a percentage, e.g. throttle 50 with thrust 2000 gives 1000.
        engineThrust = (fuel != 0f && altitude <= serviceCeiling) ? thrust : 0f;

        enginePower = throttle / 100 * engineThrust;
    }

    private void AircraftLinearForces()
    {
        force = Vector3.zero;

        force += enginePower * transform.forward;

        // This cross product points up in level forward flight. Lift grows with the square of
        // speed.
        Vector3 localLift = Vector3.Cross(aircraft.velocity, transform.right).normalized;
        float lift = forwardSpeed * forwardSpeed * liftFactor * angleOfAttack;
        force += lift * localLift;


        aircraft.AddForce(force);
    }

    private void AircraftDrag()
    {
        aircraft.drag = aircraft.velocity.magnitude * dragIncreaseFactor;

        aircraft.angularDrag = aircraftAngularDrag * forwardSpeed;
    }

    private void AircraftForwardSpeed()
    {
        Vector3 localVelocity = transform.InverseTransformDirection(aircraft.velocity);
        forwardSpeed = Mathf.Max(0, localVelocity.z);
    }

    private void AircraftAOA()
    {
        if (aircraft.velocity.magnitude > 0)
        {
            // This is not an angle but the squared cosine between nose and velocity: 1 when
            // aligned, 0.5 at 45 degrees, 0 at 90.
            angleOfAttack = Vector3.Dot(transform.forward, aircraft.velocity.normalized);
            angleOfAttack *= angleOfAttack;

            // Turns velocity toward the nose faster with more alignment and speed; Lerp caps the
            // blend at 1.
            Vector3 aeroDirection = Vector3.Lerp(aircraft.velocity, 
                                                 transform.forward * forwardSpeed, 
                                                 angleOfAttack * forwardSpeed * aeroDynamicEffect * Time.deltaTime);
            aircraft.velocity = aeroDirection;
        }
    }

    private void AircraftAltitude()
    {
        // The ray starts one unit below the aircraft; when nothing is hit, world y is used
        // instead.
        Ray r = new Ray(transform.position - Vector3.up, -Vector3.up);
        RaycastHit hit;

        altitude = Physics.Raycast(r, out hit) ? hit.distance : transform.position.y;
    }

    private void ScreenHUD()
    {
        hud.text = "Throttle        " + throttle.ToString("F0") + "%\n";
        // m/s times 3.6 gives km/h, and dividing by 1.852 gives knots; metres times 3.281 gives
        // feet.
        hud.text += "Speed          " + (forwardSpeed * 3.6f / 1.852).ToString("F0") + "Kn\n";
        hud.text += "Altitude       " + (altitude * 3.281f).ToString("F0") + "ft\n";
        hud.text += "Fuel           " + fuel.ToString("F0") + "lb\n";
        hud.text += "\n\n";
    }
}
