/*
 * A component that only carries the hasKey flag; the host adds it to the Player object.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public bool hasKey;
}
