// Stand-in for the dialogue system's Dialogue Manager (PixelCrushers.DialogueSystem): runs one
// conversation of its database at a time, shows the host its line or its responses, and tells every
// script of every active object when a conversation starts and ends.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueManager
    {
        static DialogueDatabase loaded;
        static Conversation conversation;
        static DialogueEntry shown;

        /// <summary>
        /// The line on screen, with its variables filled in, or null.
        /// </summary>
        public static string line => shown == null ? null : DialogueLua.Fill(shown.DialogueText);
        public static List<DialogueEntry> responses { get; private set; } = new List<DialogueEntry>();

        /// <summary>
        /// The database that the scene's Dialogue Manager holds; a new one starts with no variables.
        /// </summary>
        public static DialogueDatabase database
        {
            get { return loaded; }
            set
            {
                loaded = value;
                conversation = null;
                shown = null;
                responses = new List<DialogueEntry>();
                DialogueLua.Reset();
            }
        }

        public static void StartConversation(string title)
        {
            StopConversation();
            conversation = database.GetConversation(title);
            Broadcast("OnConversationStart");
            Run(conversation.dialogueEntries[0]);
        }

        public static void StopConversation()
        {
            if (conversation != null)
                End();
        }

        /// <summary>
        /// For the host: continues past the line on screen, or picks response number (from 1).
        /// </summary>
        public static void Continue(int response)
        {
            if (responses.Count > 0)
            {
                DialogueEntry picked = responses[response - 1];
                responses = new List<DialogueEntry>();
                Execute(picked);
                MoveOn(picked);
            }
            else if (shown != null)
            {
                MoveOn(shown);
            }
        }

        static void Execute(DialogueEntry entry)
        {
            DialogueLua.Run(entry.script);
            entry.onExecute.Invoke();
        }

        static void Run(DialogueEntry entry)
        {
            Execute(entry);
            if (entry.DialogueText != "")
                shown = entry;
            else
                MoveOn(entry);
        }

        static void MoveOn(DialogueEntry from)
        {
            shown = null;
            List<DialogueEntry> next = from.links.Select(id => conversation.dialogueEntries.Find(e => e.id == id))
                .Where(e => DialogueLua.Holds(e.condition)).ToList();
            if (next.Count == 0)
                End();
            else if (next[0].isPlayer)
                responses = next;
            else
                Run(next[0]);
        }

        static void End()
        {
            conversation = null;
            shown = null;
            responses = new List<DialogueEntry>();
            Broadcast("OnConversationEnd");
        }

        static void Broadcast(string message)
        {
            foreach (Transform active in Object.FindObjectsOfType<Transform>())
                active.gameObject.SendMessage(message);
        }
    }
}
