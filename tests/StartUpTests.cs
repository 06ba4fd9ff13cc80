/*
 * Starts the game from seeded saved values and checks that the account and top bar read them back,
 * that a launch with nothing saved has zero money, gold and fuel, and that money keeps its form
 * under another culture.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartUpTests : GameTest
	{
		[Fact]
		public void J1_StartUpLoadsTheSavedAccountAndShowsTheTopBar()
		{
			Start(("SoftCurrency", 1234), ("HardCurrency", 56), ("PlayerLevel", 3), ("licenseType", 1), ("TutorialCompleted", 1));
			string screen = Run("show");
			Assert.Contains("TopBar/SoftCurrency: 1.234", screen);
			Assert.Contains("TopBar/HardCurrency: 56", screen);
			// License type 1 has to show as ClassB.
			Assert.Contains("ClassB", screen);
			Assert.Equal(3, Account.instance.PlayerLevel);
		}

		[Fact]
		public void AFirstLaunchStartsWithNoMoneyGoldOrFuel()
		{
			Start();
			Assert.Equal(new[] { 0, 0, 0 }, new[] { Account.instance.SoftCurrency, Account.instance.HardCurrency, Account.instance.Fuel });
		}

		[Fact]
		public void MoneyReadsTheSameOnADeviceWithAnotherCurrency()
		{
			Start(("SoftCurrency", 1234), ("TutorialCompleted", 1));
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // "1.234,00 €"
			Run("call TopBar.UpdateTopBar");
			Assert.Equal("1.234", TopBar.instance.SoftCurrency.text);
		}
	}
}
