// Starts the mod as MelonLoader would, with any other melon names from the command line, then
// runs one frame for each line of standard input.
Host.Load(args);
string line;
while ((line = Console.ReadLine()) != null)
    Host.Frame(line);
