/*
 * Tests single mobile UI components on bare game objects without a server: the notch height
 * setters, the pin eye toggle, the screen-awake controller and the update button. Components are
 * added to inactive objects and their private fields are filled through Scenes.Set before
 * activation, so the values are in place when Unity first runs their setup.
 */
using Host;
using SolreTec.RocketGameMobile._SRC.MobileSystem;
using SolreTec.RocketGameMobile.Lobby;
using SolreTec.RocketGameMobile.MobileSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ScreenTests : EngineTest
	{
		[Fact]
		public void NotchSettersSizeTheStripAboveTheSafeArea()
		{
			// A 2400-pixel screen with a 2300-pixel safe area starting at the bottom leaves a
			// 100-pixel top strip.
			Screen.height = 2400;
			Screen.safeArea = new Rect(0, 0, 1080, 2300);
			var top = new GameObject("Top");
			top.SetActive(false);
			Scenes.Set(top.AddComponent<NotchHeightSetterLayoutElement>(), ("_additionalHeight", 20f));
			Scenes.Set(top.AddComponent<NotchHeightSetterRect>(), ("_heightMultiplier", 2f));
			top.SetActive(true);
			EngineHost.Frame(0.02f);

			// Layout element: 100 + 20 extra = 120; rect: 100 × 2 = 200.
			Assert.Equal(120f, top.GetComponent<LayoutElement>().minHeight);
			Assert.Equal(200f, ((RectTransform)top.transform).sizeDelta.y);
		}

		[Fact]
		public void EyeButtonHidesAndShowsThePin()
		{
			var panel = new GameObject("PinPanel");
			panel.SetActive(false);
			var eye = new GameObject("Eye").AddComponent<Button>();
			var pin = new GameObject("Pin");
			var hidden = new GameObject("PinHidden");
			Scenes.Set(panel.AddComponent<MobilePinCodeHideBtn>(), ("_playBtn", eye), ("_pinGo", pin), ("_hideGo", hidden));
			panel.SetActive(true);
			EngineHost.Frame(0.02f);
			Assert.True(pin.activeSelf && !hidden.activeSelf);

			// Each click flips between the visible pin and the hidden placeholder.
			eye.onClick.Invoke();
			Assert.True(!pin.activeSelf && hidden.activeSelf);
			eye.onClick.Invoke();
			Assert.True(pin.activeSelf && !hidden.activeSelf);
		}

		[Fact]
		public void ScreenStaysAwakeUntilQuit()
		{
			new GameObject("Launcher").AddComponent<MobileScreenAwakeController>();
			EngineHost.Frame(0.02f);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

			Application.Quit();
			// Quitting gives the sleep timeout back to the system setting.
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
		}

		[Fact]
		public void UpdateButtonOpensTheStorePage()
		{
			var button = new GameObject("UpdateButton");
			button.AddComponent<MobileUpdateButton>();
			EngineHost.Frame(0.02f);

			// The Button comes with MobileUpdateButton; the test never adds one itself.
			button.GetComponent<Button>().onClick.Invoke();
			Assert.Equal("https://update.example/", EngineHost.LastOpenedUrl);
		}
	}
}
