/*
 * Base of a Facebook wrapper whose members are do-nothing defaults: the coroutines end at once,
 * GetResult returns null, sessionValid and dialogIsVisible are false, accessToken is empty,
 * accessExpires is 0, and the setters discard their values. GetFacebook lazily creates one shared
 * FacebookAndroid instance. DeleteFacebook disposes it and clears the reference, so the next
 * GetFacebook call builds a fresh one.
 */
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Facebookラッパー
/// 
/// iOS実装とAndroid実装を吸収するラッパー.
/// </summary>
public class Facebook
{

	// Instance ------------------------------------------------
	
	static Facebook _instance = null;
	
	public static Facebook GetFacebook()
	{
        if (_instance == null)
        {
            // The Android subclass is created regardless of platform.
            _instance = new FacebookAndroid();
        }
		return _instance;
	}
	public static void DeleteFacebook()
    {
        if (_instance != null)
        {
            _instance.Dispose();
            _instance = null;
        }
    }
	
	// API ------------------------------------------------

    /// <summary>
    /// 事前準備.
    /// </summary>
    /// <param name="appId">（Facebookアプリのアプリケーション番号）.</param>
	public virtual void Initialize(string appId)
	{
	}

    /// <summary>
    /// 事前準備.
    /// </summary>
    /// <param name="appId">（Facebookアプリのアプリケーション番号）.</param>
    /// <param name="caller">コールバック元.</param>
    /// <param name="msgReceiver">メッセージレシーバ.</param>
    public virtual void Initialize(string appId, string caller, string msgReceiver)
    {
    }

    /// <summary>
    /// 後処理.
    /// </summary>
    public virtual void Dispose()
    {
    }

    public virtual void SetResultDelegate(string callbackObject, string callbackMethod)
    { 
    }
	
	/// <summary>
	/// FB認証呼び出し（シーケンサ処理用）.
	/// </summary>
	public virtual IEnumerator Authorize(string[] permissions )
	{
		// Ends on its first step, so a sequencer waiting on it continues immediately.
		yield break;
	}
	
	/// <summary>
	/// FB認証の結果取得.
	/// </summary>
	public virtual string GetResult()
	{
		return null;
	}
	
	/// <summary>
	/// FB認証解除.
	/// </summary>
	public virtual void Logout()
	{
	}
	
	/// <summary>
	/// FBへのアクセス（シーケンサ処理用）.
	/// </summary>
	public virtual IEnumerator Request(string graphPath, Dictionary<string, string> param, string method)
	{
		yield break;
	}
	
	/// <summary>
	/// FBのダイアログ表示（シーケンサ処理用）.
	/// </summary>
	public virtual IEnumerator Dialog(string action, Dictionary<string,string> param)
	{
		yield break;
	}

    public virtual bool sessionValid
    {
        get
        {
            return false;
        }
    }

    public virtual bool dialogIsVisible
    {
        get
        {
            return false;
        }
    }

    public virtual string accessToken
    {
        get
        {
            return string.Empty;
        }
        // Assigned values are discarded, and the getter keeps returning an empty string.
        set
        {
        }
    }

    public virtual long accessExpires
    {
        get
        {
            // Zero is returned even after an assignment, since the setter stores nothing.
            return (long)0;
        }
        set
        {
        }
    }
}
