// Stand-ins for the analytics service, the haptics plug-in (NiceVibrations), the share sheet
// (NativePlugins), the rating prompt (PaperPlaneTools), the touch plug-in (EasyTouch), the
// device-region plug-in (PreciseLocale) and the camera effects, which need a renderer.
// Each prints what the device would do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            // Only prints and always answers Ok; Unity's analytics sends the event and can answer
            // other results, such as when the service is not initialized.
            Console.WriteLine("analytics: " + customEventName + " " + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type) => Console.WriteLine("haptic: " + type);
        public static bool Android() => Application.platform == RuntimePlatform.Android;
        public static int AndroidSDKVersion() => -1;

        /// <summary>
        /// Does nothing here; the plug-in prepares the iOS haptic generators.
        /// </summary>
        public static void iOSInitializeHaptics()
        {
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eShareOptions
    {
        MESSAGE,
        MAIL,
        FB,
        TWITTER,
        WHATSAPP
    }

    public enum eShareResult
    {
        CLOSED
    }

    public delegate void SharingCompletion(eShareResult result);

    public class ShareSheet
    {
        public string Text;
        public eShareOptions[] ExcludedShareOptions;
        internal Texture2D Image;

        public void AttachImage(Texture2D texture) => Image = texture;
    }

    public static class NPBinding
    {
        public static UI UI { get; } = new UI();
        public static Sharing Sharing { get; } = new Sharing();
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class Sharing
    {
        // The sheet is closed by the player on the next frame.
        public void ShowView(ShareSheet sheet, SharingCompletion onCompletion)
        {
            Console.WriteLine($"share sheet: \"{sheet.Text}\" with a {sheet.Image?.width}x{sheet.Image?.height} image");
            Engine.Later(() => onCompletion(eShareResult.CLOSED));
        }
    }
}

namespace PaperPlaneTools
{
    public interface IAlertAdapter
    {
    }

    public class RateBoxConditions
    {
        public int MinSessionCount, MinCustomEventsCount, DelayAfterInstallInSeconds, DelayAfterLaunchInSeconds, PostponeCooldownInSeconds;
        public bool RequireInternetConnection;
    }

    public class RateBoxSettings
    {
        public bool UseIOSReview;
    }

    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        public bool DebugMode;
        public IAlertAdapter AlertAdapter;
        public RateBoxSettings Settings = new RateBoxSettings();
        public string StoreUrl;
        public RateBoxConditions Conditions;

        public static string GetStoreUrl(string appStoreId, string androidPackageName) =>
            Application.platform == RuntimePlatform.IPhonePlayer
                ? "itms-apps://itunes.apple.com/app/id" + appStoreId
                : "market://details?id=" + androidPackageName;

        public void Init(string storeUrl, RateBoxConditions conditions)
        {
            StoreUrl = storeUrl;
            Conditions = conditions;
        }
    }
}

namespace HedgehogTeam.EasyTouch
{
    public class QuickTap : MonoBehaviour
    {
        public UnityEvent onTap = new UnityEvent();
    }

    public class QuickTouch : MonoBehaviour
    {
    }
}

namespace PostProcess
{
    public class BlinkEffect : MonoBehaviour
    {
        public float time;
    }
}

public static class PreciseLocale
{
    /// <summary>The device's region code, set by the host.</summary>
    public static string Region = "US";

    public static string GetRegion() => Region;
}

/// <summary>
/// These filters draw nothing here; in the camera filter pack each applies an image effect to the
/// camera's picture.
/// </summary>
public class CameraFilterPack_Noise_TV : MonoBehaviour
{
}

public class CameraFilterPack_FX_Glitch1 : MonoBehaviour
{
}

public class CameraFilterPack_Drawing_Paper : MonoBehaviour
{
    public float Speed_Animation = 0.5f;
}

public class CameraFilterPack_Glow_Glow : MonoBehaviour
{
}

public class CameraFilterPack_Color_Contrast : MonoBehaviour
{
}
