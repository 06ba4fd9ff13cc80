// World jobs (J13–J15): GPS and maps, world blocks and traffic, time of day.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
	public class WorldTests : DriveTest
	{
		readonly ITestOutputHelper output;
		public WorldTests(ITestOutputHelper o) { output = o; }

		string Route() { return string.Join(",", GPS.instance.fastestRoute.Select(b => b.name)) + " cur=" + GameData.instance.curBlock.name + " line=" + GPS.instance.lineRenderer.positionCount + " first=" + (GPS.instance.lineRenderer.positionCount > 0 ? GPS.instance.lineRenderer.GetPosition(0).ToString() : "") + " last=" + (GPS.instance.lineRenderer.positionCount > 0 ? GPS.instance.lineRenderer.GetPosition(GPS.instance.lineRenderer.positionCount-1).ToString() : ""); }

		[Fact]
		public void Explore()
		{
			Start(("TutorialCompleted", 1));
			Run("call MenuManager.PlayRealistic");
			Run("call MissionScreen.SelectMissionType 3");
			Run("call MissionScreen.AcceptMission");
			Run("wait 1");
			BoardPassengers();
			Run("wait 2");
			output.WriteLine("stop " + MissionManager.instance.GetCurrentBusStop().name + " " + MissionManager.instance.GetCurrentBusStop().transform.position + " start " + GameData.instance.startBlock.name + " end " + GameData.instance.endBlock.name);
			output.WriteLine(Route());
			Run("goto " + GPS.instance.fastestRoute[1].name);
			Run("wait 2");
			output.WriteLine(Route());
			Run("goto Block_0_2");
			Run("wait 2");
			output.WriteLine(Route());
			Run("goto Block_1_1");
			Run("wait 2");
			output.WriteLine(Route());
		}
	}
}
