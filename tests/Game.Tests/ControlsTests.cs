using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ControlsTests
	{
		[Fact]
		public void ClaimingAMailGrantsItsAttachmentAndRemovesIt()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				game.Call("MenuControl.OpenMail");
				MailControl mail = Object.FindObjectOfType<MailControl>();
				MailControl.Mail koko = mail.mails.Single(m => m.code == "KOKO");
				int diamond = PlayerData._current.diamond;

				int row = mail.mails.IndexOf(koko) + 1;
				mail.container.transform.GetChild(row).GetChild(3).GetComponent<Button>().onClick.Invoke();
				Host.Boot.Idle();

				Assert.Equal(diamond + koko.amount, PlayerData._current.diamond);
				Assert.DoesNotContain(mail.mails, m => m.mailid == koko.mailid);
				Assert.DoesNotContain(game.Server.State.Accounts[PlayerData._current.userid].mails, m => m.id == koko.mailid);
				Assert.True(MenuControl._current.pnlGotItem.activeSelf);
			}
		}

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
				// The server's stamina came back in the same time.
				game.Call("MenuControl.RefreshPlayerData");
				Assert.StartsWith("8", bar.txtStamina.text);
			}
		}
	}
}
