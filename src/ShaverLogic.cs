using UnityEngine;

/// <summary>
/// The shaver's first part, linked by ClipControl to its plug.
/// </summary>
public class ShaverLogic : MonoBehaviour
{
    public ShaverPlug ShaverPlug;
}
