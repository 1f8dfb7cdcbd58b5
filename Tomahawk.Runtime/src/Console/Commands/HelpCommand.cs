/*
 * Implements the console "help" command. With a second parameter it looks that name up in the
 * static command table shared by all ConsoleCommand instances and prints the command's name and
 * help text. Otherwise it prints every registered name. Output goes through
 * ConsoleComponent.WriteLine, and the returned string is empty unless the lookup fails.
 */
using System;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Tomahawk.Runtime.Console.Commands
{
    public class HelpCommand : ConsoleCommand
    {
        public override string GetName()
        {
            return "help";
        }

        public override string GetHelp()
        {
            return "Shows help about the available commands";
        }

        public override string Execute(string[] parameters)
        {
            // Only index 1 is read as the target name, so a one-element array lists every command
            // and any elements after index 1 are ignored.
            if (parameters.Count() > 1)
            {
                ConsoleCommand command;
                // The table is built with the default comparer, so this lookup is case-sensitive.
                if (!commandTable.TryGetValue(parameters[1], out command))
                {
                    return "Unknown command";
                }

                ConsoleComponent.WriteLine("Command " + command.GetName() + ":", Color.LightYellow);
                ConsoleComponent.WriteLine("-----------------------------------------", Color.LightYellow);
                ConsoleComponent.WriteLine(command.GetHelp(), Color.LightYellow);
            }
            else
            {
                ConsoleComponent.WriteLine("Available commands", Color.LightYellow);
                ConsoleComponent.WriteLine("-----------------------------------------", Color.LightYellow);

                ConsoleCommand command;
                foreach (var cmd in commandTable)
                {
                    command = cmd.Value;
                    ConsoleComponent.WriteLine(command.GetName(), Color.LightYellow);
                }
            }

            return "";
        }
    }
}
