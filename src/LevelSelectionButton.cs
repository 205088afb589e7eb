/*
 * One button of a two-step level picker. The first click goes through LevelSelectionPanel, which
 * clears the other buttons and marks this one with ClickedOnceCover. A second click on the marked
 * button asks the panel to load LevelId.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionButton : MonoBehaviour {
	public LevelSelectionPanel LevelSelectionPanel;
	public List<Image> Images;
	public List<Text> Texts;
	public int LevelId;
	public bool ClickedOnce;
	public GameObject ClickedOnceCover;
	public Button Button;

	public void FadeInButton(int newestBeatedLevel) {
		// Reopening the panel clears any pending first click.
		ClickedOnce = false;
		ClickedOnceCover.SetActive (false);

		Images.ForEach (image => {
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
		});
		Texts.ForEach (text => {
			text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
		});

		Images.ForEach (image => {
			image.DOFade (1.0f, 0.5f).SetEase (Ease.InSine);
		});
		Texts.ForEach (text => {
			text.DOFade (1.0f, 0.5f).SetEase (Ease.InSine);
		});

		// The button is playable only up to the highest beaten level, or always in trailer mode.
		// With 3 beaten, level 3 is enabled and level 4 is not.
		Button.interactable = LevelId <= newestBeatedLevel || GameplayManager.Instance.TrailerMode;
	}

	public void FadeOutButton() {
		ClickedOnceCover.SetActive (false);

		Images.ForEach (image => {
			image.DOFade (0, 0.5f).SetEase (Ease.OutSine);
		});
		Texts.ForEach (text => {
			text.DOFade (0, 0.5f).SetEase (Ease.OutSine);
		});
	}

	public void ButtonUnclicked() {
		ClickedOnceCover.SetActive (false);
		ClickedOnce = false;
	}

	public void ButtonClickOnce() {
		ClickedOnceCover.SetActive (true);
		ClickedOnce = true;
	}

	public void OnButtonClicked() {
		if (ClickedOnce) {
			ClickedOnceCover.SetActive (false);
			LevelSelectionPanel.GoToLevel (LevelId);
		} else {
			LevelSelectionPanel.OnLevelSelectionButtonClickedOnce (this);
		}
	}
}
