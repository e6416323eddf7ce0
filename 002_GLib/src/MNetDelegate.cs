/*
 * Starts bulletin and shop requests and sends each result to a scene object by message name. The
 * name from the most recent request of each kind is kept in a static field until its result
 * arrives.
 */
using UnityEngine;
public class MNetDelegate
{
	public static void BulletinRequest(string fnCallback)
	{
		fnMainCallback = fnCallback;
		K1DBRequest.BulletinRequest(_OnLoadedBulletin);
	}
	
	public static void DownloadShopData(string fnCallback )
	{
		fnStoreCallback = fnCallback;
		K1DBRequest.DownloadShopData(_OnLoadedShopData);
	}
	
	private static void _OnLoadedBulletin( DBResultSet rs )
	{
		if( rs.FetchRow() )
		{
			string tmp = null;

			tmp = rs.GetFieldString(0);
        	
			CommonData.DownloadBulletin = false;
			
			// With no callback name, the bulletin text from the first field is shown in a message
			// box. A result with no row does nothing.
			if( (fnMainCallback == null) || (fnMainCallback == string.Empty) )
			{
				ServerInterface.MessageBox( CommonData.m_pUIContentTable.m_mapEntry[205001].m_Text, tmp);
			}
			else
			{
				// send stat information to main scene( bulletin button )
				GameObject main = GameObject.Find("Logo");
				if(main)
				{
					main.SendMessage( fnMainCallback, rs );
				}
			}
		}
	}
	
	private static void _OnLoadedShopData( DBResultSet rs )
	{
		// Shop results that arrive outside the shop scene are dropped.
		if(CommonData.loadedLevelName != "ShopPage")
        {
			return;			
        }
		GameObject main = GameObject.Find("TheMain");
		if(main)
		{
			main.SendMessage( fnStoreCallback, rs );
		}
    }
	
	static string	fnMainCallback		= string.Empty;
	static string	fnStoreCallback	= string.Empty;
}
