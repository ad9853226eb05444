// Stand-in for the dialogue system's Usable (PixelCrushers.DialogueSystem): the host runs onUse when
// the player uses the object, only while the Usable is enabled.
using UnityEngine;
using UnityEngine.Events;

namespace PixelCrushers.DialogueSystem
{
    public class Usable : MonoBehaviour
    {
        public UnityEvent onUse;
    }
}

// Imported by Fabula and nothing in it used: a namespace exists across assemblies only with a type in it.
namespace PixelCrushers.DialogueSystem.UnityGUI
{
    internal class Placeholder
    {
    }
}
