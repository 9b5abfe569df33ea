using System;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
using UI.Battleground;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest, IDisposable
{
	private readonly string m_previousPath = Application.persistentDataPath;

	public UiTests()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "UiTests-" + Guid.NewGuid());
	}

	public new void Dispose()
	{
		base.Dispose();
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		Application.persistentDataPath = m_previousPath;
	}

	static void Set(object a_target, string a_field, object a_value)
	{
		for (Type type = a_target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(a_field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field != null)
			{
				field.SetValue(a_target, a_value);
				return;
			}
		}
		throw new MissingFieldException(a_field);
	}

	static SpecificSoundGroup Group(string a_name)
	{
		SpecificSoundGroup group = new SpecificSoundGroup();
		group.m_soundGroup = a_name;
		group.m_soundBank = a_name == "" ? PlatformAudioManager.SoundBank.kNone : PlatformAudioManager.SoundBank.kUI;
		return group;
	}

	/// <summary>A button's sound behaviour as its prefab holds it; groups named "" are silent.</summary>
	static T Sounds<T>(GameObject a_button, string a_down, string a_click, string a_disabledClick) where T : ButtonSoundsBehavior
	{
		a_button.SetActive(false);
		T sounds = a_button.AddComponent<T>();
		sounds.m_onPointerDown = Group(a_down);
		sounds.m_onPointerUp = Group("");
		sounds.m_onClick = Group(a_click);
		sounds.m_onClickWhileDisabled = Group(a_disabledClick);
		sounds.m_onPointerEnter = Group("");
		sounds.m_onPointerExit = Group("");
		a_button.SetActive(true);
		return sounds;
	}

	static MasterAudio AudioScene(out PlaylistController a_playlist)
	{
		MasterAudio audio = new GameObject("MasterAudio", typeof(MasterAudio)).GetComponent<MasterAudio>();
		a_playlist = new GameObject("PlaylistController", typeof(PlaylistController)).GetComponent<PlaylistController>();
		new GameObject("AudioManager", typeof(AudioManager));
		return audio;
	}

	static void Press<T>(GameObject a_target, ExecuteEvents.EventFunction<T> a_event) where T : IEventSystemHandler
	{
		ExecuteEvents.Execute(a_target, new PointerEventData(EventSystem.current), a_event);
	}

	[Fact]
	public void ButtonGridAndStealthSoundsAndScenePlaylistsReachTheAudioPlugin()
	{
		PlaylistController playlist;
		MasterAudio audio = AudioScene(out playlist);
		GameObject button = new GameObject("Button", typeof(Button));
		Sounds<ButtonSoundsBehavior>(button, "UI_Down", "UI_Click", "UI_Denied");
		GameObject card = new GameObject("Card");
		Sounds<GridEntrySounds>(card, "", "Grid_Click", "");
		GameObject stealth = new GameObject("Stealth");
		StealthButtonSounds stealthSounds = Sounds<StealthButtonSounds>(stealth, "Stealth_Down", "", "");
		Set(stealthSounds, "m_noConsumables", Group("Stealth_None"));
		CrossfadeToPlaylist music = new GameObject("Music").AddComponent<CrossfadeToPlaylist>();
		Set(music, "m_playlists", new[] { "MainDeck" });
		Set(music, "m_delaySeconds", 0.5f);
		Frames(10);
		Assert.NotNull(audio.transform.Find("UI_Denied"));
		Assert.Equal("", playlist.CurrentPlaylistName);

		Press(button, ExecuteEvents.pointerDownHandler);
		Press(button, ExecuteEvents.pointerClickHandler);
		button.GetComponent<Button>().interactable = false;
		Press(button, ExecuteEvents.pointerClickHandler);
		Press(card, ExecuteEvents.pointerClickHandler);
		Press(stealth, ExecuteEvents.pointerDownHandler);
		PersistManager.Instance().GetPlayerData().m_nStealthFields = 2;
		Press(stealth, ExecuteEvents.pointerDownHandler);
		Assert.Equal(new[] { "UI_Down", "UI_Click", "UI_Denied", "Grid_Click", "Stealth_None", "Stealth_Down" }, audio.PlayedSounds);

		Frames(30);
		Assert.Equal("MainDeck", playlist.CurrentPlaylistName);
		Assert.True(playlist.PlaylistIsPlaying);
	}

	[Fact]
	public void FadeSlideShakeTweenSpinAndScaleHelpersAnimateOverFrames()
	{
		GameObject faded = new GameObject("Faded", typeof(Image));
		faded.SetActive(false);
		FadeIn fade = faded.AddComponent<FadeIn>();
		fade.Duration = 0.5f;
		fade.Delay = 0.2f;
		SlideIn slide = faded.AddComponent<SlideIn>();
		slide.Offset = new Vector3(100, 0, 0);
		slide.Duration = 0.5f;
		faded.SetActive(true);
		ObjectXYShake shake = new GameObject("Camera").AddComponent<ObjectXYShake>();
		RectTransformTween tween = new GameObject("Popup").AddComponent<RectTransformTween>();
		tween.m_TweenTime = 0.5f;
		RotationVelocity spin = new GameObject("Wheel").AddComponent<RotationVelocity>();
		spin.m_fZ = 90;
		ScaleHelper scale = new GameObject("Loot").AddComponent<ScaleHelper>();
		Frames(1);
		int shakesEnded = 0;
		shake.ShakeEnd += a_object => shakesEnded++;
		shake.AddShake(5, 3, 0.2f);
		scale.Scale(Vector3.one, new Vector3(3, 3, 3), 0.5f);
		Assert.Equal(0f, faded.GetComponent<Image>().color.a);
		Assert.Equal(100f, faded.transform.localPosition.x);

		Frames(6);
		Vector3 shaken = shake.transform.localPosition;
		Assert.Equal(1f, shaken.x * shaken.x / 25 + shaken.y * shaken.y / 9, 3);
		Assert.InRange(scale.transform.localScale.x, 1.01f, 2.99f);
		Assert.InRange(tween.transform.localPosition.y, 1f, 99f);

		Frames(60);
		Assert.Equal(1f, faded.GetComponent<Image>().color.a);
		Assert.Equal(0f, faded.transform.localPosition.x);
		Assert.Equal(Vector3.zero, shake.transform.localPosition);
		Assert.Equal(1, shakesEnded);
		Assert.Equal(new Vector3(3, 3, 3), scale.transform.localScale);
		Assert.False(scale.enabled);
		Assert.True(tween == null);
		Assert.InRange(spin.transform.localEulerAngles.z, 90f, 120f);
	}

	/// <summary>The star map's button dock as the scene holds it, with one button inside.</summary>
	static RolloutButtonUI Dock(out RolloutButton a_button, out GameObject a_buttonAlert)
	{
		GameObject dock = new GameObject("ButtonDock");
		dock.SetActive(false);
		RolloutButtonUI ui = dock.AddComponent<RolloutButtonUI>();
		GameObject arrow = new GameObject("Arrow", typeof(Image));
		arrow.transform.SetParent(dock.transform, false);
		GameObject alert = new GameObject("Alert");
		alert.transform.SetParent(dock.transform, false);
		a_button = new GameObject("QuestButton").AddComponent<RolloutButton>();
		a_buttonAlert = new GameObject("QuestAlert");
		a_buttonAlert.SetActive(false);
		Set(a_button, "m_alert", a_buttonAlert);
		Set(ui, "m_rolloutButtons", new System.Collections.Generic.List<RolloutButton> { a_button });
		Set(ui, "m_rolledInPosition", new Vector2(0, -100));
		Set(ui, "m_rolledOutPosition", new Vector2(0, 50));
		Set(ui, "m_rollTime", 0.25f);
		Set(ui, "m_rollInTime", 1f);
		Set(ui, "m_moveHelper", dock.AddComponent<MoveHelper>());
		Set(ui, "m_alert", alert);
		Set(ui, "m_button", new GameObject("DockButton", typeof(Button)).GetComponent<Button>());
		Set(ui, "m_autoRollinSound", Group("Dock_RollIn"));
		Set(ui, "m_arrowImage", arrow.GetComponent<Image>());
		dock.SetActive(true);
		return ui;
	}

	[Fact]
	public void StarMapDockRollsOutAndBackInAndComesBackAfterDisable()
	{
		RolloutButton button;
		GameObject buttonAlert;
		RolloutButtonUI dock = Dock(out button, out buttonAlert);
		Frames(1);

		dock.Show();
		Frames(20);
		Assert.Equal(50f, dock.transform.position.y, 3);
		Assert.Equal(-1f, dock.transform.Find("Arrow").localScale.y);
		Frames(60);
		Assert.Equal(-100f, dock.transform.position.y, 3);
		Assert.Equal(1f, dock.transform.Find("Arrow").localScale.y);

		dock.Disable();
		dock.OnRolloutButtonClicked();
		Frames(20);
		Assert.Equal(-100f, dock.transform.position.y, 3);
		Assert.False(dock.GetComponent<RolloutButtonUI>().transform.Find("Alert").gameObject.activeSelf);

		buttonAlert.SetActive(true);
		dock.Enable();
		Assert.True(dock.transform.Find("Alert").gameObject.activeSelf);
		dock.OnRolloutButtonClicked();
		Frames(20);
		Assert.Equal(50f, dock.transform.position.y, 3);

		dock.Show();
		ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Frames(80);
		Assert.Equal(50f, dock.transform.position.y, 3);
	}

	[Fact]
	public void HighQualityOutlineSpreadsSixteenCopiesEvenlyAroundTheEllipse()
	{
		GameObject label = new GameObject("Label", typeof(Text));
		StrongOutline outline = label.AddComponent<StrongOutline>();
		outline.quality = StrongOutline.OutlineQualityChoices.High;
		outline.effectDistance = new Vector2(2, 2);
		System.Collections.Generic.List<UIVertex> verts = new System.Collections.Generic.List<UIVertex> { UIVertex.simpleVert };

		outline.ModifyVertices(verts);

		Assert.Equal(17, verts.Count);
		Vector3 last = verts[15].position;
		Assert.Equal(2 * Mathf.Cos(337.5f * Mathf.Deg2Rad), last.x, 3);
		Assert.Equal(2 * Mathf.Sin(337.5f * Mathf.Deg2Rad), last.y, 3);
	}

	[Fact]
	public void ScrollListIgnoresTheWholeDragWhileAnInfoPopupIsUp()
	{
		GameObject popup = new GameObject("Popup");
		GameObject manager = new GameObject("InfoPopupManager");
		manager.SetActive(false);
		Set(manager.AddComponent<UI.InfoPopups.InfoPopupManager>(), "m_popup", popup);
		manager.SetActive(true);
		GameObject list = new GameObject("List");
		list.SetActive(false);
		ScrollRect scroll = (ScrollRect)list.AddComponent(Type.GetType("BlockingScrollRect, Assembly-CSharp"));
		scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
		list.SetActive(true);
		PointerEventData drag = new PointerEventData(EventSystem.current);
		drag.delta = new Vector2(0, 30);

		ExecuteEvents.Execute(list, drag, ExecuteEvents.beginDragHandler);
		popup.SetActive(false);
		ExecuteEvents.Execute(list, drag, ExecuteEvents.dragHandler);
		Assert.Equal(0f, scroll.content.anchoredPosition.y);

		ExecuteEvents.Execute(list, drag, ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(list, drag, ExecuteEvents.dragHandler);
		Assert.Equal(30f, scroll.content.anchoredPosition.y);
	}
}
