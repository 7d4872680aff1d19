// Stand-in for the RevMob ads SDK: its link "opens" the more-games page by printing so.
using System;
using System.Collections.Generic;

public class RevMob
{
    public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName) { return new RevMob(); }
    public RevMobLink CreateLink() { return new RevMobLink(); }
}

public class RevMobLink
{
    public void Open() { Console.WriteLine("RevMob: more games page opened"); }
}
