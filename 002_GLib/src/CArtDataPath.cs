/*
 * Builds folder paths and URLs for art data from the Unity data path and the running platform.
 */
using UnityEngine;
using System.IO;

public class CArtDataPath
{
	public static string sArtDataFolderName
	{
		get{ return "/ArtData/"; }
	}

	public static string sArtDataModelFolderName
	{
		get{ return "/model/"; }
	}


    //@return: "ArtData\"
    public static string sArtDataAssetbundleRootFolderPath
    {
        get { return "ArtData" + System.IO.Path.DirectorySeparatorChar; }
    }


    //@return: "ArtData\{sType}\"
    public static string sArtDataAssetbundleFolderPath(string sType)
    {
        // With '/' as the separator, passing "ui" gives ArtData/ui/.
        return sArtDataAssetbundleRootFolderPath + sType + System.IO.Path.DirectorySeparatorChar;
    }



	public static string sAppRootFolderPath()
	{
		if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
			return Application.dataPath + sArtDataFolderName + "/";
		else
			return "file://" + Application.dataPath + "/.." + sArtDataFolderName + "/";
	}
	
	public static string sAppFolderPath(string sType)  
	{
		if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
			return Application.dataPath + sArtDataFolderName + sType + "/";
		else
			return "file://" + Application.dataPath + "/.." + sArtDataFolderName + sType + "/";
	}
}
