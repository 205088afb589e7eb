using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopUpPanel : MonoBehaviour {
	public GameObject Panel;
	public List<Image> PopUpImages;
	public Text MessageText;

	private int _shownCount;

	void Awake() {
		PopUpImages.ForEach(image => {
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
		});
		MessageText.color = new Color (MessageText.color.r, MessageText.color.g, MessageText.color.b, 0);
		MessageText.text = string.Empty;

		Panel.SetActive (false);
	}

	/// <summary>
	/// The message stays fully visible for about 2 seconds: a 0.5 s fade in, then a 0.5 s fade out
	/// starting at 2.5 s.
	/// </summary>
	public void ShowPanel(string message, Action onHide = null) {
		// A message still shown is ended first: its onHide runs, and its fades no longer hide
		// this one.
		MessageText.DOKill (true);
		PopUpImages.ForEach(image => image.DOKill());
		var shown = ++_shownCount;
		Panel.SetActive (true);
		MessageText.font = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage];
		MessageText.text = message;

		PopUpImages.ForEach(image => {
			image.DOFade(1.0f, 0.5f).SetEase(Ease.InSine);
		});
		MessageText.DOFade (1.0f, 0.5f).SetEase (Ease.InSine);
		// onHide runs before the panel deactivates, and only after the text's fade-out, so the
		// text tween drives completion. A message that onHide shows keeps the panel open.
		MessageText.DOFade (0.0f, 0.5f).SetEase (Ease.OutSine).SetDelay (2.5f).OnComplete (() => {
			if (onHide != null) {
				onHide();
			}
			if (shown == _shownCount) {
				Panel.SetActive(false);
			}
		});

		PopUpImages.ForEach(image => {
			image.DOFade(0.0f, 0.5f).SetEase(Ease.OutSine).SetDelay(2.5f);
		});
	}
}
