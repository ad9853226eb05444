using System;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// An inmate's alibi for one crime, with how sure it is.
    /// </summary>
    [Serializable]
    public class AlibiText
    {
        public string text;
        public float pewnosc;
        public int numerZbrodni;
    }
}
