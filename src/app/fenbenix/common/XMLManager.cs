/*
 * Fetches ad configuration XML at runtime, picks the entry for this app and downloads a menu ad
 * image as a Sprite. LoadXML first reads the GameData document at MenuAdsPath. Whether or not that
 * yields a usable entry, ReadAllCommonXmlDataNew then points MenuAdsPath at the caller's URL, and
 * a second pass (LoadMenuAdXML) reads the games document there for links and push IDs.
 * IsShowNewMenuAd, once set by the first pass, stops the second pass from overwriting the ad or
 * loading its own image. LoadingFinished turns true only after an ad image becomes a Sprite.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class XMLManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; other code reads the loaded ad data through it.
	/// </summary>
	public static XMLManager instance;
	[HideInInspector]
	public Sprite menuAdImg;
	[HideInInspector]
	public string OneSignalAppID;
	[HideInInspector]
	public string GoogleProjectID;
	[HideInInspector]
	public string MenuAdImgLink;
	[HideInInspector]
	public string MenuAdLinkTo;
    [HideInInspector]
    public string MgLink;
    [HideInInspector]
    public string ExitLink;


    /// <summary>
    /// Stays false until an ad image has become menuAdImg, so a failed download leaves it false.
    /// </summary>
    public bool LoadingFinished;

	/// <summary>
	/// Source for the first pass only; ReadAllCommonXmlDataNew replaces it with the URL given to
	/// LoadXML before the second pass reads it.
	/// </summary>
	private string MenuAdsPath = "https://ads.example/MenuAds.xml";
	private XmlNode  MainMenuAdNode,
					 MenuAdNode;
    /// <summary>
    /// Set when the first pass finds a non-empty ImgLink, which keeps the second pass from
    /// replacing MenuAdImgLink and MenuAdLinkTo or loading its own image.
    /// </summary>
    private bool IsShowNewMenuAd = false;

    public void Awake()
	{
		instance = this;
		LoadingFinished = false;
	}

    public void LoadXML(string URL, int width, int height)
    {
        Debug.LogWarning("------------- LoadXML URL=" + URL);
        StartCoroutine(LoadMenuAdXMLNew(URL, width, height));
    }


    IEnumerator LoadMenuAdXMLNew(string URL, int width, int height)
    {
        // Downloads MenuAdsPath, not the URL argument, which is used only by the later pass.
        WWW xmlData = new WWW(MenuAdsPath);
        yield return xmlData;

        // On a network error nothing further runs, so the second pass never starts either.
        if (xmlData.error != null)
        {
            yield break;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver keeps external DTDs and entities from being fetched while parsing.
        xmlDoc.XmlResolver = null;

        // Malformed XML is swallowed; the empty document then yields a null node, which sends
        // ReadAllCommonXmlDataNew down its fallback path.
        try
        {
            xmlDoc.LoadXml(xmlData.text);
        }
        catch (Exception)
        {

        }
        finally
        {
            MenuAdNode = xmlDoc.SelectSingleNode("GameData");
            ReadAllCommonXmlDataNew(URL, width, height);
        }
    }



    void ReadAllCommonXmlDataNew(string URL, int width, int height)
    {
        // Must come before any LoadMenuAdXML start, because that coroutine reads MenuAdsPath.
        MenuAdsPath = URL;
        if (MenuAdNode == null)
        {
            StartCoroutine(LoadMenuAdXML());
            return;
        }
        XmlNode node = MenuAdNode.SelectSingleNode("Ads");


        // IsOn must be exactly 1; any other number skips the new-style ad and goes straight to the
        // second pass.
        if (int.Parse(node.Attributes.GetNamedItem("IsOn").Value) != 1)
        {
            StartCoroutine(LoadMenuAdXML());
            return;
        }

        // An element named after the bundle identifier takes precedence over the shared "common"
        // element.
        XmlNode ChildNode = MenuAdNode.SelectSingleNode(Application.bundleIdentifier);
        if (ChildNode == null)
        {
            Debug.LogError("loading common ads");
            ChildNode = MenuAdNode.SelectSingleNode("common");
        }
        if (ChildNode != null)
        {
            loadNewMenuAd(ChildNode,width,height);
        }
        else
        {
            StartCoroutine(LoadMenuAdXML());
        }
     
    }

    void loadNewMenuAd(XmlNode menuAdsNode, int width , int height)
    {

        if (menuAdsNode.Attributes.GetNamedItem("ImgLink").Value != string.Empty)
        {
            IsShowNewMenuAd = true;
            // Portrait screens, e.g. 720x1280 where width < height, use ImgLinkP when it is
            // present; landscape screens or a missing ImgLinkP fall back to ImgLink.
            if (width < height && menuAdsNode.Attributes.GetNamedItem("ImgLinkP") != null)
            {
                MenuAdImgLink = menuAdsNode.Attributes.GetNamedItem("ImgLinkP").Value;
            }
            else
            {
                MenuAdImgLink = menuAdsNode.Attributes.GetNamedItem("ImgLink").Value;
            }

                
            MenuAdLinkTo = "market://details?id=" + menuAdsNode.Attributes.GetNamedItem("Linkto").Value;
            
        }

        // Runs in every case, because the games pass also supplies MgLink, ExitLink and the push
        // IDs.
        StartCoroutine(LoadMenuAdXML());

        if (MenuAdImgLink != string.Empty)
        {

            StartCoroutine(LoadMenuAdNew());
        }
    }

    IEnumerator LoadMenuAdNew()
    {
        WWW menuAdView = new WWW(MenuAdImgLink);
        yield return menuAdView;

        if (!string.IsNullOrEmpty(menuAdView.error ))
        {
            yield break;
        }
        Texture2D texture = menuAdView.texture;
        // Pivot (0,0) puts the sprite origin at its bottom-left corner, and the rect covers the
        // whole texture.
        instance.menuAdImg = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        LoadingFinished = true;
    }


    IEnumerator LoadMenuAdXML()
    {
        // After a one-second wait, MenuAdsPath already holds the URL given to LoadXML.
        yield return new WaitForSeconds(1);
        WWW xmlData = new WWW(MenuAdsPath);
        yield return xmlData;
        
        if (xmlData.error != null)
        {
            yield break;
        }
        
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        
        try
        {
            xmlDoc.LoadXml(xmlData.text);
        }
        catch (Exception)
        {

        }
        finally
        {
            MainMenuAdNode = xmlDoc.SelectSingleNode("games");
            ReadMenuAdXmlData();
        }
    }



    void ReadMenuAdXmlData()
	{
		if (MainMenuAdNode == null) {
			return;
		}
		XmlNode ChildNode = MainMenuAdNode.SelectSingleNode(Application.bundleIdentifier);
		if (ChildNode == null) {
			ChildNode = MainMenuAdNode.SelectSingleNode("common");
		} else {
			// Push IDs are read only from an app-specific element, never from "common".
			if (ChildNode.Attributes.GetNamedItem("onesignal") != null) {
				String onesignalProjectID = ChildNode.Attributes.GetNamedItem ("onesignal").Value;
				// Expects "appId_projectId"; for example, "abc_123" gives OneSignalAppID "abc" and
				// GoogleProjectID "123".
				String[] onesignalProjectIDs = onesignalProjectID.Split ('_');
				OneSignalAppID = onesignalProjectIDs [0];
				GoogleProjectID = onesignalProjectIDs [1];
			}
		}

        // The first pass's ad takes precedence; these attributes fill the ad only when that pass
        // set nothing.
        if ( !IsShowNewMenuAd )
        {
            MenuAdImgLink = ChildNode.Attributes.GetNamedItem("mimg").Value;
            MenuAdLinkTo  = ChildNode.Attributes.GetNamedItem("linkto").Value;
        }

  
        MgLink = ChildNode.Attributes.GetNamedItem("MgLink").Value;
        ExitLink = ChildNode.Attributes.GetNamedItem("exitLink").Value;


		if (MenuAdImgLink != string.Empty && !IsShowNewMenuAd)
        {
			StartCoroutine(LoadMenuAd());
		}
	}

	IEnumerator LoadMenuAd()
	{
		WWW menuAdView = new WWW(MenuAdImgLink);
		yield return menuAdView;

        // IsShowNewMenuAd is checked again after the download, so no sprite is built once the
        // first pass has claimed the ad.
        if (!string.IsNullOrEmpty(menuAdView.error) || IsShowNewMenuAd )
        {
			yield break;
		}

		Texture2D texture = menuAdView.texture;
		menuAdImg = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        LoadingFinished = true;
    }


}
