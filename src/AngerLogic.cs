/*
 * An empty MonoBehaviour. The scene gives it an object of its own.
 */
using UnityEngine;

public class AngerLogic : MonoBehaviour
{
}
