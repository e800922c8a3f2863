using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ControlsTests
	{
		[Fact]
		public void TheCurrencyBarCountsStaminaBackUp()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				GameServer.Account account = game.Server.State.Accounts[PlayerData._current.userid];
				account.stamina = 7;
				game.Call("MenuControl.RefreshPlayerData");
				CurrencyBarControl bar = Object.FindObjectOfType<CurrencyBarControl>();
				Assert.StartsWith("7", bar.txtStamina.text);

				// One point comes back within 301 s of game time, and the server's count agrees
				// after a refresh.
				EngineHost.RunSeconds(301);
				Assert.StartsWith("8", bar.txtStamina.text);
				// On the server too.
				game.Call("MenuControl.RefreshPlayerData");
				Assert.StartsWith("8", bar.txtStamina.text);
			}
		}
	}
}
