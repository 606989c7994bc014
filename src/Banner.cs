using UnityEngine;
using GoogleMobileAds.Api;

public class Banner : MonoBehaviour
{

    public BannerView reklamObjesi;

    // Start is called before the first frame update
    void Start()
    {
        // Created once. A smart-size banner is requested and shown at the bottom of the screen.
        reklamObjesi = new BannerView("ca-app-pub-0000000000000000/0000000000", AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest istek = new AdRequest.Builder().Build();
        reklamObjesi.LoadAd(istek);
        reklamObjesi.Show();

    }

    // Update is called once per frame
    void Update()
    {

    }
}
