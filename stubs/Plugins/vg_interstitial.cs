// Stand-in for the interstitial plugin's vg_interstitial class (the plugin is not on this
// machine): only the bundle id the rate button links to.
public static class vg_interstitial
{
    public static string GBundleId = "com.example.busgame";
}
