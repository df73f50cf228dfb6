// The phone stand-in's host: launches the app, then reads the phone's input, one command a line.
using System;
using PhoneHost;
using RoseColoredGlasses;

Phone.Ended = Environment.Exit;
Phone.Launch(() => new App());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Phone.Send(line.Trim());
