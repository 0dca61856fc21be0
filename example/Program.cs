// Starts the game into its menu and reads the player's commands from standard input, one a line.
Game.Start("playerprefs.txt");
Game.Run(System.Console.In);
