/*
 * Converts mission progress into an anger speed through a curve.
 */
using UnityEngine;

public class MissionDifficulty : MonoBehaviour
{
	
	public AnimationCurve Happy;
	public float CurrentMission;
	public float TotalMissions;

	public float MinAngry;
	public float MaxAngry;

	public float AngrySpeed
	{
		get
		{
			// Mission 5 of 10 gives 0.5; a curve value of 0.4 with Min 1 and Max 3 gives 1.8.
			float position = CurrentMission / TotalMissions;
			Happy.Evaluate(position);
			float AngryPos = Happy.Evaluate(position);
			return MinAngry + AngryPos * (MaxAngry - MinAngry);
		}
	}
}
