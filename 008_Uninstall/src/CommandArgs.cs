/*
 * Holds the one optional command-line option, the main program's directory. It is parsed once into
 * a static Value that other code reads and can turn back into an argument array.
 */
using System;
using CommandLine;

namespace Uninstall
{
    public class CommandArgs
    {
        [Option('l', "app-location", Required = false, HelpText = "主程序的目录。")]
        public string AppLocation { get; set; }


        public static CommandArgs Value { get; private set; }

        public static bool TryParseFrom(string[] args)
        {
            try
            {
                var result = Parser.Default.ParseArguments<CommandArgs>(args);
                Value = result.Value;
                // Success is reported only when Value ends up non-null; an exception returns false
                // and leaves any earlier Value in place.
                return Value != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the parsed options back into arguments. Nothing parsed, or a formatting exception,
        /// gives an empty array and never null.
        /// </summary>
        public static string[] GetArgs()
        {
            if (Value == null)
            {
                return Array.Empty<string>();
            }

            try
            {
                return Parser.Default.FormatCommandLineArgs(Value);
            }
            catch
            {
                return Array.Empty<string>();
            }
        }
    }
}
