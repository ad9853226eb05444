// Stand-in for the dialogue system's Lua variables (PixelCrushers.DialogueSystem): the table
// Variable of one MoonSharp script, which the data's conditions and scripts read and write.
using System;
using System.IO;
using System.Text.RegularExpressions;
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueLua
    {
        static Script lua;
        static Table variables;

        public struct Result
        {
            internal DynValue value;
            public bool asBool => value.CastToBool();
        }

        static DialogueLua()
        {
            // MoonSharp takes these stand-ins for the engine and says on first use that the engine's
            // script loader is missing; no script is loaded from a file here.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            new Script();
            Console.SetOut(output);
        }

        internal static void Reset()
        {
            lua = new Script();
            variables = new Table(lua);
            lua.Globals["Variable"] = variables;
        }

        public static void SetVariable(string variable, object value)
        {
            variables[variable] = value;
        }

        public static Result GetVariable(string variable)
        {
            return new Result { value = variables.Get(variable) };
        }

        internal static bool Holds(string condition)
        {
            return condition == "" || lua.DoString("return " + condition).CastToBool();
        }

        internal static void Run(string script)
        {
            if (script != "")
                lua.DoString(script);
        }

        /// <summary>
        /// Replaces each [var=Name] with that variable's value.
        /// </summary>
        internal static string Fill(string text)
        {
            return Regex.Replace(text, @"\[var=([^\]]+)\]", m => variables.Get(m.Groups[1].Value).ToPrintString());
        }
    }
}
