/*
 * Drives the in-game clock and the lighting tied to it. InitSun must run first: it places the sun
 * for GameData's hour and minute, sets light intensity, picks the fog period and then sets the
 * flag that lets Update and FixedUpdate act. After that, while the game is started, ProgressTime
 * turns each passing wall-clock second into game minutes, writes them to GameData and calls SetSun
 * and SetFog. Update meanwhile eases the sun toward the new angle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour {

	#region Subclasses
	[System.Serializable]
	public class TimePeriod {
		public Vector2 TimeStart;
		public Vector2 TimeEnd;
		public Vector2 FogLinearStart;
		public Vector2 FogLinearEnd;
		public Color FogColorStart;
		public Color FogColorEnd;
	}
	#endregion Subclasses

	#region Variables
	public static TimeManager instance;

	/// <summary>
	/// Real seconds per game hour. 30 gives 2 game minutes per real second.
	/// </summary>
	public int SecondsToHoursRatio = 30;

	/// <summary>
	/// Periods in time order. SetFog moves to the next one when the current period ends and wraps
	/// around to the first.
	/// </summary>
	public List<TimePeriod> TimeLine = new List<TimePeriod>();

	public Transform Sun;

	public Light SunLight;

	public Material skyboxMaterial;

	public float minIntensity = 0;

	public float maxIntensity = 1;

	TimePeriod curTimePeriod;

	private int lastSecond = -1;

	/// <summary>
	/// 15 degrees per hour makes one full turn in 24 hours.
	/// </summary>
	private float AnglePerHour = 15;
	private float AnglePerMinute = 15 / 60f;

	private float minutePerRealSecond;

	/// <summary>
	/// Fraction of a game minute carried over from one tick to the next.
	/// </summary>
	private float remainder;

	private float intensityPerHour;

	private float intensityPerMinute;

	/// <summary>
	/// Stays false until InitSun, which keeps Update and FixedUpdate idle.
	/// </summary>
	bool set = false;

	private float startAngle;
	private float toAngle;
	private float startTime;
	#endregion Variables

	#region Methods
	void Awake() {
		instance = this;
		minutePerRealSecond = 60 / (float)SecondsToHoursRatio;
		// The light climbs from min to max over the six hours before noon.
		intensityPerHour = ( maxIntensity - minIntensity ) / 6;
		intensityPerMinute = intensityPerHour / 60;
	}

	void FixedUpdate() {
		if ( set && GameData.instance != null && GameData.instance.GameStarted ) {
			ProgressTime();
		}
	}

	void Update() {
		if ( set ) {
			// LerpAngle clamps its factor, so the swing completes one real second after SetSun and
			// then holds.
			Sun.eulerAngles = new Vector3( 0, 0, Mathf.LerpAngle( startAngle, toAngle, ( Time.time - startTime ) ) );
		}
	}

	public void InitSun() {
		// Noon gives 0 and midnight gives -180. 6:30 gives 90 + 7.5 - 180 = -82.5.
		float angle = AnglePerHour * GameData.instance.Hour + AnglePerMinute * GameData.instance.Minute - 180;
		Sun.eulerAngles = new Vector3( 0, 0, angle );
		startAngle = angle;
		toAngle = angle;

		SetIntensity();
		// A time before the first period's start takes the first period, whose fog holds its start
		// values until the period begins.
		TimePeriod tp = TimeLine.Count > 0 ? TimeLine[0] : null;
		for ( int i = 0; i < TimeLine.Count; i++ ) {
			TimePeriod curPeriod = TimeLine[i];		
			// The time in minutes must pass the period start, so 7:10 matches a start of 6:30.
			if ( GameData.instance.Hour * 60 + GameData.instance.Minute >= curPeriod.TimeStart.x * 60 + curPeriod.TimeStart.y ) {
				tp = curPeriod;
			} 
		}
		if ( tp != null ) {
			curTimePeriod = tp;
			SetFog( );
		}
		else { Debug.LogError("Something went horribly wrong here"); }
		
		set = true;
	}
	
	public void SetFog() {
		int h = GameData.instance.Hour;
		int m = GameData.instance.Minute;
		int timeStart = Mathf.RoundToInt( curTimePeriod.TimeStart.x * 60 + curTimePeriod.TimeStart.y );
		int timeEnd = Mathf.RoundToInt( curTimePeriod.TimeEnd.x * 60 + curTimePeriod.TimeEnd.y );
		int diff = timeEnd - timeStart;
		int timeFromStart = h * 60 + m - timeStart;
		// Example: a period from 6:00 to 8:00 at 7:00 gives 60 / 120 = 0.5, halfway between the
		// start and end fog.
		float curLerp = timeFromStart * 1.0f / ( diff ) * 1.0f;
		
		RenderSettings.fogColor = Color.Lerp( curTimePeriod.FogColorStart, curTimePeriod.FogColorEnd, curLerp );
		Vector2 linearLerp = Vector2.Lerp( curTimePeriod.FogLinearStart, curTimePeriod.FogLinearEnd, curLerp );
		RenderSettings.fogStartDistance = linearLerp.x;
		RenderSettings.fogEndDistance = linearLerp.y;
		// Once the period's end is reached the next period is chosen, and it takes effect on the
		// next call.
		if ( ( GameData.instance.Hour * 60 + GameData.instance.Minute ) >= timeEnd ) {
			int nextIndex = TimeLine.IndexOf( curTimePeriod ) + 1;			
			if (nextIndex == TimeLine.Count) {
				nextIndex = 0;
			}
			curTimePeriod = TimeLine[ nextIndex ];
		}
	}

	public void SetSun() {		
		startTime = Time.time;
		startAngle = Sun.eulerAngles.z;
		toAngle = AnglePerHour * GameData.instance.Hour + AnglePerMinute * GameData.instance.Minute - 180;
		
		SetIntensity();
	}	

	public void SetIntensity() {
		// Example with range 0 to 1 at 9:30: 6 - 3 = 3 hours gives 0.5, plus 30 minutes gives
		// 0.083, so 0.583. After noon the minutes subtract instead, and the clamp absorbs negative
		// night values.
		int amount = 6 - Mathf.Abs( 12 - GameData.instance.Hour );
		float hourIntensity = minIntensity + ( intensityPerHour ) * amount;
		float minuteIntensity = intensityPerMinute * ( GameData.instance.Minute ) * ( GameData.instance.Hour <= 12 ? 1 : -1 );
		SunLight.intensity = Mathf.Clamp(hourIntensity + minuteIntensity, minIntensity, maxIntensity);		
		skyboxMaterial.SetFloat("_DayNightBlend", SunLight.intensity);
	}

	void ProgressTime() {
		DateTime now = DateTime.Now;
		
		// The first tick only records the second, so no time jumps at start.
		if (lastSecond == -1) {
			lastSecond = now.Second;
			return;
		}
		
		if (lastSecond != now.Second) {
			int sec = now.Second - lastSecond;
			
			// Wraps across a minute boundary: from second 58 to second 1 gives -57, which becomes
			// 3.
			if (sec < 0) {
				sec = 60 - Mathf.Abs(sec);
			}
			
			// Example: at 2 game minutes per second, 3 seconds give 6 whole minutes. At a ratio
			// giving 1.5 per second, each 0.5 is carried in remainder.
			float gameMin = (sec * minutePerRealSecond) + remainder;
			int appliedMin = Mathf.FloorToInt(gameMin);
			remainder = gameMin - appliedMin;
			
			int total = GameData.instance.Minute + appliedMin;
			
			// Example: 10:50 plus 25 minutes gives 75, so 1 hour and 15 minutes, making 11:15.
			// Hours past 23 wrap to the next day.
			if (total > 59) {
				int addHours = (total / 60);
				int addminutes = (total % 60);
				
				int newHours = GameData.instance.Hour + addHours;
				if (newHours >= 24) { newHours = newHours % 24; }
				
				GameData.instance.UpdateTime(newHours, addminutes);
			} else {
				GameData.instance.UpdateTime(GameData.instance.Hour, total);
			}
			
			SetSun();
			SetFog();

			lastSecond = now.Second;
		}

	}
	#endregion Methods
}
