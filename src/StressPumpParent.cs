using UnityEngine;

/// <summary>
/// The pump of stress mode: its pump logic and the clip on its own object.
/// </summary>
public class StressPumpParent : MonoBehaviour
{
    public StressedPump StressedPump;
    public ClipHead Cliphead;
}
