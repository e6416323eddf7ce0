/*
 * Spawns fading afterimages of a skinned character from a fixed pool of copies. Init builds the
 * pool and a name-to-bone map of the character's Reference hierarchy. Play, or one of the two
 * setup helpers, sets the timing, colour and parts. Each time step, Update then activates a free
 * copy posed like the live bones, and ages every active copy until it fades out through its
 * _TintColor alpha and returns to the pool. Stop ends spawning only, while Clear and OnDisable
 * hide every copy at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GhostTrail : MonoBehaviour
{
    /// <summary>
    /// Settings for one trail, stored by reference in Play and read every frame by Update and the
    /// fade code; the setters below fill a fresh instance on each call.
    /// </summary>
    public class GhostGenParam
    {
        public int iCount;   //馬有幾?
        public List<string> sPart = new List<string>();  //哪個部分加上拖尾效果?
        public Color color = new Color();
        public float fGenTimeStep; //每隔幾秒生成一個新的拖尾?
        public float fAliveTime;   //存活時間?
        public float fFadeOutTime; //退可時間?
        public float fScale;       //幫所有部分乘上的模型比例?
        public float fForwardShift;//幫單位往前推幾個單位?
    }

    /// <summary>
    /// State of one pool slot: the copy, how long it has been shown, how long it has been fading,
    /// and whether fading has started.
    /// </summary>
    public class Ghosts
    {
        public GameObject GhostObj;
        public float GhostAliveTimer;
        public float GhostFadeOutTimer;
        public bool bGhostFadeOut;
        /// <summary>
        /// Init fills every part entry with the renderer on the copy's root object.
        /// </summary>
        public SkinnedMeshRenderer[] SkinnedMeshes;
    }

    private GameObject GhostContainer;
    /// <summary>
    /// Pool of MaxGameObjPreCached slots, filled only in the deferred step of Init.
    /// </summary>
    private Ghosts[] GhostObjs;
    private string[] MeshName;
    /// <summary>
    /// Marks which MeshName entries the current Play call enabled by matching names in sPart.
    /// </summary>
    private bool[] bParts;

    private GhostGenParam m_Param = new GhostGenParam();

    private int m_iPartNum;  //幾個部分?
    private bool m_bGenNew;
    private float m_fGenTime; //這個the part從開始到現在累積多久?
    private float m_fStopTime; //這個the part累積到N秒停止?
    /// <summary>
    /// Recounted from zero each Update as the number of active copies.
    /// </summary>
    private int iPartAlive;

    /// <summary>
    /// Set last in Init's deferred step; Update returns early until then.
    /// </summary>
    private bool m_bInit;
    /// <summary>
    /// Any inspector value is replaced by 6 in Init.
    /// </summary>
    public int MaxGameObjPreCached = 10;

    /// <summary>
    /// Maps a bone name to the live character's transform under Reference; where names repeat, the
    /// one visited last wins.
    /// </summary>
    private Dictionary<string, Transform> CachedTransform = new Dictionary<string, Transform>();

    /// <summary>
    /// Tint colours per part and per material, read from slot 0 after its shader swap; used when
    /// the trail colour's red exceeds 1.
    /// </summary>
    private Color[][] m_MainColor;
    /// <summary>
    /// Multiplies every alpha written by _ModifyAlpha, so fades run from this value down to zero.
    /// </summary>
    private float m_fMaxAlpha = 1.0f;


  



    /// <summary>
    /// Fixed preset: with a 0.1 s step and a 0.5 s stop timer, a few copies spawn, each shown for
    /// 0.15 s and then faded over 0.25 s.
    /// </summary>
    void OnEventGhostEffect()
    {
        GhostTrail.GhostGenParam param = new GhostTrail.GhostGenParam();

        param.iCount = 10;
        param.sPart.Add("Hips");

        m_fMaxAlpha = 1.0f;
        param.color = new Color(1f, 1f, 1f);

        param.fGenTimeStep = 0.1f;
        param.fAliveTime = 0.15f;
        param.fFadeOutTime = 0.25f;
        param.fScale = 1f;
        // Set directly because Play leaves the stop timer untouched.
        m_fStopTime = 0.5f;

        if (param.fScale == 0f)
        {
            param.fScale = 1f;
        }

        this.Play(param);
    }



    /// <summary>
    /// Colour channels arrive as 0 to 255 and are divided down, while vColor.w is used unchanged as
    /// the maximum alpha. For example, (255, 128, 0, 0.5) gives colour (1, about 0.5, 0) and fades
    /// from alpha 0.5. An x above 255 pushes red past 1, so _ModifyAlpha uses the cached tints
    /// instead. A stopTime of zero or less keeps spawning until Stop.
    /// </summary>
    public void CreateGhostTrail(int count, string parts, Vector4 vColor, float scale, float timeStep, float aliveTime, float fadeOutTime, float stopTime)
    {

        GhostTrail.GhostGenParam param = new GhostTrail.GhostGenParam();

        param.iCount = count;

        // Part names are separated by ';' and take effect only if they match a MeshName entry
        // exactly.
        if (parts != string.Empty || parts != string.Empty)
        {
            string[] sData = parts.Split(';');
            param.sPart.Clear();
            for (int i = 0; i < sData.Length; i++)
            {
                param.sPart.Add(sData[i]);
            }
        }

        param.color = new Color((float)vColor.x / 255, (float)vColor.y / 255, (float)vColor.z / 255);
        m_fMaxAlpha = vColor.w;

        param.fGenTimeStep = timeStep;
        param.fAliveTime = aliveTime;
        param.fFadeOutTime = fadeOutTime;
        param.fScale = scale;
        m_fStopTime = stopTime;

        // A zero scale would collapse the selected part, so it falls back to 1.
        if (param.fScale == 0f)
        {
            param.fScale = 1f;
        }

        this.Play(param);
    }

    /// <summary>
    /// Builds the pool for this character. Only the container and arrays are made here. Filling the
    /// slots, caching tints and bones, and setting m_bInit all happen in the delegate handed to
    /// CDaemon.CallAfterOneFrame, so Update stays idle until that delegate has run. The argument
    /// picks which ghost prefab is loaded.
    /// </summary>
    public void Init(bool isFemaleAvatar)
    {
        Transform MyTransform = transform;

        MaxGameObjPreCached = 6;

        GhostContainer = new GameObject(name + "_Ghost");
        GhostObjs = new Ghosts[MaxGameObjPreCached];
        m_iPartNum = 1;
        MeshName = new string[m_iPartNum];
        bParts = new bool[m_iPartNum];

        for (int i = 0; i < m_iPartNum; ++i)
        {
            MeshName[i] = "Hips";
            bParts[i] = false;
        }

        // The loaded instance becomes slot 0 and the template for the other slots, so Instantiate
        // also clones its added MeshCopy component.
        GameObject characterObj = Instantiate(Resources.Load(isFemaleAvatar ? "PC/Base/PC/char_f_move_avatar_ghost" : "PC/Base/PC/char_move_avatar_ghost")) as GameObject;
        
        characterObj.AddComponent<MeshCopy>().Init(GetComponent<SkinnedMeshRenderer>());

        CDaemon.CallAfterOneFrame(
        delegate
        {
            //建立ghost trail pool
            for (int i = 0; i < MaxGameObjPreCached; ++i)
            {
                GhostObjs[i] = new Ghosts();
                GhostObjs[i].GhostObj = i == 0 ? characterObj : Instantiate(characterObj);
                GhostObjs[i].GhostObj.name = "GhostObj";
                GhostObjs[i].GhostObj.transform.parent = GhostContainer.transform;
                GhostObjs[i].GhostObj.SetActive(false);
                GhostObjs[i].SkinnedMeshes = new SkinnedMeshRenderer[m_iPartNum];
                //檢查元件
                for (int j = 0; j < m_iPartNum; ++j)
                {
                    // Every part slot takes the renderer on the copy's root object.
                    Transform mesh = GhostObjs[i].GhostObj.transform;//player
                    if (mesh)//player
                    {
                        //取得mesh中的renderer
                        GhostObjs[i].SkinnedMeshes[j] = mesh.gameObject.GetComponent<Renderer>() as SkinnedMeshRenderer;//玩家
                        // Renderers start disabled; _GenerateOne enables only the parts chosen by
                        // Play.
                        GhostObjs[i].SkinnedMeshes[j].enabled = false;//玩家

                        for (int k = 0; k < GhostObjs[i].SkinnedMeshes[j].materials.Length; ++k)
                        {
                            // Renderer.materials returns this renderer's own material instances,
                            // so the shader swap and later tint changes affect one copy only.
                            GhostObjs[i].SkinnedMeshes[j].materials[k].shader = Shader.Find("Custom/GhostTrail");
                        }
                    }
                }
            }

            m_MainColor = new Color[m_iPartNum][];
            for (int j = 0; j < m_iPartNum; ++j)
            {
                Material[] mats = GhostObjs[0].SkinnedMeshes[j].materials;
                m_MainColor[j] = new Color[mats.Length];
                for (int k = 0; k < mats.Length; ++k)
                {
                    m_MainColor[j][k] = mats[k].GetColor("_TintColor");
                }
            }

            // Bones of the live character, which _ModifyGhostTransform copies onto each new copy.
            _RecursiveChildTransform(transform.Find("Reference"), ref CachedTransform);

            // Set last so Update never runs against a half-built pool.
            m_bInit = true;
        }
        );
    }
	
	/// <summary>
	/// Each frame: advance the spawn timer, count down the optional stop timer, count the active
	/// copies, age and fade them, then spawn one copy once more than fGenTimeStep has passed and
	/// spawning is on.
	/// </summary>
	void Update()
    {
        if (m_bInit == false)
            return;

        m_fGenTime += Time.deltaTime;

        //結束計時,如果有設定的話
        if (m_fStopTime > 0f)
        {
            m_fStopTime -= Time.deltaTime;

            if (m_fStopTime <= 0f)
            {
                this.Stop();
            }
        }

        iPartAlive = 0;

        //計算存活數量
        for (int i = 0; i < MaxGameObjPreCached; ++i)
        {
            //存在時,數量加1
            if (GhostObjs[i].GhostObj.activeSelf == true)
            {
                ++iPartAlive;
            }
        }

        _CheckGhostToKill();

        //時間進展
        if (m_fGenTime > m_Param.fGenTimeStep && m_bGenNew == true)
        {
            // Once the active count equals iCount, the copy shown longest (largest alive timer) is
            // retired at once, without fading, to make room.
            if (iPartAlive == m_Param.iCount)
            {
                int iIndex = -1;
                float fMax = float.MinValue;

                for (int i = 0; i < MaxGameObjPreCached; ++i)
                {
                    float fTimer = GhostObjs[i].GhostAliveTimer;
                    if (GhostObjs[i].GhostObj.activeSelf == true && fTimer > fMax)
                    {
                        iIndex = i;
                        fMax = fTimer;
                    }
                }

                _KillGhostAt(iIndex);
            }

            _GenerateOne();
            // Reset even if _GenerateOne found no free slot, so the next attempt waits a full
            // step.
            m_fGenTime = 0f;
        }
    }

    /// <summary>
    /// Alive timers grow for every slot, active or not. Once an active copy has been shown for
    /// fAliveTime, it fades with alpha 1 minus fade time over fFadeOutTime, clamped; for example,
    /// 0.1 s into a 0.25 s fade gives 0.6. When the fade time reaches fFadeOutTime, the slot
    /// returns to the pool.
    /// </summary>
    private void _CheckGhostToKill()
    {
        for (int i = 0; i < MaxGameObjPreCached; ++i)
        {
            GhostObjs[i].GhostAliveTimer += Time.deltaTime;
            //存活
            if (GhostObjs[i].GhostObj.activeSelf == true && GhostObjs[i].GhostAliveTimer >= m_Param.fAliveTime)
            {
                GhostObjs[i].bGhostFadeOut = true;
            }

            //虛無掉
            if (GhostObjs[i].bGhostFadeOut == true)
            {
                float t = 1.0f - Mathf.Min(GhostObjs[i].GhostFadeOutTimer, m_Param.fFadeOutTime) / m_Param.fFadeOutTime;
                for (int partNum = 0; partNum < m_iPartNum; ++partNum)
                {
                    _ModifyAlpha(partNum, GhostObjs[i].SkinnedMeshes[partNum], Mathf.Lerp(0f, 1f, t));
                }

                if (GhostObjs[i].GhostFadeOutTimer >= m_Param.fFadeOutTime)
                {
                    _KillGhostAt(i);
                }

                GhostObjs[i].GhostFadeOutTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Returns a slot to the pool: clears both timers and the fade flag, then hides the copy and
    /// disables its part renderers.
    /// </summary>
    private void _KillGhostAt(int index)
    {
        GhostObjs[index].GhostAliveTimer = 0f;
        GhostObjs[index].GhostFadeOutTimer = 0f;
        GhostObjs[index].bGhostFadeOut = false;
        GhostObjs[index].GhostObj.SetActive(false);
        for (int partNum = 0; partNum < m_iPartNum; ++partNum)
        {
            if (GhostObjs[index].SkinnedMeshes[partNum])
                GhostObjs[index].SkinnedMeshes[partNum].enabled = false;
        }
    }

    /// <summary>
    /// Takes the first inactive slot in array order and returns false if every slot is active. The
    /// copy is activated, posed from the live bones, then moved forward by fForwardShift along the
    /// character's facing.
    /// </summary>
    private bool _GenerateOne()
    {
        GameObject ghostObj = null;
        int ghostIndex = -1;
        for (int i = 0; i < GhostObjs.Length; ++i)
        {
            if (GhostObjs[i].GhostObj.activeSelf == false)
            {
                ghostObj = GhostObjs[i].GhostObj;
                ghostIndex = i;
                break;
            }
        }

        if (ghostObj == null)
            return false;

        //將殘影物件存活
        ghostObj.SetActive(true);
        //處理transform,自動呼叫
        _ModifyGhostTransform(ghostObj.transform.Find("Reference"));

        //沿角色前方推移殘影
        ghostObj.transform.position = ghostObj.transform.position + transform.forward * m_Param.fForwardShift;

        for (int i = 0; i < m_iPartNum; ++i)
        {
            if (bParts[i])
            {
                GhostObjs[ghostIndex].SkinnedMeshes[i].enabled = true;
                // Enabled parts start at full alpha, scaled by m_fMaxAlpha.
                _ModifyAlpha(i, GhostObjs[ghostIndex].SkinnedMeshes[i], 1f);
            }
        }

        GhostObjs[ghostIndex].GhostAliveTimer = 0f;

        return true;
    }

    /// <summary>
    /// Writes _TintColor into every material on the renderer, with alpha equal to the given value
    /// times m_fMaxAlpha. A material without that property logs an error, and nothing changes.
    /// </summary>
    private void _ModifyAlpha(int partNum, SkinnedMeshRenderer mr, float alpha)
    {
        if (!mr.material.HasProperty("_TintColor"))
        {
            Debug.LogError("no fount _TineColor", mr);
            return;
        }
        Color color = mr.material.GetColor("_TintColor");

        // 設定殘影的顏色參數?
        color = m_Param.color;
        // Red at or below 1 means an explicit colour, clamped to 0..1 and shared by all materials.
        // Above 1, each material keeps its cached tint from m_MainColor and only its alpha
        // changes.
        if (color.r <= 1.0f)
        {
            color.r = Mathf.Clamp(color.r, 0f, 1f);
            color.g = Mathf.Clamp(color.g, 0f, 1f);
            color.b = Mathf.Clamp(color.b, 0f, 1f);
            color.a = alpha * m_fMaxAlpha;

            for (int i = 0; i < mr.materials.Length; ++i)
            {
                mr.materials[i].SetColor("_TintColor", color);
            }
        }
        else
        {
            for (int i = 0; i < mr.materials.Length; ++i)
            {
                color = m_MainColor[partNum][i];
                color.a = alpha * m_fMaxAlpha;
                mr.materials[i].SetColor("_TintColor", color);
            }
        }
    }

    /// <summary>
    /// Each transform under the copy's Reference whose name is in CachedTransform takes that bone's
    /// world position, rotation and local scale. One named T_R gets zero scale, and one named like
    /// an enabled part is further multiplied by fScale. Transforms with unmatched names are left as
    /// they are.
    /// </summary>
    private void _ModifyGhostTransform(Transform ghostTrans)//負責生成後的殘影處理
    {
        List<Transform> trans = new List<Transform>();
        _RecursiveChildTransform(ghostTrans, ref trans);//遞迴法去搜尋底下所有Transform

        for (int i = 0; i < trans.Count; ++i)
        {
            Transform origT;
            if (CachedTransform.TryGetValue(trans[i].name, out origT) == false || origT == null)
                continue;

            trans[i].position = origT.position;
            trans[i].rotation = origT.rotation;

            trans[i].localScale = (trans[i].name == "T_R") ? Vector3.zero : origT.localScale;

            for (int j = 0; j < m_iPartNum; ++j)
            {
                if (trans[i].name == MeshName[j] && bParts[j] == true)//設定放大比例
                {
                    trans[i].localScale *= m_Param.fScale;
                }
            }
        }
    }

    /// <summary>
    /// Depth-first walk, parent before children, starting with t itself.
    /// </summary>
    private void _RecursiveChildTransform(Transform t, ref List<Transform> trans)//遞迴式的去搜所有transfom
    {
        trans.Add(t);

        for (int i = 0; i < t.childCount; ++i)
        {
            _RecursiveChildTransform(t.GetChild(i), ref trans);
        }
    }
    /// <summary>
    /// Same walk into a name map; a later transform with a repeated name replaces the earlier one.
    /// </summary>
    private void _RecursiveChildTransform(Transform t, ref Dictionary<string, Transform> trans)//遞迴式的去搜所有transfom
    {
        trans[t.name] = t;

        for (int i = 0; i < t.childCount; ++i)
        {
            _RecursiveChildTransform(t.GetChild(i), ref trans);
        }
    }

    /// <summary>
    /// If Init has never run, it is called with false, but the pool is only ready after its
    /// deferred step, so early frames spawn nothing. Resets the spawn timer and rebuilds bParts
    /// from sPart; names not in MeshName are ignored.
    /// </summary>
    public void Play(GhostGenParam param)
    {
        if (m_bInit == false && GhostContainer == null)
        {
            Init(false);
        }

        m_Param = param;
        m_bGenNew = true;
        m_fGenTime = 0f;

        for (int j = 0; j < m_iPartNum; ++j)
        {
            bParts[j] = false;
        }

        for (int i = 0; i < m_iPartNum; ++i)
        {
            for (int j = 0; j < m_Param.sPart.Count; ++j)
            {
                if (m_Param.sPart[j] == MeshName[i])
                {
                    bParts[i] = true;
                }
            }
        }
    }

    /// <summary>
    /// Halts spawning only; active copies keep ageing and fade out in Update.
    /// </summary>
    public void Stop()
    {
        m_bGenNew = false;
    }

    public void Reset()
    {

    }

    /// <summary>
    /// Hides every copy and disables its renderers at once, without resetting timers. Returns early
    /// if Init has not made the pool yet.
    /// </summary>
    public void Clear()
    {
        if (GhostObjs == null)
            return;

        Stop();

        for (int i = 0; i < GhostObjs.Length; ++i)
        {
            if (GhostObjs[i].GhostObj)
            {
                GhostObjs[i].GhostObj.SetActive(false);
                for (int partNum = 0; partNum < m_iPartNum; ++partNum)
                {
                    GhostObjs[i].SkinnedMeshes[partNum].enabled = false;
                }
            }
        }
    }

    void OnEnable() { }
    /// <summary>
    /// Disabling the character hides its trail.
    /// </summary>
    void OnDisable() { Clear(); }

    /// <summary>
    /// Destroying the container also removes the pooled copies parented under it.
    /// </summary>
    void OnDestroy()
    {
        if (GhostContainer != null)
            Destroy(GhostContainer);
    }
}
