using System;

// The start: the scene "main" takes one command a line from standard input until it ends.
Session session = new Session(args.Length > 0 ? args[0] : "game.prefs");
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Console.Write(session.Run(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
session.End();
