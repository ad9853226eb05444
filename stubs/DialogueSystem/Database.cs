// Stand-in for the dialogue system's database (PixelCrushers.DialogueSystem): conversations of
// entries, read straight from the game's data file.
using System.Collections.Generic;
using UnityEngine.Events;

namespace PixelCrushers.DialogueSystem
{
    public class DialogueDatabase
    {
        public List<Conversation> conversations = new List<Conversation>();

        public Conversation GetConversation(string title)
        {
            return conversations.Find(c => c.Title == title);
        }
    }

    public class Conversation
    {
        public string Title = "";
        public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();
    }

    /// <summary>
    /// A line or a response (isPlayer); condition and script are Lua, links the ids that follow.
    /// </summary>
    public class DialogueEntry
    {
        public int id;
        public string Title = "";
        public string DialogueText = "";
        public bool isPlayer;
        public string condition = "";
        public string script = "";
        public List<int> links = new List<int>();
        public UnityEvent onExecute = new UnityEvent();
    }
}
