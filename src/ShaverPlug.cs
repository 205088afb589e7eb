using UnityEngine;

/// <summary>
/// The shaver's plug; while Charging it stays where it is.
/// </summary>
public class ShaverPlug : MonoBehaviour
{
    public bool Charging;
}
