/*
 * Shows bulletins sent by the server as dialogs. News asks the server through K1DBRequest. A reply
 * with JSON queues its data items, and a reply with only a message shows a text dialog.
 * _OnBulltinClose takes the first queued item, records its url and scene, and starts
 * _OpenBulltinDialog. That method waits while another dialog is open, then shows an asset bundle
 * texture, a downloaded picture or a Resources picture. _OnBulltinClose is also passed as each
 * picture dialog's close callback, and _OnBulltinClick opens the stored url or scene and then
 * calls Clear.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class CBulltinSystem : MonoBehaviour
{
	private static CBulltinSystem m_Instance;
	private static GameObject m_ObjAttached;
	/// <summary>
	/// Created on first use. If the component is gone but its object remains, a new component is
	/// added to that same object.
	/// </summary>
	public static CBulltinSystem Instance
	{
		get
		{
			if (m_Instance == null)
			{
				if (m_ObjAttached == null)
				{
					m_ObjAttached = new GameObject("BulltinSystem");
				}
				m_Instance = m_ObjAttached.AddComponent<CBulltinSystem>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Set by News and cleared only by Clear, so News sends nothing more until Clear runs.
	/// </summary>
	private bool m_bDownloading = false;
	/// <summary>
	/// Shared by both loaders. They reuse it while it is not null, and only Clear sets it back to
	/// null.
	/// </summary>
	private WWW m_pWWW = null;

	private string m_sAssetbundle = string.Empty;
	private string m_sAssetbundlePath = string.Empty;
	private int m_iVersion = 0;

	private string m_sUrl = string.Empty;
	private string m_sScene = string.Empty;

	private List<object> m_liDataQueue = new List<object>();

	public void News()
	{
		if (!m_bDownloading)
		{
			K1DBRequest.BulletinRequest(_OnNewsResponse);
			m_bDownloading = true;
		}
	}

	public void NewsLocal()
	{
		_JsonNews(CommonData.LocalBulletinData);
	}

	private void Clear()
	{
		if (!string.IsNullOrEmpty(m_sAssetbundlePath) && (m_pWWW != null) && (m_pWWW.assetBundle != null))
		{
			m_pWWW.assetBundle.Unload(true);
		}
		m_pWWW = null;
		m_sAssetbundle = string.Empty;
		m_sAssetbundlePath = string.Empty;
		m_sUrl = string.Empty;
		m_sScene = string.Empty;
		m_iVersion = 0;
		m_bDownloading = false;
	}
	
	/// <summary>
	/// Column 2 holds JSON, column 0 a message and column 1 the message's link. JSON wins when both
	/// are set, and a reply with no row resets all state.
	/// </summary>
	private void _OnNewsResponse(DBResultSet rs)
	{
		if (rs.FetchRow())
        {
            string json_news = rs.GetFieldString(2);
            string msg_news = rs.GetFieldString(0);
            CommonData.DownloadBulletin = false;
			if (!string.IsNullOrEmpty(json_news))
			{
				_JsonNews(json_news);
			}
            else if (!string.IsNullOrEmpty(msg_news))
            {
                string url = rs.GetFieldString(1);
                StartCoroutine(_MessageNews(msg_news, url));
            }
		}
		else
		{
			Clear();
		}
	}

	/// <summary>
	/// A reply that is not an object, or whose data is not an array, is ignored. A missing "data"
	/// key throws KeyNotFoundException. The call to _OnBulltinClose shows the first queued item.
	/// </summary>
	private void _JsonNews(string json_news)
	{
		Dictionary<string,object> dict_news = Json.Deserialize(json_news) as Dictionary< string,object >;
		if (dict_news == null)
		{
			return;
		}

		List<object> data = dict_news["data"] as List<object>;

		if (data == null)
		{
			return;
		}

        m_liDataQueue.AddRange(data.ToArray());
		_OnBulltinClose(true);
	}


	private IEnumerator _MessageNews(string msg_news, string url)
	{
		while (CUICheckDialog.IsPoping())
		{
			yield return new WaitForSeconds(1f);
		}
		// Without a url the dialog gets no click handler. With a url, the url is kept so that
		// _OnBulltinClick can open it.
		if (string.IsNullOrEmpty(url))
		{
			CUICheckDialog.Popup(
				CommonData.m_pUIContentTable.m_mapEntry[205001].m_Text,
				msg_news,
				null,
				CommonData.m_pUIContentTable.m_mapEntry[205002].m_Text,
				null,
				null,
				0.0f
			);
		}
		else
		{
			m_sUrl = url;
			CUICheckDialog.Popup(
				CommonData.UIContent(205001),
				msg_news,
				CommonData.UIContent(205003),
				CommonData.UIContent(205004),
				_OnBulltinClick,
				null,
				0.0f
			);
			CUICheckDialog.SetButtonPosType(CUICheckDialog.ButtonPosType.CENTER);
		}
		CUICheckDialog.UseDynamicFont(true);
	}

	private IEnumerator _OpenBulltinDialog(int type, string param)
	{
		while (CUICheckDialog.IsPoping())
		{
			yield return new WaitForSeconds(1f);
		}
		// Type -1 loads from Resources without a network check. Types 0 (asset bundle) and 1
		// (picture URL) are skipped when offline, which drops that item.
		if (type == -1)
		{
			_LoadPicLocal(param);
			yield break;
		}

		if (DBCommon.IsConnectedToInternet)
		{
			if (type == 0)
			{
				StartCoroutine(_LoadAssetbundle());
			}
			else
			{
				StartCoroutine(_LoadPic(param));
			}
		}
	}

	private IEnumerator _LoadAssetbundle()
	{
		if (m_pWWW == null)
		{
			m_pWWW = WWW.LoadFromCacheOrDownload(m_sAssetbundlePath, m_iVersion);
		}

		yield return m_pWWW;

		if (m_pWWW.error == null)
		{
			Texture tex = (Texture)m_pWWW.assetBundle.LoadAsset(m_sAssetbundle, typeof(Texture));

			if(tex)
			{
				CUICheckDialog.Popup(
					tex, 
					_OnBulltinClick,
					_OnBulltinClose
				);
				CUICheckDialog.SetButtonPosType(CUICheckDialog.ButtonPosType.CENTER);
			}
		}
		else
		{
			Debug.Log("Download Assetbundle Failed: " + m_pWWW.error);
			Clear ();
		}
	}

	/// <summary>
	/// Caches the picture in persistentDataPath, with its width and height in two text files.
	/// Example: a URL ending in /banner.png uses banner.png, bannerW.txt and bannerH.txt. The name
	/// is cut at its first dot, so a file name with no dot makes Substring throw.
	/// </summary>
	private IEnumerator _LoadPic(string pic_url)
	{
		Texture2D pic = null;
		string file = Path.GetFileName(pic_url);
		String filename = file.Substring(0,file.IndexOf("."));
		String texturePath = Application.persistentDataPath+"/"+file;
		String textPathW = Application.persistentDataPath+"/"+filename+"W.txt";
		String textPathH = Application.persistentDataPath+"/"+filename+"H.txt";
		if(File.Exists(texturePath) && File.Exists(textPathW) && File.Exists(textPathH)){
			StreamReader sr = new StreamReader(textPathW);
			int widthT = int.Parse(sr.ReadToEnd());
			sr.Close();
			sr = new StreamReader(textPathH);
			int heightT = int.Parse(sr.ReadToEnd());
			sr.Close();
			pic = new Texture2D(widthT,heightT);
			byte[] bytes = File.ReadAllBytes(texturePath);
			pic.LoadImage(bytes);
		} else {
			if (m_pWWW == null)
			{
				m_pWWW = new WWW(pic_url);
			}
			yield return m_pWWW;
			if (m_pWWW.error == null)
			{
				pic = m_pWWW.texture;
				if(pic){
					File.WriteAllBytes(texturePath,m_pWWW.bytes);
					StreamWriter sw = new StreamWriter(textPathW);
					sw.Write(pic.width.ToString());
					sw.Flush();
					sw.Close();
					sw = new StreamWriter(textPathH);
					sw.Write(pic.height.ToString());
					sw.Flush();
					sw.Close();
				}
			}
			else
			{
				Debug.Log("Download Pic Failed: " + m_pWWW.error);
				Clear ();
			}
		}

		if (pic)
		{
			CUICheckDialog.Popup(
				pic, 
				_OnBulltinClick,
				_OnBulltinClose
			);
			CUICheckDialog.SetButtonPosType(CUICheckDialog.ButtonPosType.CENTER);
		}
	}

	private void _LoadPicLocal(string pic_path)
	{

		Texture2D pic = Resources.Load(pic_path) as Texture2D;

		if (pic)
		{
			CUICheckDialog.Popup(
				pic, 
				_OnBulltinClick,
				_OnBulltinClose
			);
			CUICheckDialog.SetButtonPosType(CUICheckDialog.ButtonPosType.CENTER);
		}
	}

	private void _OnBulltinClick(bool result)
	{
		if (result)
		{
			// A stored url is handled before the scene. The scene is saved as NextLoadingPage
			// before LoadingPage is loaded.
			if (m_sUrl.Length > 0)
			{
				ServerInterface.OpenURL(m_sUrl);
			}
			else if (m_sScene.Length > 0)
			{
				MPlayerPrefab.SetString ("NextLoadingPage", m_sScene);
				CommonData.LoadScene("LoadingPage");
			}
		}
		Clear();
	}

	private void _OnBulltinClose(bool result)
	{
		if (m_liDataQueue == null || m_liDataQueue.Count == 0)
		{
			return;
		}

		Dictionary<string, object> dict = m_liDataQueue[0] as Dictionary<string, object>;
		m_liDataQueue.RemoveAt(0);

		// url and scene are set only when present, so an item without them keeps the earlier
		// item's values until Clear runs. Of the display keys, the asset bundle pair wins, then
		// Pic, then PicLocal. An item with none of them opens no dialog.
		if (dict != null)
		{
			if (dict.ContainsKey("url"))
			{
				m_sUrl = dict["url"].ToString();
			}

			if (dict.ContainsKey("scene"))
			{
				m_sScene = dict["scene"].ToString();
			}

			if (dict.ContainsKey("Assetbundle") && dict.ContainsKey("AssetbundlePath"))
			{
				m_sAssetbundle = dict["Assetbundle"].ToString();
				m_sAssetbundlePath = dict["AssetbundlePath"].ToString();
				if (dict.ContainsKey("AssetbundleVersion"))
				{
					m_iVersion = int.Parse(dict["AssetbundleVersion"].ToString());
				}
				StartCoroutine(_OpenBulltinDialog(0, string.Empty));
			}
			else if (dict.ContainsKey("Pic"))
			{
				StartCoroutine(_OpenBulltinDialog(1, dict["Pic"].ToString()));
			}
			else if (dict.ContainsKey("PicLocal"))
			{
				StartCoroutine(_OpenBulltinDialog(-1, dict["PicLocal"].ToString()));
			}
		}
	}
}
