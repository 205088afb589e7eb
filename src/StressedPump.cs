/*
 * Holds a reference to an AngerLogic and has no behaviour of its own.
 */
using UnityEngine;

public class StressedPump : MonoBehaviour
{
    public AngerLogic AngerLogic;
}
