// Does Unity's part: creates XMLManager, calls Awake(), then LoadXML(game XML URL, screen width, screen height).
using System;

// Awake runs first because the next line reads XMLManager.instance.
new XMLManager().Awake();
// Arguments are the games XML URL, then screen width and height; int.Parse throws on non-numeric
// input.
XMLManager.instance.LoadXML(args[0], int.Parse(args[1]), int.Parse(args[2]));
XMLManager x = XMLManager.instance;
Console.WriteLine("LoadingFinished=" + x.LoadingFinished);
// menuAdImg stays null when no ad image loaded.
Console.WriteLine("menuAdImg=" + (x.menuAdImg == null ? "none" : x.menuAdImg.rect.width + "x" + x.menuAdImg.rect.height));
Console.WriteLine("MenuAdImgLink=" + x.MenuAdImgLink);
Console.WriteLine("MenuAdLinkTo=" + x.MenuAdLinkTo);
Console.WriteLine("OneSignalAppID=" + x.OneSignalAppID);
Console.WriteLine("GoogleProjectID=" + x.GoogleProjectID);
Console.WriteLine("MgLink=" + x.MgLink);
Console.WriteLine("ExitLink=" + x.ExitLink);
