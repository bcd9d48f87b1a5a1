using UnityEngine;
using Garletec;

//Contains all the config fields that get sent from server
//mirror this in the spreadsheet on the server
//Whenever adding or removing a field make sure to update the online spreadsheet too
//so the server replies with the right one
public class ServerConfigData
{
	public bool enableBanners = true;
	public bool enableInterstitials = true;
	public int triesBeforeFirstInterstitial = 4;
	public float timeBetweenInterstitials = 3 * 60f; //3 mins
	public float interstitialLoadTime = 30; //30 seconds 
	public int showUpsellInterval = 20; //every 20 tries
}

public class ServerConfig : MonoBehaviour
{
	public const string url = "http://config.example/gameconfig1_free.json";

    public static ServerConfig instance { get; private set; }

	public bool downloaded { get; private set; }

	public ServerConfigData _data = new ServerConfigData(); //default so we never return null

	public ServerConfigData data
	{
		get { return _data; }
		private set { _data = value;	 }
	}

    void Awake()
    {
        // Keeps one persistent instance; duplicates from reloaded scenes destroy themselves.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

		instance = this;

		Download();
		DontDestroyOnLoad(gameObject);
    }

	void Download()
	{
		var www = new WWW(url);

		// Polls until the request finishes, then handles the result on the main thread.
		this.WaitForCondition(() => www.isDone, () =>
		{
			//if we have an error wait a bit and try again
			if (www.error != null)
			{
				//try download again after 5mins
				this.Wait(300, Download);
				return;
			}

			//otherwise store data from response
			var dataObj = JSON.ToObjectSafe<ServerConfigData>(www.text);
			// An unparsable reply keeps the previous data and leaves downloaded false, with no
			// retry.
			if (dataObj != null)
			{
				data = dataObj;
				downloaded = true;
			}

		});
	}
}
