using UnityEngine;
using Xunit;

// The store (ShopPage: StorePage, StoreShowcase) and the gems menu on MainPage, clicked where the host's scene puts them.
public class StoreTests
{
    // A new player (MPlayerPrefab keeps its keys in memory past Game.Start), then the scene loaded as the game loads it.
    static void Load(string scene)
    {
        Game.Start(null);
        MPlayerPrefab.DeleteAll();
        CommonData.LoadScene(scene);
        Game.Frames(2);
    }

    // The shop opens with its store-front prompt: wait out its lock-out, tap it away, leave the player this much silver.
    static CMainPlayer OpenShop(int silver)
    {
        Game.Frames(200);
        Program.Click("512 700");
        Game.Frames(40);
        CMainPlayer pc = Object.FindObjectOfType<StorePage>().m_PC;
        pc.AddGameMoney(silver - pc.Silver);
        return pc;
    }

    // Item tab, "All" column: the Small Potion card (store row 4001, 200 silver), then the card's Buy button.
    static void BuyPotion()
    {
        Program.Click("313 161");
        Game.Frames(60);
        Program.Click("252 360");
        Game.Frames(5);
        Program.Click("338 610");
    }

    [Fact]
    public void SilverPurchaseTakesThePriceOnceAndAddsTheItem()
    {
        Load("ShopPage");
        CMainPlayer pc = OpenShop(500);
        int potions = pc.GetItemCount(10001), logged = MPlayerPrefab.GetInt("Expend_4001", 0);
        BuyPotion();
        Game.Frames(30);
        Assert.Equal(300, pc.Silver);
        Assert.Equal(potions + 1, pc.GetItemCount(10001));
        Assert.Equal(logged + 1, MPlayerPrefab.GetInt("Expend_4001", 0));
    }

    [Fact]
    public void InAppPurchaseAnsweredUnpaidCreditsNothing()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        try
        {
            Load("LogoPage");                           // LogoPage makes the "AppStore" object and sets up Google Play billing
            CommonData.LoadScene("ShopPage");
            Game.Frames(2);
            CMainPlayer pc = OpenShop(100);
            int potions = pc.GetItemCount(10001), diamonds = pc.Money;
            AndroidJavaObject.Host_Calls.Clear();
            BuyPotion();                                // too little silver: the smallest silver pack (store row 10104) is bought
            Assert.Contains(AndroidJavaObject.Host_Calls, c => c.Contains(".purchase(ak10104"));
            Game.Frames(30);
            Assert.Equal(100, pc.Silver);
            Assert.Equal(diamonds, pc.Money);
            Assert.Equal(potions, pc.GetItemCount(10001));
        }
        finally
        {
            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            CommonData.pcMode = true;                   // as the desktop loads it, should this test have loaded the data
        }
    }

    [Fact]
    public void DailyGemClaimIsRefusedInsideTheCoolDown()
    {
        Load("MainPage");
        Game.Frames(100);
        Assert.True(Game.Click("gem_glow"));
        Game.Frames(30);
        CMainPlayer pc = Object.FindObjectOfType<MainPageMenu>().m_PC;
        int before = pc.Money;
        Assert.True(GemsMenu.gemsAvailable);
        Program.Click("806 496");                       // the free claim's button on the third tile
        Game.Frames(10);
        int gained = pc.Money - before;
        Assert.InRange(gained, CommonData.pcMode ? 100 : 10, CommonData.pcMode ? 999 : 99);
        Assert.False(GemsMenu.gemsAvailable);
        Game.Frames(100);
        Program.Click("512 700");                       // the prompt with the gain
        Game.Frames(40);
        Program.Click("812 384");                       // the tile claims as well: refused inside the cool-down
        Game.Frames(10);
        Assert.Equal(before + gained, pc.Money);
    }
}
