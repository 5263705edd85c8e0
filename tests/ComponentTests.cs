using System.IO;
using System.Linq;
using FruitSlots._SRC;
using Host;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Settings;
using SolreTec.Common.SystemSrc.CommonScenes.ScreenSettings;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile.Notify;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ComponentTests : EngineTest
	{
		/// <summary>
		/// The second FirstSaveFileFromPrefs must not overwrite the file, so width stays 800 rather
		/// than 640. Height 2400 matches the stub Screen's starting height, as no height key was
		/// set, and music key 1 reads as true. A file that no longer parses must give null.
		/// </summary>
		[Fact]
		public void ScreenSettingsSaveOnceFromPrefsThenLoadAndApply()
		{
			Assert.Null(ScreenSelectorSettings.LoadFile());
			PlayerPrefs.SetInt(ScreenSelectorSettings.KeyWidth, 800);
			PlayerPrefs.SetInt(ScreenSelectorSettings.KeyMusic, 1);
			ScreenSelectorSettings.FirstSaveFileFromPrefs();
			PlayerPrefs.SetInt(ScreenSelectorSettings.KeyWidth, 640);
			ScreenSelectorSettings.FirstSaveFileFromPrefs();

			var settings = ScreenSelectorSettings.LoadFile();
			Assert.Equal(800, settings.Width);
			Assert.Equal(2400, settings.Height);
			Assert.True(settings.Music);

			settings.Height = 600;
			settings.Quality = 2;
			settings.SaveFile();
			ScreenSelectorSettings.LoadFile().ApplySettings();
			Assert.Equal((800, 600), (Screen.width, Screen.height));
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.True(GlobalModel.GetBool("BgSoundEnable"));

			File.WriteAllText(ScreenSelectorSettings.PathToScreenFile, "{ broken");
			Assert.Null(ScreenSelectorSettings.LoadFile());
		}

		/// <summary>
		/// Touch must find the object by name, report a hit and raise OnClickEvent exactly once.
		/// </summary>
		[Fact]
		public void TouchRaisesTheClickEvent()
		{
			new GameObject("Background").AddComponent<ClickEventInvoker>();
			int clicks = 0;
			Model.EventManager.Bind("OnClickEvent", () => clicks++);

			Assert.True(HostInput.Touch("Background"));
			Assert.Equal(1, clicks);
		}

		/// <summary>
		/// The model is replaced after the reset, so the mute read by the second button must come
		/// from state kept outside the model; each button gets one 0.02 s frame before it is read.
		/// </summary>
		[Fact]
		public void VolumeButtonKeepsTheMuteAcrossRestarts()
		{
			new GameObject("Volume").AddComponent<MobileVolumeButton>();
			EngineHost.Frame(0.02f);
			Assert.False(GlobalModel.GetBool("MuteBgSound"));
			HostInput.Touch("Volume");
			Assert.True(GlobalModel.GetBool("MuteBgSound"));

			EngineHost.Reset();
			GlobalModel.Current = new SimpleModel();
			new GameObject("Volume").AddComponent<MobileVolumeButton>();
			EngineHost.Frame(0.02f);
			Assert.True(GlobalModel.GetBool("MuteBgSound"));
			HostInput.Touch("Volume");
			Assert.False(GlobalModel.GetBool("MuteBgSound"));
		}

		/// <summary>
		/// Positions start at 0, 100, 200, 300 and 400. With only tooltips 1 and 4 shown they keep
		/// 100 and 400; with only tooltip 4 shown it moves to 200, so the slots come from how many
		/// are shown.
		/// </summary>
		[Fact]
		public void WinTooltipsTakeTheSlotsTheirCountGives()
		{
			var panel = new GameObject("Tooltips");
			panel.SetActive(false);
			var tooltips = Enumerable.Range(0, 5).Select(i => Scenes.Child(panel, $"Tooltip{i}").AddComponent<TooltipController>()).ToArray();
			for (int i = 0; i < 5; i++)
				tooltips[i].rectTransform.anchoredPosition = new Vector2(0, i * 100);
			var manager = Scenes.Set(panel.AddComponent<WinTooltipsManager>(), ("betTooltips", tooltips));
			panel.SetActive(true);

			foreach (var i in new[] { 0, 2, 3 })
				tooltips[i].gameObject.SetActive(false);
			manager.UpdateTooltips();
			Assert.Equal((100f, 400f), (tooltips[1].rectTransform.anchoredPosition.y, tooltips[4].rectTransform.anchoredPosition.y));

			tooltips[1].gameObject.SetActive(false);
			manager.UpdateTooltips();
			Assert.Equal(200f, tooltips[4].rectTransform.anchoredPosition.y);
		}

		[Fact]
		public void JackpotsBarShowsThePlaceholderWithoutJackpots()
		{
			SceneManager.LoadScene(Scenes.Game);
			Frames(0.3f);
			Assert.True(Visible("JackpotEmpty"));
			Assert.False(Visible("JackpotBar"));
		}

		/// <summary>
		/// Codes 7 and -1 fall outside the three sprites and land on the last and the first, so the
		/// background index is clamped; the extra argument must not change the text.
		/// </summary>
		[Fact]
		public void NoticeClampsItsBackgroundToTheSprites()
		{
			var notice = new GameObject("Notice");
			notice.SetActive(false);
			var sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
			var back = notice.AddComponent<Image>();
			var text = new GameObject("NoticeText").AddComponent<TMP_Text>();
			var animator = notice.AddComponent<Animator>();
			Scenes.Set(notice.AddComponent<MessageNotify>(), ("_anim", animator), ("_back", back), ("_textField", text), ("_sprites", sprites));
			notice.SetActive(true);
			EngineHost.Frame(0.02f);

			Model.EventManager.Invoke("OnMessageNotify", 7, "Cash in: 5.00", "extra");
			Assert.Same(sprites[2], back.sprite);
			Assert.Equal("Cash in: 5.00", text.text);
			Assert.Equal("Show", animator.LastTrigger);
			Model.EventManager.Invoke("OnMessageNotify", -1, "Cash out: 1.00");
			Assert.Same(sprites[0], back.sprite);

		}
	}
}
