/*
 * Carries one PickupDescriptor, settable from code but hidden in the Inspector.
 */
using UnityEngine;

public class BonusPickup : MonoBehaviour
{
    [HideInInspector]
    public PickupDescriptor activePickup;
}
