using System.Collections.Generic;
using System;

namespace Tomahawk.Runtime.Console
{
    /// <summary>
    /// A Utility class / base object that is used to create commands for the in-game console.
    /// </summary>
    public abstract class ConsoleCommand
    {
        #region Static

        /// <summary>
        /// Shared with every subclass (HelpCommand reads it directly). It stays null until
        /// BuidCommandTable runs.
        /// </summary>
        protected static Dictionary<string, ConsoleCommand> commandTable;

        /// <summary>
        /// Returns true if the commandTable has already been built.
        /// </summary>
        public static bool IsCommandTableBuilt
        {
            get
            {
                // A table that exists but holds no commands counts as not built.
                return commandTable != null && commandTable.Count > 0;
            }
        }

        /// <summary>
        /// Builds a command table;
        /// </summary>
        public static void BuidCommandTable()
        {
            // Replaces any existing table, so every command registered earlier is dropped.
            commandTable = new Dictionary<string, ConsoleCommand>();
            ConsoleCommand help = new Commands.HelpCommand();
            commandTable.Add(help.GetName(), help);
        }

        /// <summary>
        /// Executes a command passed by the UI.
        /// </summary>
        /// <param name="command">The command to be executed</param>
        /// <param name="parameters">The parameters that came with the command.</param>
        public static String Execute(string command, string[] parameters)
        {
            ConsoleCommand cmd;
            // Throws if called before BuidCommandTable, or with a null command. Names are matched
            // case-sensitively.
            if (commandTable.TryGetValue(command, out cmd))
            {
                return cmd.Execute(parameters);
            }

            // An unknown name returns this text instead of throwing.
            return "Unknown command";
        }

        #endregion

        /// <summary>
        /// Returns the name of the command
        /// </summary>
        /// <returns>The name of the command that you want to store it as.</returns>
        public abstract String GetName();

        /// <summary>
        /// Returns a short description of the command, that can be printed for a help command.
        /// </summary>
        public abstract String GetHelp();

        /// <summary>
        /// executes the command, based on the parameters passed in.
        /// </summary>
        /// <param name="parameters">The parameters that were written with the command when it was executed.</param>
        public abstract String Execute(string[] parameters);
    }
}
