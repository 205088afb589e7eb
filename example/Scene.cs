/*
 * Builds the whole scene between Engine.BeginLoad and EndLoad. The camera comes first so the
 * GameplayManager's screen effects can be added to it. The hand-built parts (clip prefabs, level
 * menu, level selection) are assigned before Fill(gm), because Fill only touches fields that are
 * still null. Fill gives every other engine-type field a placeholder child or blank asset. Panels
 * then start hidden. Level and clip prefabs are made once and handed to Engine.Prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using PostProcess;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene as the engine would load it: every object the scripts look up or are
/// handed, wired together, with blank fonts, sprites and sounds.
/// </summary>
public static class Scene
{
    public static void Load()
    {
        Engine.BeginLoad();
        // A fresh start of the app: the store connection is made anew.
        Purchaser.m_StoreController = null;
        Purchaser.m_StoreExtensionProvider = null;

        var camera = Add<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = GameConstant.CameraOriginalPosition;

        var gm = Add<GameplayManager>("GameplayManager");
        gm.CameraBlinkEffect = camera.gameObject.AddComponent<BlinkEffect>();
        gm.FearTvEffect = camera.gameObject.AddComponent<CameraFilterPack_Noise_TV>();
        gm.CameraDisgustingEffect = camera.gameObject.AddComponent<CameraFilterPack_FX_Glitch1>();
        gm.CameraPaperEffect = camera.gameObject.AddComponent<CameraFilterPack_Drawing_Paper>();
        gm.CameraFilterPack_Glow_GlowEffect = camera.gameObject.AddComponent<CameraFilterPack_Glow_Glow>();
        // These are set before Fill(gm), so Fill leaves them as built here.
        gm.ClipControl = Clips();
        gm.LevelMenu = Menu();
        gm.LevelSelectionPanel = Selection();
        gm.LanguageSettingPanel = Add<LanguagePanel>("LanguagePanel");
        gm.IAPPanel = Add<IAPPanel>("IAPPanel");
        gm.IAPPanel_China_Android = Add<IAPPanel_China_Android>("IAPPanel_China_Android");
        gm.SocialPanel = Add<SocialPanel>("SocialPanel");
        gm.RateGamePanel = Add<RateGamePanel>("RateGamePanel");
        // Fill runs first so the named texts exist. AddRange then appends them after the
        // placeholder that Fill put in each list.
        gm.PopupPanel = Fill(Add<PopUpPanel>("PopUp"));
        gm.CreditsPanel = Fill(Add<CreditsPanel>("Credits"));
        gm.CreditsPanel.Texts.AddRange(new[] { gm.CreditsPanel.GameTitleText, gm.CreditsPanel.SpecialThanksText });
        gm.CreditsPanel.Images.Add(gm.CreditsPanel.SocialMediaImage);
        // One level prefab is made per id, in story order, so there are 15 of them.
        gm.GameLevelPrefabs = GameConstant.LevelIdMap.Select(Level).ToList();
        Fill(gm);
        // Fill makes graphics transparent, so the two launch images are set back to opaque white
        // here.
        gm.LaunchPanelImage.color = gm.LaunchPanelImage2.color = Color.white;
        // The chained assignment sets false on all three screenshot controls. Both the button and
        // the tap still call SocialShareScreenShoot.
        gm.ScreenshootButton.interactable = gm.ScreenshootQuickTap.enabled = gm.ScreenshootQuickTouch.enabled = false;
        gm.ScreenshootButton.onClick.AddListener(gm.SocialShareScreenShoot);
        gm.ScreenshootQuickTap.onTap.AddListener(gm.SocialShareScreenShoot);
        // Every panel except the ones the game opens on starts inactive.
        foreach (var hidden in new[] { gm.LanguageSettingPanel.gameObject, gm.IAPPanel.gameObject, gm.IAPPanel_China_Android.gameObject,
            gm.SocialPanel.gameObject, gm.RateGamePanel.gameObject, gm.CreditsPanel.Panel, gm.PlayTestVersionPanel, gm.VoiceoverPanel,
            gm.AskBackToMenuButton, gm.BackToMenuPanel, gm.ScreenshootSpritePanelGameObject, gm.ScreenshootTitleText.gameObject, gm.ScreenshootTitleBg.gameObject })
        {
            hidden.SetActive(false);
        }

        var audio = Add<AudioManager>("AudioManager");
        // PlaySoundEffect plays through this AudioSource, so it must be set before any sound.
        audio.AudioSource = audio.gameObject.AddComponent<AudioSource>();
        Add<Purchaser>("Purchaser");
        Add<AngerLogic>("AngerLogic");
        Add<NSOnlyObject>("NSOnlyObject");
        // The "fur" and "trigger" commands find these two objects by tag and by name.
        new GameObject("Fur").tag = "Fur";
        new GameObject("MenuTrigger").AddComponent<BoxCollider2D>();
        Engine.EndLoad();
    }

    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives every empty public field of an engine type a placeholder: a child object holding that
    /// component (under the owner's Panel, where it has one), or a blank asset; lists get one.
    /// </summary>
    static T Fill<T>(T owner) where T : Component
    {
        // Only null fields are filled. GameObject fields come first, so a Panel field is in place
        // before the later fields use it as their parent.
        var fields = owner.GetType().GetFields().Where(f => f.GetValue(owner) == null).OrderBy(f => f.FieldType != typeof(GameObject));
        foreach (var f in fields)
        {
            // For a list, its element type decides what placeholder is made.
            var type = f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
            // Game types and types that are not engine objects, such as strings, are left null.
            if (type.Assembly == typeof(GameplayManager).Assembly || !typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                continue;
            }
            // The parent is read per field, so it sees a Panel that was just filled in this same
            // pass.
            var parent = (owner.GetType().GetField("Panel")?.GetValue(owner) as GameObject ?? owner.gameObject).transform;
            object Make(string name)
            {
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    var go = new GameObject(name);
                    go.transform.SetParent(parent);
                    if (type == typeof(GameObject))
                    {
                        return go;
                    }
                    // Pictures and words start transparent; each panel fades its own in.
                    var component = go.AddComponent(type);
                    (component as Graphic)?.color = new Color(1f, 1f, 1f, 0f);
                    (component as SpriteRenderer)?.color = new Color(1f, 1f, 1f, 0f);
                    return component;
                }
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            // A Panel field is named after its owner plus "Panel", so "Credits" gets
            // "CreditsPanel" and Show lists it. Other placeholders take their field's name.
            var name = f.Name == "Panel" ? owner.name + "Panel" : f.Name;
            if (f.FieldType.IsGenericType)
            {
                // A list gets one placeholder, named after the field with "0" added.
                var list = (IList)Activator.CreateInstance(f.FieldType);
                list.Add(Make(name + "0"));
                f.SetValue(owner, list);
            }
            else
            {
                f.SetValue(owner, Make(name));
            }
        }
        return owner;
    }

    static GameLevel Level(int id)
    {
        var level = new GameObject("Level" + id).AddComponent<GameLevel>();
        level.LevelId = id;
        // Only levels 0 and 101 show a hint. Level 101 uses the default one, so
        // GameLevel.StartLevel shows hint 0 for it.
        level.ShouldShowHint = id == 0 || id == 101;
        level.UseDefaultHint = id == 101;
        Engine.Prefab(level.gameObject);
        return level;
    }

    static ClipControl Clips()
    {
        var clips = Add<ClipControl>("ClipControl");
        clips.ClipHeadPrefab = Head<ClipHead>("ClipHead");
        clips.NSLeftHeadPrefab = Head<ClipHead>("NSLeftHead");
        clips.NSRightHeadPrefab = Head<ClipHead>("NSRightHead");
        clips.ShaverPart1Prefab = Head<ShaverLogic>("ShaverPart1");
        clips.ShaverPart1NSPrefab = Head<ShaverLogic>("ShaverPart1NS");
        clips.ShaverPart2Prefab = Head<ShaverPlug>("ShaverPlug");
        clips.ShaverPart2NSPrefab = Head<ShaverPlug>("ShaverPlugNS");
        clips.StressedPumpPrefab = Head<StressPumpParent>("StressedPump");
        clips.StressedPumpNSPrefab = Head<StressPumpParent>("StressedPumpNS");
        return clips;
    }

    // A clip prefab: the clip head (a controller's where its name says NS) with its body, collider,
    // sprite and a pinned tail, and the part that makes it a shaver part or a pump.
    static T Head<T>(string name) where T : Component
    {
        // Every clip prefab's root is a ClipHead, whatever part T adds.
        var head = new GameObject(name).AddComponent<ClipHead>();
        // "NSLeftHead" and "ShaverPart1NS" are NS heads, while "ClipHead" is not.
        head.IsNSClipHead = name.StartsWith("NS") || name.EndsWith("NS");
        head.Rigidbody2D = head.gameObject.AddComponent<Rigidbody2D>();
        head.BoxCollider2D = head.gameObject.AddComponent<BoxCollider2D>();
        head.SpriteRenderer = head.gameObject.AddComponent<SpriteRenderer>();
        head.EffectiveColliders = new List<Collider2D> { head.BoxCollider2D };
        head.FollowTransforms = new List<Transform> { new GameObject(name + "Tail").transform };
        head.FollowTransforms[0].SetParent(head.transform);
        // When T is ClipHead, the head already made is returned rather than a second one.
        var part = head.GetComponent<T>() ?? head.gameObject.AddComponent<T>();
        // A pump is given its own head and an added StressedPump.
        if (part is StressPumpParent pump)
        {
            pump.Cliphead = head;
            pump.StressedPump = head.gameObject.AddComponent<StressedPump>();
        }
        Engine.Prefab(head.gameObject);
        return part;
    }

    static LevelItemMenu Menu()
    {
        var menu = Add<LevelItemMenu>("LevelItemMenu");
        menu.Panel = new GameObject("LevelMenuPanel");
        menu.Panel.transform.SetParent(menu.transform);
        menu.TransitionEffect = new AudioClip { name = "TransitionEffect" };
        // Items are created per level id under the menu panel, so they appear and disappear with
        // it.
        menu.Items = GameConstant.LevelIdMap.Select(id =>
        {
            var item = Add<LevelMenuItem>("LevelMenuItem" + id, menu.Panel.transform);
            item.LevelId = id;
            // The level title is a TextMesh, which the added MeshRenderer draws.
            item.LevelTitle = item.gameObject.AddComponent<TextMesh>();
            item.gameObject.AddComponent<MeshRenderer>();
            item.SpriteImageColorAssigner = item.gameObject.AddComponent<SpriteImageColorAssigner>();
            item.SpriteImageColorAssigner.SpriteRenderer = item.gameObject.AddComponent<SpriteRenderer>();
            item.TopGap = new GameObject("TopGap" + id);
            item.TopGap.transform.SetParent(item.transform);
            return item;
        }).ToList();
        // The menu stays hidden until LevelItemMenu.ShowMenu turns its panel on.
        menu.Panel.SetActive(false);
        return menu;
    }

    static LevelSelectionPanel Selection()
    {
        // Fill runs first so the Panel exists to parent the buttons.
        var selection = Fill(Add<LevelSelectionPanel>("LevelSelection"));
        selection.LevelSelectionButtons = GameConstant.LevelIdMap.Select(id =>
        {
            // The names end in Button, which is what Show lists them by, for example
            // "Level101Button".
            var button = Add<LevelSelectionButton>("Level" + id + "Button", selection.Panel.transform);
            button.LevelId = id;
            button.LevelSelectionPanel = selection;
            button.Button = button.gameObject.AddComponent<Button>();
            button.Button.onClick.AddListener(button.OnButtonClicked);
            return Fill(button);
        }).ToList();
        // The title is appended after the placeholder that Fill created in Texts.
        selection.Texts.Add(selection.LevelTitleText);
        selection.Panel.SetActive(false);
        return selection;
    }
}
