using System.Linq;
using UnityEngine;
using Xunit;

// The store (ShopPage: StorePage, StoreShowcase) and the gems menu on MainPage, clicked where the host's scene puts them.
public class StoreTests
{
    // The shop opens with its store-front prompt: wait out its lock-out, tap it away, give the player silver.
    static CMainPlayer OpenShop(int silver)
    {
        Game.Frames(100);
        Game.Click("512 700");
        Game.Frames(40);
        CMainPlayer pc = Object.FindObjectOfType<StorePage>().m_PC;
        pc.AddGameMoney(silver);
        return pc;
    }

    // Item tab, "All" column: the Small Potion card (store row 4001, 200 silver), then the card's Buy button.
    static void BuyPotion()
    {
        Game.Click("313 161");
        Game.Frames(60);
        Game.Click("252 360");
        Game.Frames(5);
        Game.Click("338 610");
    }

    [Fact]
    public void SilverPurchaseTakesThePriceOnceAndAddsTheItem()
    {
        Game.Start("ShopPage");
        CMainPlayer pc = OpenShop(500);
        int potions = pc.GetItemCount(10001);
        BuyPotion();
        Game.Frames(30);
        Assert.Equal(300, pc.Silver);
        Assert.Equal(potions + 1, pc.GetItemCount(10001));
        Assert.Equal(1, MPlayerPrefab.GetInt("Expend_4001"));
    }

    [Fact]
    public void InAppPurchaseAnsweredUnpaidCreditsNothing()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        try
        {
            Game.Start("LogoPage");                     // LogoPage makes the "AppStore" object and sets up Google Play billing
            CommonData.LoadScene("ShopPage");
            Game.Frames(2);
            CMainPlayer pc = OpenShop(100);
            int potions = pc.GetItemCount(10001);
            AndroidJavaObject.Host_Calls.Clear();
            BuyPotion();                                // too little silver: the smallest silver pack (store row 10104) is bought
            Assert.Contains(AndroidJavaObject.Host_Calls, c => c.Contains(".purchase(ak10104"));
            Game.Frames(30);
            Assert.Equal(100, pc.Silver);
            Assert.Equal(0, pc.Money);
            Assert.Equal(potions, pc.GetItemCount(10001));
        }
        finally
        {
            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
        }
    }

    [Fact]
    public void DailyGemClaimIsRefusedInsideTheCoolDown()
    {
        Game.Start("MainPage");
        Game.Frames(100);
        Assert.True(Game.Click("gem_glow"));
        Game.Frames(30);
        CMainPlayer pc = Object.FindObjectOfType<MainPageMenu>().m_PC;
        int before = pc.Money;
        Assert.True(GemsMenu.gemsAvailable);
        Game.Click("806 496");                          // the free claim's button on the third tile
        Game.Frames(10);
        int gained = pc.Money - before;
        Assert.InRange(gained, 100, 999);
        Assert.False(GemsMenu.gemsAvailable);
        Game.Frames(100);
        Game.Click("512 700");                          // the prompt with the gain
        Game.Frames(40);
        Game.Click("812 384");                          // the tile itself claims too while the claim is open
        Game.Frames(10);
        Assert.Equal(before + gained, pc.Money);
    }
}
