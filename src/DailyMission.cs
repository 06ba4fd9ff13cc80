/*
 * Inspector data for a daily mission: day index, rewards, cooldown start markers, required license
 * and truck.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyMission : MonoBehaviour {
    public int CurrentDay;
    public List<int> Rewards = new List<int>();
    public int cooldownStartTime;
    public int cooldownStartDay;
    public bool cooldownStarted;
    public Account.LicenseType licenseRequired;
    public GameObject TruckToUse;
}
