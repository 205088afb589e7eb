/*
 * An empty MonoBehaviour. Its object starts hidden when the scene loads.
 */
using UnityEngine;

public class RateGamePanel : MonoBehaviour
{
}
