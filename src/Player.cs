using UnityEngine;

/// <summary>
/// A drivable vehicle: turns the dashboard's pedals and steering in GameData into motion, burns
/// fuel, and publishes speed, RPM, gear, fuel, health and brake back to GameData. Stats and the
/// bought upgrades set its top speed, acceleration and braking.
/// </summary>
public class Player : MonoBehaviour {
    #region Inspector Methods
    public GameObject[] frontLights;
    public GameObject[] brakeLights;
    public GameObject[] indicatorLeft;
    public GameObject[] indicatorRight;

    /// <summary>
    /// Stats.CarHorn indexes this array; the horn plays on hornSource, or on the bus's own
    /// AudioSource when none is set.
    /// </summary>
    public AudioClip[] horns;
    public AudioSource hornSource;

    public float maxHealth = 100f;
    /// <summary>
    /// Seconds of braking the dashboard's brake meter spans (PassengerManager counts up to 4).
    /// </summary>
    public float brakeMeterMax = 4f;

    /// <summary>
    /// Top speed is MaxPower × topSpeedPerPower km/h, acceleration EngineInertia ×
    /// accelerationPerInertia m/s² from rest, braking Tires × brakePerTires m/s².
    /// </summary>
    public float topSpeedPerPower = 0.3f;
    public float accelerationPerInertia = 0.1f;
    public float brakePerTires = 1f;
    public float rollingResistance = 0.3f;
    public float reverseTopSpeed = 15f;
    /// <summary>
    /// Yaw in degrees per second at full lock, reached from 5 m/s up.
    /// </summary>
    public float turnRate = 35f;
    /// <summary>
    /// Fuel units burnt per kilometre at full throttle: a tank of 100 lasts 2.5 km, a few minutes of driving.
    /// </summary>
    public float fuelPerKm = 40f;
    /// <summary>
    /// Width of each forward gear in km/h; gear 2 is the first forward gear (0 shows R, 1 N).
    /// </summary>
    public float gearWidth = 20f;
    public int topGear = 6;
    public float idleRPM = 800f;
    public float maxRPM = 3000f;
    #endregion

    private Stats stats;
    private Rigidbody body;
    private float speed;
    private bool reverse;
    private float lastBrake;
    private float fuel;
    private float topSpeed, acceleration, braking;
    private bool brakeLightsOn;

    /// <summary>
    /// Read lazily, so a prefab that never ran Awake (Database.AllTrucks) still answers.
    /// </summary>
    public Stats myStats {
        get {
            if (stats == null) {
                stats = GetComponent<Stats>();
            }
            return stats;
        }
    }

    #region Unity Methods
    protected virtual void Awake() {
        body = GetComponent<Rigidbody>();
        if (hornSource == null) {
            hornSource = GetComponent<AudioSource>();
        }
        SetLights(frontLights, false);
        SetLights(brakeLights, false);
        SetLights(indicatorLeft, false);
        SetLights(indicatorRight, false);
    }

    /// <summary>
    /// The driven bus puts the main camera behind itself with the first camera preset.
    /// </summary>
    private void Start() {
        if (IsDriven() && GameManager.instance != null && GameManager.instance.CarCameras.Count > 0) {
            SwitchCamera(0);
        }
    }

    /// <summary>
    /// Only the bus in GameData.curPlayer drives; garage previews stay still. A kinematic body
    /// (the tutorial's lock, a preview) holds the bus where it is.
    /// </summary>
    private void FixedUpdate() {
        if (!IsDriven()) {
            return;
        }
        float dt = Time.deltaTime;
        GameData data = GameData.instance;
        float throttle = Mathf.Clamp01(data.GetThrottle());
        float brake = Mathf.Clamp01(data.GetBrake());
        bool locked = body != null && body.isKinematic;

        // At a standstill a fresh press of the brake pedal engages reverse (holding it after
        // stopping keeps the bus still), and the throttle engages forward.
        bool brakePressed = brake > 0f && lastBrake == 0f;
        lastBrake = brake;
        if (speed == 0f && !locked) {
            if (brakePressed && throttle == 0f) {
                reverse = true;
            } else if (throttle > 0f) {
                reverse = false;
            }
        }
        float drive = reverse ? brake : throttle;
        float stop = reverse ? throttle : brake;
        float limit = reverse ? reverseTopSpeed : topSpeed;
        float power = fuel > 0f ? drive * acceleration * Mathf.Clamp01(1f - Mathf.Abs(speed) * 3.6f / limit) : 0f;
        float magnitude = Mathf.Max(0f, Mathf.Abs(speed) + (power - stop * braking - rollingResistance) * dt);
        if (locked) {
            magnitude = 0f;
        }
        speed = reverse ? -magnitude : magnitude;

        float steer = Mathf.Clamp(data.GetSteerInput(), -1f, 1f);
        float yaw = steer * turnRate * Mathf.Clamp(speed / 5f, -1f, 1f) * dt;
        if (!locked) {
            transform.Rotate(0f, yaw, 0f);
            if (body != null) {
                body.velocity = transform.forward * speed;
            } else {
                transform.position += transform.forward * speed * dt;
            }
        }

        BurnFuel(drive * magnitude * dt);
        PublishEngine(drive);
        SetBrakeLights(stop > 0f);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Called once the bus is spawned: a fresh tank and body, and the performance of its Stats
    /// with the bought upgrades (each level adds a fifth of a range, as the garage shows).
    /// </summary>
    public void SetValues() {
        Stats s = myStats;
        topSpeed = Mathf.Max(1f, Upgraded(s.MaxPowerStart, s.MaxPowerEnd, s.EngineUpgradeCounter) * topSpeedPerPower);
        acceleration = Upgraded(s.EngineInertiaStart, s.EngineInertiaEnd, s.ExhaustUpgradeCounter) * accelerationPerInertia;
        braking = Upgraded(s.TiresStart, s.TiresEnd, s.TiresUpgradeCounter) * brakePerTires;
        speed = 0f;
        reverse = false;

        GameData data = GameData.instance;
        data.UpdateMaxFuel(s.MaxFuel);
        PublishFuel(s.MaxFuel);
        data.BusHealth = maxHealth;
        data.UpdateHealth(maxHealth);
        data.UpdateMaxHealth(maxHealth);
        data.UpdateMaxBrakeSlider(brakeMeterMax);
        data.UpdateBrakeSlider(0f);
        data.UpdateSpeed(0f);
        data.UpdateRPM(idleRPM);
        data.UpdateGear(1);
    }

    /// <summary>
    /// Fills the tank; an emergency refill differs only in its price (FuelShop).
    /// </summary>
    public void Refuel(bool emergency) {
        PublishFuel(GameData.instance.MaxFuel);
    }

    public void HookTrailer(Trailer trailer) {
        GameData.instance.UpdateTrailer(trailer);
    }

    public void UnhookTrailer() {
        GameData.instance.UpdateTrailer(null);
    }

    public void SetFrontLights(bool state) {
        SetLights(frontLights, state);
    }

    public void SetIndicatorLeft(bool state) {
        SetLights(indicatorLeft, state);
    }

    public void SetIndicatorRight(bool state) {
        SetLights(indicatorRight, state);
    }

    public void SetBrakeLights(bool state) {
        if (state != brakeLightsOn) {
            brakeLightsOn = state;
            SetLights(brakeLights, state);
        }
    }

    public void SwitchCamera(int index) {
        GameManager.instance.SetCamera(index, transform);
    }

    /// <summary>
    /// A negative Stats.CarHorn means the bus has no horn.
    /// </summary>
    public void PlayHorn() {
        int horn = myStats.CarHorn;
        if (horn < 0 || horns == null || horn >= horns.Length || hornSource == null) {
            return;
        }
        hornSource.PlayOneShot(horns[horn]);
    }
    #endregion

    #region Private Methods
    private bool IsDriven() {
        return GameData.instance != null && GameData.instance.curPlayer == this;
    }

    private static float Upgraded(float start, float end, int level) {
        return start + (end - start) / 5f * level;
    }

    private static void SetLights(GameObject[] lights, bool state) {
        if (lights == null) {
            return;
        }
        foreach (GameObject item in lights) {
            if (item != null) {
                item.SetActive(state);
            }
        }
    }

    /// <summary>
    /// Fuel is published in steps of 0.1 and once more on running dry, since every update below
    /// 0.5 opens the emergency fuel shop again.
    /// </summary>
    private void BurnFuel(float metres) {
        if (metres <= 0f || fuel <= 0f) {
            return;
        }
        fuel = Mathf.Max(0f, fuel - metres / 1000f * fuelPerKm);
        if (GameData.instance.Fuel - fuel >= 0.1f || fuel == 0f) {
            PublishFuel(fuel);
        }
    }

    private void PublishFuel(float value) {
        fuel = value;
        GameData.instance.UpdateFuel(value);
    }

    /// <summary>
    /// Gears follow speed bands of gearWidth km/h; RPM rises across each band, and in neutral
    /// follows the throttle.
    /// </summary>
    private void PublishEngine(float drive) {
        float kmh = speed * 3.6f;
        int gear;
        float band;
        if (reverse && speed < 0f) {
            gear = 0;
            band = -kmh / reverseTopSpeed;
        } else if (speed == 0f) {
            gear = 1;
            band = drive;
        } else {
            int step = Mathf.Min((int)(kmh / gearWidth), topGear - 2);
            gear = 2 + step;
            band = Mathf.Clamp01((kmh - step * gearWidth) / gearWidth);
        }
        GameData.instance.UpdateSpeed(kmh);
        GameData.instance.UpdateRPM(idleRPM + (maxRPM - idleRPM) * band);
        if (gear != GameData.instance.Gear) {
            GameData.instance.UpdateGear(gear);
        }
    }
    #endregion
}
