/*
 * Drives one level tile: a TextMesh title whose alpha marks it locked or unlocked, over a sprite
 * themed through SpriteImageColorAssigner. Init and Refresh choose the title text. Level 102 is
 * hidden as "?????" until it has been reached, and level 305 shows an alternate localized word
 * once reached. Both methods then size the title and set the current language's font. The unlock
 * methods fade or snap the title visible.
 */
using DG.Tweening;
using UnityEngine;

public class LevelMenuItem : MonoBehaviour {
	public int LevelId;
	public SpriteImageColorAssigner SpriteImageColorAssigner;
	public GameObject TopGap;

	public TextMesh LevelTitle;
	/// <summary>
	/// Refresh reads this to pick a title alpha of 1 or 0, and UnlockItem uses it to skip a
	/// repeated fade.
	/// </summary>
	public bool Unlocked;

	public void Init(int newestPlayedLevel)
	{
		// special case for level 102
		if (LevelId == 102 && newestPlayedLevel < 102) {
			LevelTitle.text = "?????";
			SpriteImageColorAssigner.ThemeColor = GameConstant.GetLevelNameById (LevelId);
			SpriteImageColorAssigner.AssignColor ();
		} else if (LevelId == 305 && newestPlayedLevel >= 305) {
			LevelTitle.text = AutoLocalization.LocalizationData.Entity.GetLocalizedText ("level_cover_word_305_real");
			SpriteImageColorAssigner.ThemeColor = GameLevel.GameLevelType.Anger;
			SpriteImageColorAssigner.AssignColor ();
		} else {
			LevelTitle.text = GameConstant.GetLevelCoverWord (LevelId);
			SpriteImageColorAssigner.ThemeColor = GameConstant.GetLevelNameById (LevelId);
			SpriteImageColorAssigner.AssignColor ();
		}

		// The title shrinks one point per character beyond seven, within 30 to 50. "?????" gives
		// 52, clamped to 50, and a 17-character title gives 40.
		LevelTitle.fontSize = Mathf.Clamp (50 - (LevelTitle.text.Length - 7), 30, 50);

		LevelTitle.color = new Color (LevelTitle.color.r, LevelTitle.color.g, LevelTitle.color.b, 0);

		LevelTitle.font = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage];
		MeshRenderer renderer = LevelTitle.GetComponentInChildren<MeshRenderer> ();
		// The renderer needs the new font's material as well, or it keeps drawing with the old
		// font's texture.
		renderer.material = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage].material;
	}

	public void ChangeItem(int levelId) {
		LevelId = levelId;
		LevelTitle.text = GameConstant.GetLevelCoverWord (LevelId);

		LevelTitle.font = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage];
		MeshRenderer renderer = LevelTitle.GetComponentInChildren<MeshRenderer> ();
		renderer.material = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage].material;

		SpriteImageColorAssigner.ThemeColor = GameConstant.GetLevelNameById (LevelId);
		SpriteImageColorAssigner.AssignColor ();
	}

	public void SpecialChangeItem(string levelWord, Sprite emojiSprite, Color coverColor) {
		// The sprite fades out over half a second, and only then are the new color and word
		// applied, so the sprite reappears at once with coverColor's alpha.
		SpriteImageColorAssigner.SpriteRenderer.DOFade(0.0f, 0.5f).SetEase(Ease.OutSine).OnComplete(() => {
			SpriteImageColorAssigner.SpriteRenderer.color = coverColor;
			LevelTitle.text = levelWord;
		});
	}

	public void Refresh() {
		if (Unlocked) {
			LevelTitle.color = new Color (LevelTitle.color.r, LevelTitle.color.g, LevelTitle.color.b, 1.0f);
		} else {
			LevelTitle.color = new Color (LevelTitle.color.r, LevelTitle.color.g, LevelTitle.color.b, 0.0f);
		}

		// Same title rules as Init, but the newest played level is read from the
		// "NewestLevelPlayed" preference, and the theme color is not reassigned.
		LevelTitle.text = GameConstant.GetLevelCoverWord (LevelId);
		if (LevelId == 305 && PlayerPrefs.GetInt("NewestLevelPlayed") >= 305) {
			LevelTitle.text = AutoLocalization.LocalizationData.Entity.GetLocalizedText ("level_cover_word_305_real");
		} else if (LevelId == 102 && PlayerPrefs.GetInt("NewestLevelPlayed") < 102) {
			LevelTitle.text = "?????";
		}
		LevelTitle.fontSize = Mathf.Clamp (50 - (LevelTitle.text.Length - 7), 30, 50);

		LevelTitle.font = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage];
		MeshRenderer renderer = LevelTitle.GetComponentInChildren<MeshRenderer> ();
		renderer.material = GameplayManager.Instance.LanguageFontMap [AutoLocalization.LocalizationData.Entity.CurrentLanguage].material;
	}

	public void UnlockItem() {
		if (Unlocked) {
			return;
		}

		// Alpha reaches 1 over two seconds. Unlocked is set at once, so a repeat call during the
		// fade returns early.
		DOTween.To(() => LevelTitle.color,
			x => LevelTitle.color = x,
			new Color(LevelTitle.color.r, LevelTitle.color.g, LevelTitle.color.b, 1.0f),
			2.0f).SetEase(Ease.InSine);
		
		Unlocked = true;
	}

	public void UnlockItemInstant() {
		LevelTitle.color = new Color (LevelTitle.color.r, LevelTitle.color.g, LevelTitle.color.b, 1.0f);
		Unlocked = true;
	}

	public void LockItemInstant() {
		LevelTitle.color = new Color (LevelTitle.color.r, LevelTitle.color.g, LevelTitle.color.b, 0.0f);
		Unlocked = false;
	}

	/// <summary>
	/// Any 2D trigger entering the tile plays a light vibration and the menu's transition sound.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		GameplayManager.Instance.VibrateDeviceLight();
		AudioManager.Instance.PlaySoundEffect(GameplayManager.Instance.LevelMenu.TransitionEffect, 1f);
	}
}
