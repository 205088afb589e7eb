/*
 * A level picker overlay that fades its own images, texts and buttons in and out together.
 * HidePanel sets _closed and ShowPanel resets it. While it is set, repeated hides, clicks and
 * level loads during or after closing do nothing.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionPanel : MonoBehaviour {
	public Text LevelTitleText;
	public List<Image> Images;
	public List<Text> Texts;

	public List<LevelSelectionButton> LevelSelectionButtons;

	public GameObject Panel;

	private bool _closed = false;

	public void ShowPanel() {
		LevelTitleText.font = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage];
		LevelTitleText.text = string.Empty;
		_closed = false;
		Images.ForEach(image => {
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
		});
		Texts.ForEach (text => {
			text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
		});

		// This defaults to 0 when no level has been beaten, so outside trailer mode every button
		// with a positive LevelId starts disabled.
		int newestBeatedLevel = PlayerPrefs.GetInt("LevelBeated", 0);
		Images.ForEach(image => {
			image.DOFade(1.0f, 0.5f).SetEase(Ease.InSine);
		});
		Texts.ForEach(text => {
			text.DOFade(1.0f, 0.5f).SetEase(Ease.InSine);
		});
		LevelSelectionButtons.ForEach(b => {
			b.FadeInButton(newestBeatedLevel);
		});

		Panel.SetActive(true);
	}

	public void HidePanel() {

		if (_closed) {
			return;
		}

		_closed = true;

		Images.ForEach(image => {
			image.DOFade(0, 0.5f).SetEase(Ease.OutSine);
		});
		Texts.ForEach(text => {
			// The panel is deactivated when a text fade-out completes rather than when the images
			// finish; both fades last half a second.
			text.DOFade(0, 0.5f).SetEase(Ease.OutSine).OnComplete(() => Panel.SetActive(false));
		});
		LevelSelectionButtons.ForEach(b => {
			b.FadeOutButton();
		});
	}

	public void OnLevelSelectionButtonClickedOnce(LevelSelectionButton button) {
		if (_closed) {
			return;
		}

		// Unmarking every button first keeps at most one marked.
		LevelSelectionButtons.ForEach (b => {
			b.ButtonUnclicked ();
		});
		button.ButtonClickOnce ();

		if (!GameplayManager.Instance.TrailerMode) {
			
			// The key is built from the id, so LevelId 12 reads "level_cover_word_12".
			LevelTitleText.text = AutoLocalization.LocalizationData.Entity.GetLocalizedText ("level_cover_word_" + button.LevelId);
		}
	}

	public void GoToLevel(int levelId) {
		if (_closed) {
			return;
		}

		if (GameplayManager.Instance.CurrentGameLevel.LevelFinished) {
			return;
		}
		// A finished level is left alone. Otherwise it is quit and the game title cleared before
		// the panel hides and the chosen level starts.
		GameplayManager.Instance.CurrentGameLevel.QuitLevel ();
		GameplayManager.Instance.GameTitleText.text = string.Empty;

		HidePanel ();
		StartCoroutine(GameplayManager.Instance.GoToSpecificLevel (0, levelId, 0.3f, false));
	}
}
