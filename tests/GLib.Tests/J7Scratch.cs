using System.Reflection;
using UnityEngine;
using Xunit;
public class J7Scratch
{
    [Fact]
    public void Shop()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        try {
        Game.Start("LogoPage");
        Game.Frames(100);
        CommonData.LoadScene("ShopPage");
        Game.Frames(60);
        var sp = Object.FindObjectOfType<StorePage>();
        var f = typeof(StorePage).GetField("m_iFocusedCategory", BindingFlags.NonPublic|BindingFlags.Instance);
        var tb = typeof(StorePage).GetField("toggleBar", BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Public);
        System.Console.WriteLine("cat " + f.GetValue(sp) + " tb " + string.Join(",", (bool[])tb.GetValue(sp)));
        Program.Click("388 161");
        Game.Frames(5);
        System.Console.WriteLine("cat " + f.GetValue(sp) + " tb " + string.Join(",", (bool[])tb.GetValue(sp)));
        foreach (var d in GUI.Host_Drawn) System.Console.WriteLine("D " + d);
        } finally { EngineHost.Platform = RuntimePlatform.WindowsPlayer; }
    }
}
