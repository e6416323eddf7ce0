// Google Play settings chosen per operator by CommonData. GooglePlayIAB.PublicKey is set-only, so
// the key is kept here where it can be read back.
public class GooglePlay
{
	public static string PublicKey { get; set; }
}
