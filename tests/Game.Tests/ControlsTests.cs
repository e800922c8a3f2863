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

				EngineHost.RunSeconds(301);
				Assert.StartsWith("8", bar.txtStamina.text);
				// On the server too.
				game.Call("MenuControl.RefreshPlayerData");
				Assert.StartsWith("8", bar.txtStamina.text);

				// Away for ten cycles: stamina stops at the maximum, and the PvP countdown is the rest of the next cycle.
				PlayerData player = PlayerData._current;
				player.stamina = player.staminaMax - 1;
				player.lastStaminaRegen = 3000;
				player.GetStaminaCooldown();
				Assert.Equal(player.staminaMax, player.stamina);
				player.staminaPvp = player.staminaPvpMax - 2;
				player.lastStaminaPvpRegen = 2000;
				Assert.Equal(1600 - Mathf.FloorToInt(Time.time - player.lastGetData), player.GetStaminaPvpCooldown());
			}
		}
	}
}
