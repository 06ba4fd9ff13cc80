using UnityEngine;
using DG.Tweening;

/// <summary>
/// Manages the passenger happiness meter in-game
/// </summary>
public class PassengerManager : MonoBehaviour
{
    /// <summary>
    /// Instance of PassengerManager
    /// </summary>
    public static PassengerManager instance;

	/// <summary>
	/// The passenger.
    /// Note: GetComponentInChildren will find the first instance so create single instance in the BusConfig
	/// </summary>
	private Passengers Passenger;
    private BusPlayer Bus;
	
    /// <summary>
    /// The speed range which the passenger happiness meter
    /// varies in.
    /// </summary>
    public float SlowestSpeed = 20.0f;  // 20kph is the slowest speed;

    /// <summary>
    /// The mission length in seconds (2 mins)
    /// </summary>
    private float missionTime = 2 * 60;

	/// <summary>
	/// The global passenger happiness.
	/// </summary>
	public float GlobalPassengerHappiness;

	/// <summary>
	/// The current brake timer: amount of seconds since starting to brake.
	/// </summary>
	private float currentBrakeTimer;
    private float currentTimer;

	/// <summary>
	/// Whether or not the mission is running.
	/// </summary>
	private bool missionIsStarted;

    /// <summary>
    /// Flags the mission as finished.
    /// </summary>
    private bool hasFinished;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
        // Only the first Passengers found in the children is used.
        Passenger = GetComponentInChildren<Passengers>();
        Bus = GetComponent<BusPlayer>();
		missionIsStarted = true;
	}

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
	void Update()
	{        
		// Only update happiness while there are passengers on the bus.
        if (Bus.TotalPassengersInBus() > 0)
        {
            // Happiness only changes while at least one passenger is on board.
            BrakingTooFast();
            ChangeHappinessOnSpeed();
        }        
	}

    /// <summary>
    /// Modfies happiness based on the bus' speed.
    /// </summary>
    void ChangeHappinessOnSpeed()
    {
        // During tutorial lessons other than free ride, mood is frozen.
        if (GameData.instance.IsTutorial && GameData.instance.gameState != GameData.GameState.FreeRide)
        {
            return;
        }

        // Each speed band keeps its timer running past 10 s before a one-point change. Example:
        // 10.01 s at or above the limit gives -1 and the timer restarts.
        if (GameData.instance.GetSpeed() >= GameData.instance.curBlock.SpeedLimit)
        {
            float delay = 10.0f;
            // The timer is shared by both bands and is never cleared below SlowestSpeed, so time
            // spent in one band counts toward the other.
            currentTimer += Time.deltaTime;
            if (currentTimer > delay) {
                GlobalPassengerHappiness--;
                Bus.SetEmotion(Passengers.Emotion.Angry);
                currentTimer = 0.0f;
            }
        }
        else if (GameData.instance.GetSpeed() > SlowestSpeed &&
                GameData.instance.GetSpeed() < GameData.instance.curBlock.SpeedLimit)
        {
            float delay = 10.0f;
            currentTimer += Time.deltaTime;
            if (currentTimer > delay)
            {
                GlobalPassengerHappiness++;
                Bus.SetEmotion(Passengers.Emotion.Happy);
                currentTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// On Collision.
    /// </summary>
    /// <param name="col">Col.</param>
    public void OnCollisionEnter(Collision col)
    {
        // No fines in first tutorial lesson
        if (GameData.instance.IsTutorial && GameData.instance.gameState != GameData.GameState.FreeRide)
        {
            return;
        }

        PassengerCollisionHit(col);
        DamageCollisionHit(col);

        // The camera shakes on every counted collision, whatever the speed.
        Camera.main.DOShakePosition(0.5f, 2, 6, 90);
    }

	/// <summary>
	/// Brakings too fast.
	/// </summary>
	void BrakingTooFast()
	{
        if (GameData.instance.IsTutorial && GameData.instance.gameState != GameData.GameState.FreeRide)
        {
            return;
        }

        float maxBrakeTime = 4.0f;
		
		// Braking in neutral (gear 0) is ignored, and the timer is left unchanged.
		if (GameData.instance.Gear != 0) {
			if ((GameData.instance.GetBrake() > 0) && (GameData.instance.GetSpeed() > 5.0f)) {
					currentBrakeTimer += Time.deltaTime;
					
     			InterfaceManager.instance.BrakeLimit.value = currentBrakeTimer;
     			
     			// A long brake above 4 s costs 2 points per second. One held between 2 and 4 s
     			// adds 10 per second, so a steady stop raises happiness.
     			if (currentBrakeTimer > maxBrakeTime) {
     				GlobalPassengerHappiness -= (2.0f * Time.deltaTime);
                    Bus.SetEmotion(Passengers.Emotion.Angry);
                }              
     			else if (currentBrakeTimer > 2.0f && currentBrakeTimer < maxBrakeTime) {
     				GlobalPassengerHappiness += (10.0f * Time.deltaTime);
                    Bus.SetEmotion(Passengers.Emotion.Happy);
                }
            }
			else if ((GameData.instance.GetSpeed() < 2.0f) || (GameData.instance.GetBrake() < 1)) {
					currentBrakeTimer = 0.0f;
					InterfaceManager.instance.BrakeLimit.value = 0;
			}
		}			
	}

    private void PassengerCollisionHit(Collision col)
    {
        if (GameData.instance == null)
        {
            return;
        }
        
        // Only hits above SlowestSpeed cost happiness, a flat 5 points each.
        if (GameData.instance.GetSpeed() > SlowestSpeed)
        {
            GlobalPassengerHappiness -= 5.0f;
            Bus.SetEmotion(Passengers.Emotion.Angry);
        }
    }

    private void DamageCollisionHit(Collision col)
    {
    }
}
