using System.Linq;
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

    // With only these payment methods (as an operator's ReadyForKey leaves them) the logo page sets the store up; on
    // ShopPage an item the player is short of diamonds for (store row 4006, 20 diamonds) buys the smallest diamond pack
    // (10101) through that store, which answers unpaid: the answer reaches StorePage.BuyMoneyItemFailed (it lifts the
    // HUD's exit block) and nothing is paid.
    static void BuyUnpaid(string storesCall, params CommonData.EPayment[] payments)
    {
        Game.Start(null);
        Assert.True(CommonData.ReadyToUse);         // loaded before the payment methods are set
        CommonData.PaymentMethod.Clear();
        foreach (CommonData.EPayment payment in payments)
            CommonData.PaymentMethod[payment] = true;
        CommonData.LoadScene("LogoPage");
        Game.Frames(100);
        CommonData.LoadScene("ShopPage");
        Game.Frames(2);
        CMainPlayer pc = OpenShop(0);
        pc.ExpendMoney(pc.Money);
        MPlayerHUD hud = GameObject.Find("PlayerHUD").GetComponent<MPlayerHUD>();
        hud.m_bStopExit = true;
        AndroidJavaObject.Host_Calls.Clear();
        Object.FindObjectOfType<StorePage>().StorePageBuyItem(4006);
        Game.Frames(5);
        Assert.Contains(EngineHost.Log.Concat(AndroidJavaObject.Host_Calls), l => l.Contains(storesCall));
        Assert.False(hud.m_bStopExit);
        Assert.Equal(0, pc.Money);
    }

    [Fact]
    public void EachOperatorsStoreAnswersUnpaidIntoTheStorePage()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        CommonData.pcMode = false;
        try
        {
            BuyUnpaid(".popPurchaseDlgWrapper(010101)", CommonData.EPayment.TSTORE);
            BuyUnpaid(".purchaseItem(com.CHT.", CommonData.EPayment.CHT);             // Hami
            BuyUnpaid("[ChinaMobile] purchase item(10101) result: failed", CommonData.EPayment.CMGC);
            BuyUnpaid(".OfflinePurchase(com.xiaomi.", CommonData.EPayment.XiaoMI);
            JavaServices.SwitcherChoice = "0";      // in the billing switcher the player picks TWM
            BuyUnpaid(".callAA(INT08110000060)", CommonData.EPayment.GOOGLEPLAY, CommonData.EPayment.TWM);
        }
        finally
        {
            JavaServices.SwitcherChoice = "1";
            CommonData.PaymentMethod.Clear();
            CommonData.PaymentMethod[CommonData.EPayment.GOOGLEPLAY] = true;
            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            CommonData.pcMode = true;                   // as the desktop loads it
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
