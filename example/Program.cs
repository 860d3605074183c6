using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// The start: Example [--seed N] [--save FOLDER] [COMMAND_FILE]. Reads commands from the file
    /// or from standard input; saved files go to FOLDER (default ./save).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveFolder = "save", commandFile = null;
            int? seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
                else if (args[i] == "--save" && i + 1 < args.Length) saveFolder = args[++i];
                else commandFile = args[i];
            }
            var input = commandFile == null ? Console.In : new StreamReader(commandFile);
            var session = new Session(saveFolder, seed, Console.Out);
            string line;
            while (!session.Finished && (line = input.ReadLine()) != null)
            {
                session.Execute(line);
            }
            return 0;
        }
    }
}
