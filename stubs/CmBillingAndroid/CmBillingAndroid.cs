// Stand-in for the China Mobile billing plug-in (CmBillingAndroid): answers unpaid through the game's callback.
public class CmBillingAndroid
{
}
