/*
 * Builds and drives a player avatar in two forms: the character alone (mode 1) or the character
 * parented onto a horse (mode 2), with mode 0 meaning nothing is built yet. Equipped item ids are
 * turned by _LoadPart into per-slot mesh, material and bone-name data in m_vParts.
 * _CombineCharacterModel and _CombinHorseModel merge that data into one skinned mesh on a base
 * skeleton prefab, move its materials to Silhouetted shaders with a rim color and attach effect
 * objects. SwitchSingleMode and SwitchKnightMode own the rebuild order and carry the pose across,
 * while _CalculateAttr folds level, attribute levels, equipment, friend bonuses and influence
 * units into m_Attr. The remaining members read or adjust that array, the gauges and the active
 * model's transform, and save or restore equipment and attributes as JSON.
 */
using UnityEngine;
using System.Collections.Generic;
public class CPlayer : MonoBehaviour
{
	/// <summary>
	/// Base skeleton that hosts the combined character mesh; _CreateCharacterModel replaces it
	/// whole, and in mode 2 it is parented to a bone of m_pHorse.
	/// </summary>
	private GameObject m_pCharacter;
	/// <summary>
	/// Horse skeleton with its own combined mesh; it is only built for mode 2, and SwitchSingleMode
	/// destroys it.
	/// </summary>
	private GameObject m_pHorse;
	/// <summary>
	/// Every effect instance made by _BindEquipSFX, for character and horse alike.
	/// _CombineCharacterModel destroys and clears the whole list, so in knight mode the horse must
	/// be combined after the character for its effects to survive.
	/// </summary>
	private List<GameObject> m_vEquipSFX = new List<GameObject> ();
	/// <summary>
	/// Mesh data per slot 0-6, indexed like m_iEquipID: slots 0-4 are armor, 5 and 6 the two weapon
	/// slots. A slot's lists stay null until _LoadPart first fills it, which Release relies on to
	/// skip it.
	/// </summary>
	private SPart[] m_vParts = new SPart[7];
	/// <summary>
	/// Attribute array indexed by CHAR_ATTR; _CalculateAttr reads index 0 as the key into the level
	/// table.
	/// </summary>
	public int[] m_Attr = new int[33];
	/// <summary>
	/// Equipped item ids: 0-4 armor, 5 and 6 weapons, 7 the horse. CheckEquipID replaces invalid
	/// ids with table defaults.
	/// </summary>
	public int[] m_iEquipID = new int[8];
	/// <summary>
	/// 0 before any model is built, 1 for the character alone, 2 for character on horse; ReadyUse,
	/// the transform accessors and every rebuild path branch on it.
	/// </summary>
	protected int m_iMode;
	/// <summary>
	/// Chooses the battle prefabs over the shop prefabs when base models are created; only
	/// SetEnterFightState sets it.
	/// </summary>
	protected bool m_bFighting;
	public long m_lExp;
	public int m_iCurrentWeapon;
	/// <summary>
	/// Float twin of the anger gauge in m_Attr; it keeps the fraction that AddAngreeGauge drops
	/// when writing the int copy.
	/// </summary>
	protected float m_fAngreGauge;
	/// <summary>
	/// _CalculateAttr overwrites this and the other gauge rates from the misc table, so these
	/// initializers only hold until the first calculation.
	/// </summary>
	protected float m_fAngreGaugeChargeSpeed = 1f;
	protected float m_fAngreGaugeSuperSkillCost = 10.0f;
	protected float m_fKnightGauge;
	protected float m_fKnightGaugeChargeSpeed = 1.0f;
	protected float m_fKnightGaugeDeclineSpeed = 1.0f;
	/// <summary>
	/// Effects run during _CalculateAttr, after the flat sums and before the percentage scaling;
	/// outside code reaches the list through vInfluenceManager.
	/// </summary>
	protected List<InfluenceUnit> m_vInfluenceManager = new List<InfluenceUnit> ();
	/// <summary>
	/// Six friend bonus values that _CalculateAttr adds, each to a fixed attribute index.
	/// </summary>
	protected int[] m_FriendBonus = new int[6];
	/// <summary>
	/// Suit flags below are set by _CheckSuitMode or ReLoadAvatar from the equipped items.
	/// </summary>
	private bool bSuitMode;
	private bool bFemaleSuit;
	/// <summary>
	/// Female state (1) or not (0) of the current base skeleton; _CombineCharacterModel compares it
	/// with the suit state to know when the skeleton must be rebuilt.
	/// </summary>
	private int iAvatarMode;
	public float DodgeCDCounter;
	public float DodgeCDMax;
	/// <summary>
	/// Ready to use
	/// </summary>
	public bool ReadyUse {
		get {
			// Mode 0 means no model exists. Mode 1 needs only the character; any other mode needs
			// both objects, and Unity's object test also treats destroyed objects as missing.
			if (m_iMode == 0)
				return false;

			if ((m_iMode == 1) && (m_pCharacter))
				return true;

			if ((!m_pCharacter) || (!m_pHorse))
				return false;

			return true;
		}
	}
	/// <summary>
	/// Clears influence units and each loaded slot's lists; slots never loaded still have null
	/// lists and are skipped. Item ids are kept, so a later _LoadPart with the same id still
	/// returns early.
	/// </summary>
	protected void Release ()
	{
		m_vInfluenceManager.Clear ();
		for (int i = 0; i != m_vParts.Length; i++) {
			if (m_vParts [i].m_vCombineInstances == null)
				continue;
			m_vParts [i].m_vCombineInstances.Clear ();
			m_vParts [i].m_vMaterials.Clear ();
			m_vParts [i].m_vBones.Clear ();
		}
	}
	protected bool _IsFemaleWeapon (int itemID)
	{
		return false;
	}
	public bool IsSuitMode ()
	{
		return bSuitMode;
	}
	public bool IsFemaleSuit ()
	{
		return bFemaleSuit;
	}
	protected void _EnableSuitMode (bool b)
	{
		bSuitMode = b;
	}
	protected void _EnableFemaleSuit (bool b)
	{
		bFemaleSuit = b;
	}
	protected bool _IsSuitItem (int iItemID)
	{
		if (CItemTable.IsSuitItem (iItemID))
			return true;
		return false;
	}
	/// <summary>
	/// Only the four ids from 30904 to 30907 count as female suit items; _LoadPart also builds
	/// their material paths differently.
	/// </summary>
	public bool _IsFemaleSuitItem (int iItemID)
	{
		if ((iItemID >= 30904) && (iItemID <= 30907))
			return true;
		return false;
	}
	/// <summary>
	/// Recomputes both suit flags from slots 0-4, preferring the item id already loaded into a slot
	/// and falling back to the equipped id while the slot still holds 0. The first suit item found
	/// decides both flags, so a female suit item after a non-female one is not seen.
	/// </summary>
	protected void _CheckSuitMode ()
	{
		_EnableSuitMode (false);
		_EnableFemaleSuit (false);
		for (int i = 0; i != 5; i++) {
			int iItemID = (m_vParts [i].m_iItemID == 0) ? m_iEquipID [i] : m_vParts [i].m_iItemID;
			if (_IsSuitItem (iItemID)) {
				_EnableSuitMode (true);
				if (_IsFemaleSuitItem (iItemID))
					_EnableFemaleSuit (true);
				break;
			}
		}
	}
	/// <summary>
	/// Builds resource paths for a slot's item and hands them to the overload below. It returns at
	/// once when the slot already holds this item unless bForceLoad is set; the item must exist in
	/// the item table, as the lookup is unguarded.
	/// </summary>
	protected void _LoadPart (int index, int item_id, bool bForceLoad = false)
		{
		if (m_vParts [index].m_iItemID == item_id && bForceLoad == false)
			return;

		string part_path = string.Empty;
		string material_path = string.Empty;

		string modelname = CommonData.m_pItemTable.m_mapEntry [item_id].m_sModelName;
		switch (index) {
		case 0:
		case 1:
		case 2:
		case 3:
			// Armor folders are named by the first nine characters of the model name, so these
			// names need at least nine characters; a model named ABCDEFGHI_01 loads
			// PC/ABCDEFGHI/ABCDEFGHI_01 with its material from
			// PC/ABCDEFGHI/Materials/ABCDEFGHI_01.
			part_path = "PC/" + modelname.Substring (0, 9) + "/" + modelname;
			material_path = "PC/" + modelname.Substring (0, 9) + "/Materials/" + modelname;
			break;
		case 4:
			part_path = "PC/back/" + modelname;
			material_path = "PC/back/Materials/" + modelname;
			// Only the back piece's prefab gets the _f suffix while a female suit is active; its
			// material path stays the same.
			if (IsFemaleSuit ())
				part_path = part_path + "_f";
			break;
		case 5:
		case 6:
			// Weapon folder by part id: 1 sword, 2 spear, 6 db, anything else lance.
			if (CommonData.m_pItemTable.m_mapEntry [item_id].m_iPartID == 1)
				part_path = "PC/weapon/sword/";
			else if (CommonData.m_pItemTable.m_mapEntry [item_id].m_iPartID == 2)
				part_path = "PC/weapon/spear/";
            else if (CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID == 6)
				part_path = "PC/weapon/db/";
			else
				part_path = "PC/weapon/lance/";

			material_path = part_path + "Materials/" + modelname;
			part_path = part_path + modelname;

			// For part id 6 the material path is only the folder; the overload appends each
			// renderer's name to it.
			if (CommonData.m_pItemTable.m_mapEntry [item_id].m_iPartID == 6)
				material_path = "PC/weapon/db/Materials/";
			break;
		}

		// Female suit items likewise get a bare material folder, with renderer names added per
		// renderer in the overload; this replaces whatever the slot branch set.
		if (_IsFemaleSuitItem (item_id))
			material_path = material_path = "PC/" + modelname.Substring (0, 9) + "/Materials/";
		_LoadPart (index, item_id, part_path, material_path);
	}
	/// <summary>
	/// Instantiates the part prefab only long enough to harvest its skinned meshes, then destroys
	/// it. It keeps materials, one CombineInstance per submesh and bone names rather than
	/// Transforms, because the copy's bones vanish with it; _CombineCharacterModel matches the
	/// names against the base skeleton.
	/// </summary>
	private void _LoadPart (int index, int item_id, string part_path, string material_path)
	{
		Object t = Resources.Load (part_path);
		// A missing prefab leaves the slot's item id and lists untouched, so a later call for the
		// same id tries again.
		if (t == null) {			
			Debug.LogError ("\"" + part_path + "\" not found");
			return;
		}
	
		GameObject gPart = (GameObject)GameObject.Instantiate (Resources.Load<GameObject> (part_path));

		// The id is recorded before any renderer is processed, so the slot counts as loaded even
		// when none of its renderers finds a material.
		m_vParts [index].m_iItemID = item_id;
		// Lists are created on first use and cleared afterwards, so a slot never mixes data from
		// two items.
		if (m_vParts [index].m_vCombineInstances == null)
			m_vParts [index].m_vCombineInstances = new List<CombineInstance> ();
		else
			m_vParts [index].m_vCombineInstances.Clear ();

		if (m_vParts [index].m_vMaterials == null)
			m_vParts [index].m_vMaterials = new List<Material> ();
		else
			m_vParts [index].m_vMaterials.Clear ();

		if (m_vParts [index].m_vBones == null)
			m_vParts [index].m_vBones = new List<string> ();
		else
			m_vParts [index].m_vBones.Clear ();

		// Passing true includes inactive children, so disabled renderers in the prefab are
		// harvested too.
		SkinnedMeshRenderer[] vSkinMesh = gPart.GetComponentsInChildren<SkinnedMeshRenderer> (true);
		foreach (SkinnedMeshRenderer skin in vSkinMesh) {
			//用ItemTable指定材質
			string t_material_path = material_path;
			if (_IsFemaleSuitItem (item_id))
				t_material_path = t_material_path + skin.name;
			if (CommonData.m_pItemTable.m_mapEntry [item_id].m_iPartID == 6) {
				if ((index == 5) || (index == 6))
					t_material_path = t_material_path + skin.name;
			}

			Material material = (Material)Resources.Load (t_material_path, typeof(Material));
			// A renderer without a matching material is skipped whole: none of its submeshes or
			// bones is collected.
			if (!material)
				continue;
			
			skin.material = material;
			// Materials, submeshes and bone names are appended in renderer order, the order the
			// combine step reads them back in.
			m_vParts [index].m_vMaterials.AddRange (skin.materials);
			
			for (int i = 0; i < skin.sharedMesh.subMeshCount; i++) {
				CombineInstance ci;
				ci = new CombineInstance ();
				ci.mesh = skin.sharedMesh;
				ci.subMeshIndex = i;
				m_vParts [index].m_vCombineInstances.Add (ci);
			}
			foreach (Transform bone in skin.bones)
				m_vParts [index].m_vBones.Add (bone.name);
		}

		GameObject.Destroy (gPart);
	}
	/// <summary>
	/// Replaces the base skeleton with a prefab chosen by mode, fighting flag and female suit
	/// state, then combines the parts onto it. Callers set m_iMode to 1 or 2 first, as only those
	/// modes create a new object.
	/// </summary>
	private void _CreateCharacterModel ()
	{
		GameObject.Destroy (m_pCharacter);
		// Refreshed before choosing the prefab so the skeleton matches the current suit state.
		_CheckSuitMode ();

		if (m_iMode == 1) {								// single
			if (m_bFighting) {
				if (IsFemaleSuit ())
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PC/char_f_move_avatar"));
				else
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PC/char_move_avatar"));
			} else {
				if (IsFemaleSuit ())
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PCShop/char_f_move_avatar_shop"));
				else
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PCShop/char_move_avatar_shop"));
			}
		} else if (m_iMode == 2) {						// mix
			if (m_bFighting) {	
				if (IsFemaleSuit ())
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PC/char_f_move_mixed_driver_avatar"));
				else
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PC/char_move_mixed_driver_avatar"));
			} else {
				if (IsFemaleSuit ())
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PCShop/char_f_move_mixed_driver_avatar_shop"));
				else
					m_pCharacter = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PCShop/char_move_mixed_driver_avatar_shop"));
			}
		}
		// Remembers which skeleton was built; a later combine that finds a different female state
		// rebuilds instead of combining.
		iAvatarMode = (IsFemaleSuit ())?1:0;
		// Adds the renderer that will hold the combined mesh; the prefab is expected to carry an
		// AnimationHandler, which is given this player.
		m_pCharacter.AddComponent<SkinnedMeshRenderer> ();
		((m_pCharacter.GetComponent (typeof(AnimationHandler)) as AnimationHandler)).playerObject = this;
		_CombineCharacterModel ();
	}
	/// <summary>
	/// Merges slots 0-4 (filtered by suit mode) and the weapon in hand into one mesh on
	/// m_pCharacter, resolving stored bone names against its skeleton, then switches materials to
	/// Silhouetted shaders and rebinds armor effects. The parts must already be loaded by
	/// _LoadPart.
	/// </summary>
	protected void _CombineCharacterModel ()
	{
		List<CombineInstance> vCombineInstances = new List<CombineInstance> ();
		List<Material> vMaterials = new List<Material> ();
		List<Transform> vBones = new List<Transform> ();
		SkinnedMeshRenderer charSkin = m_pCharacter.GetComponent<SkinnedMeshRenderer> ();
		Transform[] charBones = m_pCharacter.GetComponentsInChildren<Transform> ();
		_CheckSuitMode ();
		// When the female state no longer matches the skeleton, a forced mode switch rebuilds it
		// and calls back into this method once they agree, so this call stops here. Equipping a
		// female suit while iAvatarMode is 0 gives 1 against 0 and triggers that rebuild.
		if ((IsFemaleSuit () ? 1 : 0) != iAvatarMode) {
			if (m_iMode == 1)
				SwitchSingleMode (true);
			else if (m_iMode == 2)
				SwitchKnightMode (true);
			return;
		}

		for (int i = 0; i != 5; i++) {
			// In suit mode only slot 1 is drawn, plus slot 4 when the suit is female; outside suit
			// mode all five slots are. So a male suit shows slot 1 alone, a female suit slots 1
			// and 4.
			if (IsSuitMode () && (i != 1)) {
				if (!IsFemaleSuit ())
					continue;
				if (i != 4)
					continue;
			}

			vMaterials.AddRange (m_vParts [i].m_vMaterials);
			vCombineInstances.AddRange (m_vParts [i].m_vCombineInstances);
			// Each stored bone name takes the first skeleton Transform with that name; a name the
			// skeleton lacks adds no bone.
			foreach (string bonename in m_vParts[i].m_vBones)
            {
                for(int b=0;b<charBones.Length;b++)
                {
                    Transform bone = charBones[b];
					if (bone.name != bonename)
						continue;
					vBones.Add (bone);
					break;
				}
			}
		}

		// Slot 5 is drawn unless the weapon in hand equals the id in slot 6, so only one weapon is
		// combined at a time.
		int iWeaponID = 5;												

		if (m_iCurrentWeapon == m_iEquipID[6])	
			iWeaponID = 6;

		vMaterials.AddRange (m_vParts [iWeaponID].m_vMaterials);
		vCombineInstances.AddRange (m_vParts [iWeaponID].m_vCombineInstances);
		foreach (string bonename in m_vParts[iWeaponID].m_vBones) {
            for (int b = 0; b < charBones.Length; b++)
            {
                Transform bone = charBones[b];
				if (bone.name != bonename)
					continue;
				vBones.Add (bone);
				break;
			}
		}

		if (charSkin.sharedMesh == null)
			charSkin.sharedMesh = new Mesh ();
		// mergeSubMeshes false keeps one submesh per CombineInstance so each can take its own
		// material; useMatrices false ignores the source transforms.
		charSkin.sharedMesh.CombineMeshes (vCombineInstances.ToArray (), false, false);
		charSkin.bones = vBones.ToArray ();
		charSkin.materials = vMaterials.ToArray ();

		// Materials already on a Silhouetted shader are skipped entirely, rim color included; the
		// rest get a mapped shader, with Silhouetted/Diffuse for any name not listed, and then the
		// rim color.
		for (int j = 0; j < charSkin.sharedMaterials.Length; j++) {
			if (charSkin.sharedMaterials [j].shader.name.Contains ("Silhouetted")) {
				continue;
			} else if (charSkin.sharedMaterials [j].shader.name == "Particles/Alpha Blended") {
				charSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Particles/Alpha Blended");
			} else if (charSkin.sharedMaterials [j].shader.name == "Legacy Shaders/Transparent/Cutout/VertexLit") {
				charSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Cutout/VertexLit");
			} else if (charSkin.sharedMaterials [j].shader.name == "Legacy Shaders/Transparent/Diffuse") {
				charSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Transparent/Diffuse");
			} else if (charSkin.sharedMaterials [j].shader.name == "Legacy Shaders/Transparent/Cutout/Diffuse") {
				charSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Cutout/Diffuse");
			} else {
				charSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Diffuse");
			}
			charSkin.sharedMaterials [j].SetColor ("_RimColor", new Color (.5f, 1f, 1f, .3f));
		}

		// The effects bound by the last combine are removed first, so a recombine doesn't stack them.
		foreach (GameObject gEquipSFX in m_vEquipSFX)
			GameObject.Destroy (gEquipSFX);
		m_vEquipSFX.Clear ();
		// Effects are bound from the ids loaded into m_vParts, not from m_iEquipID.
		_BindEquipSFX (m_vParts [0].m_iItemID, m_pCharacter);
		_BindEquipSFX (m_vParts [1].m_iItemID, m_pCharacter);
		_BindEquipSFX (m_vParts [2].m_iItemID, m_pCharacter);
		_BindEquipSFX (m_vParts [3].m_iItemID, m_pCharacter);
		_BindEquipSFX (m_vParts [4].m_iItemID, m_pCharacter);
	}
	/// <summary>
	/// Replaces the horse skeleton, picked by the fighting flag, and combines the horse item from
	/// equip slot 7 onto it.
	/// </summary>
	private void _CreateHorseModel ()
	{
		GameObject.Destroy (m_pHorse);

		if (m_bFighting) {
			m_pHorse = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PC/char_move_mixed_avatar"));
		} else {
			m_pHorse = (GameObject)GameObject.Instantiate (Resources.Load ("PC/Base/PCShop/char_move_mixed_avatar_shop"));
		}

		m_pHorse.AddComponent<SkinnedMeshRenderer> ();
		((m_pHorse.GetComponent (typeof(AnimationHandler)) as AnimationHandler)).playerObject = this;
		_CombinHorseModel (m_iEquipID [7]);
	}
	/// <summary>
	/// Does the work of _LoadPart and the combine in one pass for a single horse item: the
	/// temporary copy stays alive until its bones are matched by name against the horse skeleton.
	/// Every renderer uses the one material named after the model, renderers without it are
	/// skipped, and the item must exist in the item table.
	/// </summary>
	protected void _CombinHorseModel (int item_id)
	{
		string modelname = CommonData.m_pItemTable.m_mapEntry [item_id].m_sModelName;
		string part_path = "PC/Vehicle/" + modelname;
		string material_path = "PC/Vehicle/Materials/" + modelname;
		GameObject gPart = (GameObject)GameObject.Instantiate (Resources.Load (part_path));

		List<CombineInstance> vCombineInstances = new List<CombineInstance> ();
		List<Material> vMaterials = new List<Material> ();
		List<Transform> vBones = new List<Transform> ();
		SkinnedMeshRenderer horseSkin = m_pHorse.GetComponent<SkinnedMeshRenderer> ();
		Transform[] horseBones = m_pHorse.GetComponentsInChildren<Transform> ();

		SkinnedMeshRenderer[] vSkinMesh = gPart.GetComponentsInChildren<SkinnedMeshRenderer> (true);

		foreach (SkinnedMeshRenderer skin in vSkinMesh) {
			Material material = (Material)Resources.Load (material_path, typeof(Material));
			if (!material)
				continue;

			skin.material = material;
			vMaterials.AddRange (skin.materials);

			for (int i = 0; i < skin.sharedMesh.subMeshCount; i++) {
				CombineInstance ci;
				ci = new CombineInstance ();
				ci.mesh = skin.sharedMesh;
				ci.subMeshIndex = i;
				vCombineInstances.Add (ci);
			}

			foreach (Transform bone in skin.bones) {
                for (int b = 0; b < horseBones.Length; b++)
                {
                    Transform horseBone = horseBones[b];
					if (horseBone.name != bone.name)
						continue;
					vBones.Add (horseBone);
					break;
				}
			}
		}

		GameObject.Destroy (gPart);
		if (horseSkin.sharedMesh == null)
			horseSkin.sharedMesh = new Mesh ();
		horseSkin.sharedMesh.CombineMeshes (vCombineInstances.ToArray (), false, false);
		horseSkin.bones = vBones.ToArray ();
		horseSkin.materials = vMaterials.ToArray ();

		for (int j = 0; j < horseSkin.sharedMaterials.Length; j++) {
			if (horseSkin.sharedMaterials [j].shader.name.Contains ("Silhouetted")) {
				continue;
			} else if (horseSkin.sharedMaterials [j].shader.name == "Particles/Alpha Blended") {
				horseSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Particles/Alpha Blended");
			} else if (horseSkin.sharedMaterials [j].shader.name == "Legacy Shaders/Transparent/Cutout/VertexLit") {
				horseSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Cutout/VertexLit");
			} else if (horseSkin.sharedMaterials [j].shader.name == "Legacy Shaders/Transparent/Diffuse") {
				horseSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Transparent/Diffuse");
			} else if (horseSkin.sharedMaterials [j].shader.name == "Legacy Shaders/Transparent/Cutout/Diffuse") {
				horseSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Cutout/Diffuse");
			} else {
				horseSkin.sharedMaterials [j].shader = Shader.Find ("Silhouetted/Diffuse");
			}
			horseSkin.sharedMaterials [j].SetColor ("_RimColor", new Color (.5f, 1f, 1f, .3f));
		}

		// These effects go into m_vEquipSFX as well, so a later character combine removes them.
		_BindEquipSFX (item_id, m_pHorse);
	}
	/// <summary>
	/// Rebuilds derived attributes in a fixed order: clear, base values from the level table,
	/// attribute-level bonuses, flat item sums, friend bonuses, influence units, then percentage
	/// scaling and gauge rates. The level lookup has no ContainsKey check, so m_Attr[0] must be a
	/// key of the level table.
	/// </summary>
	protected void _CalculateAttr ()
	{
		int iLevel = m_Attr [0];
		CPlayerLevelEntry entry = CommonData.m_pPlayerLevelTable.m_mapEntry [iLevel];

		// Clears the CHAR_ATTR range from ePower to eKnightChargeBonus inclusive before sums are
		// added; entries outside it keep their values.
		for (int i = (int)CHAR_ATTR.ePower; i != (int)CHAR_ATTR.eKnightChargeBonus + 1; i++)
			m_Attr [i] = 0;

		m_Attr [(int)CHAR_ATTR.eMaxHP] = entry.m_iMaxHP;
		m_Attr [(int)CHAR_ATTR.ePower] = entry.m_iAtk;

		int iAtkAttrId = m_Attr [(int)CHAR_ATTR.eAtkAttrLevId];
		// An attribute-level id of 0 or below means none; each positive id reads one column of its
		// row: attack into ePower, max HP, penetrate into eAtkBonus, armor into eArmor.
		if (iAtkAttrId > 0) {
			int iAtk = CommonData.m_pPlayerAttrLevelTable.m_mapEntry [iAtkAttrId].m_iAtk;
			m_Attr [(int)CHAR_ATTR.ePower] += iAtk;
		}

		int iHpBonusAttrId = m_Attr [(int)CHAR_ATTR.eHpAttrLevId];
		if (iHpBonusAttrId > 0) {
			int iHpBonus = CommonData.m_pPlayerAttrLevelTable.m_mapEntry [iHpBonusAttrId].m_iMaxHP;
			m_Attr [(int)CHAR_ATTR.eMaxHP] += iHpBonus;
		}

		int iPenBonusAttrId = m_Attr [(int)CHAR_ATTR.eHurtBonusAttrLevId];
		if (iPenBonusAttrId > 0) {
			int iPenBonus = CommonData.m_pPlayerAttrLevelTable.m_mapEntry [iPenBonusAttrId].m_iPenetrate;
			m_Attr [(int)CHAR_ATTR.eAtkBonus] += iPenBonus;
		}

		int iCritBonusAttrId = m_Attr [(int)CHAR_ATTR.eCrBonusAttrLevId];
		if (iCritBonusAttrId > 0) {
			int iCritBonus = CommonData.m_pPlayerAttrLevelTable.m_mapEntry [iCritBonusAttrId].m_iArmor;
			m_Attr [(int)CHAR_ATTR.eArmor] += iCritBonus;
		}

		// Armor slots 0-4 add every stat column; ids not in the item table, including 0, add
		// nothing.
		for (int i = 0; i != 5; i++) {
			if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)i])) {
				ItemTableEntry entry1 = CommonData.m_pItemTable.m_mapEntry [m_iEquipID [(int)i]];
				m_Attr [(int)CHAR_ATTR.eMaxHP] += entry1.m_iMaxHP;
				m_Attr [(int)CHAR_ATTR.ePower] += entry1.m_iAtk;
				//Normal Equip
				//BONUS_ATTR
				m_Attr [(int)CHAR_ATTR.eDef] += entry1.m_iDef;
				m_Attr [(int)CHAR_ATTR.eAtkBonus] += entry1.m_iPenetrate;
				m_Attr [(int)CHAR_ATTR.eArmor] += entry1.m_iArmor;
				m_Attr [(int)CHAR_ATTR.eMoveSpeedBonus] += entry1.m_iMoveSpeed;
				m_Attr [(int)CHAR_ATTR.eAtkSpeedBonus] += entry1.m_iAtkSpeed;
				m_Attr [(int)CHAR_ATTR.eAngerChargeBonus] += entry1.m_iAngryCharge;
				m_Attr [(int)CHAR_ATTR.eKnightChargeBonus] += entry1.m_iKnightCharge;
			}
		}
		// MainWeapon
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (m_iCurrentWeapon)) {
			// Only the weapon in hand counts, so ChangeWeapon recalculates after swapping.
			ItemTableEntry entry1 = CommonData.m_pItemTable.m_mapEntry [m_iCurrentWeapon];
			m_Attr [(int)CHAR_ATTR.eMaxHP] += entry1.m_iMaxHP;
			m_Attr [(int)CHAR_ATTR.ePower] += entry1.m_iAtk;
			//Normal Equip
			//BONUS_ATTR
			m_Attr [(int)CHAR_ATTR.eDef] += entry1.m_iDef;
			m_Attr [(int)CHAR_ATTR.eAtkBonus] += entry1.m_iPenetrate;
			m_Attr [(int)CHAR_ATTR.eArmor] += entry1.m_iArmor;
			m_Attr [(int)CHAR_ATTR.eMoveSpeedBonus] += entry1.m_iMoveSpeed;
			m_Attr [(int)CHAR_ATTR.eAtkSpeedBonus] += entry1.m_iAtkSpeed;
			m_Attr [(int)CHAR_ATTR.eAngerChargeBonus] += entry1.m_iAngryCharge;
			m_Attr [(int)CHAR_ATTR.eKnightChargeBonus] += entry1.m_iKnightCharge;
		}
		// Horse	
		if (IsKnightMode && CommonData.m_pItemTable.m_mapEntry.ContainsKey (m_iEquipID [7])) {
			// The horse adds stats only in mode 2, so switching modes needs a recalculation.
			ItemTableEntry entry1 = CommonData.m_pItemTable.m_mapEntry [m_iEquipID [7]];
			m_Attr [(int)CHAR_ATTR.eMaxHP] += entry1.m_iMaxHP;
			m_Attr [(int)CHAR_ATTR.ePower] += entry1.m_iAtk;
			//Normal Equip
			//BONUS_ATTR
			m_Attr [(int)CHAR_ATTR.eDef] += entry1.m_iDef;
			m_Attr [(int)CHAR_ATTR.eAtkBonus] += entry1.m_iPenetrate;
			m_Attr [(int)CHAR_ATTR.eArmor] += entry1.m_iArmor;
			m_Attr [(int)CHAR_ATTR.eMoveSpeedBonus] += entry1.m_iMoveSpeed;
			m_Attr [(int)CHAR_ATTR.eAtkSpeedBonus] += entry1.m_iAtkSpeed;
			m_Attr [(int)CHAR_ATTR.eAngerChargeBonus] += entry1.m_iAngryCharge;
			m_Attr [(int)CHAR_ATTR.eKnightChargeBonus] += entry1.m_iKnightCharge;
		}

		// FriendBonus
		m_Attr [17] += m_FriendBonus [0];
		// Together with the line above, friend bonus entries 0-5 go to index 17, eDef, index 23,
		// eHpBonus, eAngerChargeBonus and eKnightChargeBonus in that order.
		m_Attr [(int)CHAR_ATTR.eDef] += m_FriendBonus [1];
		m_Attr [23] += m_FriendBonus [2];
		m_Attr [(int)CHAR_ATTR.eHpBonus] += m_FriendBonus [3];
		m_Attr [(int)CHAR_ATTR.eAngerChargeBonus] += m_FriendBonus [4];
		m_Attr [(int)CHAR_ATTR.eKnightChargeBonus] += m_FriendBonus [5];

		// InfluenceUnit
		foreach (InfluenceUnit unit in m_vInfluenceManager) {
			// Units run after every flat sum and before the percentage scaling below.
			unit.DoEffect ();
		}

		// Percent bonuses are in units of 0.01 %: eHpBonus 2500 gives a factor of 1.25, so a max
		// HP of 4000 becomes 5000; a bonus of -10000 gives factor 0 and max HP 0.
		float fBonus = 1.0f + (m_Attr [(int)CHAR_ATTR.eHpBonus] * 0.0001f);
		m_Attr [(int)CHAR_ATTR.eMaxHP] = Mathf.RoundToInt (fBonus * m_Attr [(int)CHAR_ATTR.eMaxHP]);

		fBonus = 1.0f + (m_Attr [(int)CHAR_ATTR.eAngerChargeBonus] * 0.0001f);
		// Charge speed is misc entry 10000 parameter 2 scaled the same way; the float gauge is
		// reset from the stored int gauge, dropping any fraction.
		m_fAngreGaugeChargeSpeed = fBonus * CommonData.m_pMiscTable.m_mapEntry [10000].m_Params [2];
		m_fAngreGauge = m_Attr [(int)CHAR_ATTR.eAngleGauge];

		fBonus = 1.0f + (m_Attr [(int)CHAR_ATTR.eKnightChargeBonus] * 0.0001f);
		m_fKnightGaugeChargeSpeed = fBonus * CommonData.m_pMiscTable.m_mapEntry [10001].m_Params [2];
		// Knight decline speed is not scaled, and the anger super skill cost comes from entry
		// 10001 parameter 4.
		m_fKnightGaugeDeclineSpeed = CommonData.m_pMiscTable.m_mapEntry [10001].m_Params [3];
		m_fAngreGaugeSuperSkillCost = CommonData.m_pMiscTable.m_mapEntry [10001].m_Params [4];
		m_fKnightGauge = m_Attr [(int)CHAR_ATTR.eKnightGauge];
	}
	#region Save/Load

	/// <summary>
	/// Writes one field per EQUIP value and per CHAR_ATTR value except eAttrEnd, named by the enum
	/// names, plus currWeapon. m_lExp, the float gauges and the mode are not written.
	/// </summary>
	public string ToJson ()
	{
		JSONObject jo = new JSONObject ();

		foreach (EQUIP i in System.Enum.GetValues(typeof(EQUIP))) {
			jo.AddField (i.ToString (), m_iEquipID [(int)i]);
		}
		foreach (CHAR_ATTR i in System.Enum.GetValues(typeof(CHAR_ATTR))) {
			if (i != CHAR_ATTR.eAttrEnd)
				jo.AddField (i.ToString (), m_Attr [(int)i]);
		}
		jo.AddField ("currWeapon", m_iCurrentWeapon);
		
		return jo.ToString ();
	}

	/// <summary>
	/// Overwrites only the fields Serialize reports as read, so keys missing from the JSON leave
	/// current values in place. Nothing is rebuilt or recalculated here.
	/// </summary>
	public void FromJson (string json)
	{
		int iVal = 0;
		GLib.GUtJsSerializeRead s = new GLib.GUtJsSerializeRead (new JSONObject (json));
		foreach (EQUIP i in System.Enum.GetValues(typeof(EQUIP))) {
			if (s.Serialize (i.ToString (), ref iVal))
				m_iEquipID [(int)i] = iVal;
		}
		foreach (CHAR_ATTR i in System.Enum.GetValues(typeof(CHAR_ATTR))) {
			if (s.Serialize (i.ToString (), ref iVal))
				m_Attr [(int)i] = iVal;
		}
		if (s.Serialize ("currWeapon", ref iVal))
			m_iCurrentWeapon = iVal;

      
    }

	#endregion

	#region Switch State

	/// <summary>
	/// Sets the fighting flag, which takes effect at the next base model creation, fills current HP
	/// to max and zeroes both int gauges. The float gauges keep their values until _CalculateAttr
	/// rewrites them.
	/// </summary>
	public void SetEnterFightState ()
	{
		m_bFighting = true;
		
		m_Attr [(int)CHAR_ATTR.eCurrHp] = m_Attr [(int)CHAR_ATTR.eMaxHP];
		m_Attr [(int)CHAR_ATTR.eAngleGauge] = 0;
		m_Attr [(int)CHAR_ATTR.eKnightGauge] = 0;
	}
	/// <summary>
	/// Builds or rebuilds the character-only form. It returns early when already in mode 1 unless
	/// forced; the first build from mode 0 loads all seven part slots, while the horse comes
	/// separately from slot 7.
	/// </summary>
	public void SwitchSingleMode (bool bFroceSwitch = false)
	{
		// Refreshed first because _LoadPart reads IsFemaleSuit when building the back piece's
		// path.
		_CheckSuitMode ();
		if ((m_iMode == 1) && (bFroceSwitch == false))
			return;
		if (m_iMode == 0) {
			for (int i = 0; i != 7; i++) {
				_LoadPart (i, m_iEquipID [i], false);
			}
		}
		
		Vector3 position = new Vector3 ();
		Vector3 angle = new Vector3 ();
		// Coming from mounted mode, the rider takes the horse's pose before the horse is
		// destroyed; a forced rebuild in single mode keeps the character's own pose.
		if (m_iMode == 2) {
			position = m_pHorse.transform.position;
			angle = m_pHorse.transform.eulerAngles;
		} else if (m_iMode == 1) {
			position = m_pCharacter.transform.position;
			angle = m_pCharacter.transform.eulerAngles;
		} else {
			position = Vector3.zero;
			angle = Vector3.zero;
		}
		
		// The mode must change before _CreateCharacterModel, which picks the prefab from it.
		m_iMode = 1;
		_CreateCharacterModel ();
		// The horse goes after the new character exists; its pose was already captured above.
		GameObject.Destroy (m_pHorse);
		
		_BindDragSFX (m_iCurrentWeapon);

		m_pCharacter.transform.position = position;
		m_pCharacter.transform.eulerAngles = angle;
		
		// Recomputed after the switch because the horse's stats count only in mode 2.
		_CalculateAttr ();
		m_pCharacter.GetComponent<CCharacterAttr> ().m_Attr = m_Attr;

		// The corpse tag is set only when the component reports a PvP enemy; otherwise the
		// prefab's tag stays.
		if (m_pCharacter.GetComponent<CCharacterAttr> ().IsPvpEnemy) {
			m_pCharacter.tag = "corpse";
		}	
		
	}

	// 單人馬 控制用
	public void ActiveModel(bool active)
	{
		// Each model is toggled only when it exists and its active state differs.
		if(m_pCharacter && m_pCharacter.activeSelf != active){
			m_pCharacter.SetActive(active);
		}
		if(m_pHorse && m_pHorse.activeSelf != active){
			m_pHorse.SetActive(active);
		}
	}	
	/// <summary>
	/// Builds or rebuilds the mounted form: a new character skeleton, a new horse, and the
	/// character parented to a horse spine bone. Early return and first-load rules match
	/// SwitchSingleMode.
	/// </summary>
	public void SwitchKnightMode (bool bFroceSwitch = false)
	{
		_CheckSuitMode ();
	
		if ((m_iMode == 2) && (bFroceSwitch == false))
			return;
		
		if (m_iMode == 0) {
			for (int i = 0; i != 7; i++) {
				_LoadPart (i, m_iEquipID [i], false);
			}
		}

		Vector3 position = new Vector3 ();
		Vector3 angle = new Vector3 ();
		if (m_iMode == 1) {
			position = m_pCharacter.transform.position;
			angle = m_pCharacter.transform.eulerAngles;
		} else if (m_iMode == 2) {
			position = m_pHorse.transform.position;
			angle = m_pHorse.transform.eulerAngles;
		} else {
			position = Vector3.zero;
			angle = Vector3.zero;
		}

		m_iMode = 2;		// switch
		// Character before horse: _CombineCharacterModel clears m_vEquipSFX, so this order keeps
		// the effects _CreateHorseModel binds.
		_CreateCharacterModel ();
		_CreateHorseModel ();

		// If the horse prefab lacks this bone path, the character stays unparented and no drag
		// effects are bound.
		Transform reference = m_pHorse.transform.Find ("Reference/horse_hips/horse_Pelvis/horse_Spine/horse_Spine1");
		if (reference) {
			m_pCharacter.transform.parent = reference.gameObject.transform;

			_BindDragSFX (m_iCurrentWeapon);
		}

		// Only the horse is placed; the character moves with it through its parent bone.
		m_pHorse.transform.position = position;
		m_pHorse.transform.eulerAngles = angle;

		_CalculateAttr ();
		// The horse receives attributes only if it carries a CCharacterAttr.
		if (m_pHorse.GetComponent<CCharacterAttr> ()) {
			m_pHorse.GetComponent<CCharacterAttr> ().m_Attr = m_Attr;
			if (m_pHorse.GetComponent<CCharacterAttr> ().IsPvpEnemy) {
				m_pHorse.tag = "corpse";
			}		
		}


		// Frees assets no longer referenced after the old models are gone; the single-mode switch
		// does not call this.
		Resources.UnloadUnusedAssets ();	
	}
	public bool IsSingleMode {
		get {
			return (m_iMode == 1);
		}
	}
	public bool IsKnightMode {
		get {
			return (m_iMode == 2);
		}
	}
	/// <summary>
	/// Reloads parts from m_iEquipID and recombines the current mode without rebuilding skeletons.
	/// Suit flags are rescanned from equipped ids only and the scan stops only at a female suit
	/// item, so a non-female suit item earlier does not end it. The weapon in hand resets to slot
	/// 5.
	/// </summary>
	public void ReLoadAvatar ()
	{
		_EnableSuitMode (false);
		_EnableFemaleSuit (false);
		for (int i = 0; i < 5; i++) {
			int iItemID = m_iEquipID [i];
			if (_IsSuitItem (iItemID)) {
				_EnableSuitMode (true);
				if (_IsFemaleSuitItem (iItemID)) {
					_EnableFemaleSuit (true);
					break;
				}
			}
		}

		// Slots whose item is unchanged return early in _LoadPart, so only changed items are
		// reloaded.
		for (int i = 0; i != 7; i++) {
			_LoadPart (i, m_iEquipID [i], false);
		}

		m_iCurrentWeapon = m_iEquipID [5];
	
		if (m_iMode == 1) {
			// If the suit change needs another skeleton, _CombineCharacterModel rebuilds it
			// through a forced mode switch instead.
			_CombineCharacterModel ();
		} else if (m_iMode == 2) {
			_CombineCharacterModel ();
			// Horse combined after the character so its effects survive the clearing of
			// m_vEquipSFX.
			_CombinHorseModel (m_iEquipID [7]);
		}

		_BindDragSFX (m_iCurrentWeapon);
	}
	/// <summary>
	/// Replaces each equipped id that is missing from the item table or has the wrong type or part
	/// id with a default from misc entry 11001, parameters 1 to 8 in slot order. Armor slots and
	/// the horse need type 2 with a fixed part id; weapons need type 1 with a part id of at most 5.
	/// </summary>
	public void CheckEquipID ()
	{
		CItemTable itemTable = CommonData.m_pItemTable;

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eHead]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eHead]].m_iType != 2) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eHead]].m_iPartID != 1)) {
			m_iEquipID [(int)EQUIP.eHead] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [1];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eBody]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eBody]].m_iType != 2) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eBody]].m_iPartID != 0)) {
			m_iEquipID [(int)EQUIP.eBody] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [2];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eArmgard]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eArmgard]].m_iType != 2) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eArmgard]].m_iPartID != 2)) {
			m_iEquipID [(int)EQUIP.eArmgard] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [3];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eArmet]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eArmet]].m_iType != 2) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eArmet]].m_iPartID != 3)) {
			m_iEquipID [(int)EQUIP.eArmet] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [4];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eBack]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eBack]].m_iType != 2) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eBack]].m_iPartID != 4)) {
			m_iEquipID [(int)EQUIP.eBack] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [5];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eHorse]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eHorse]].m_iType != 2) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eHorse]].m_iPartID != 5)) {
			m_iEquipID [(int)EQUIP.eHorse] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [6];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eMainWeapon]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eMainWeapon]].m_iType != 1) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eMainWeapon]].m_iPartID > 5)) {
			m_iEquipID [(int)EQUIP.eMainWeapon] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [7];
		}

		if (!itemTable.m_mapEntry.ContainsKey (m_iEquipID [(int)EQUIP.eSubWeapon]) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eSubWeapon]].m_iType != 1) ||
		    (itemTable.m_mapEntry [m_iEquipID [(int)EQUIP.eSubWeapon]].m_iPartID > 5)) {
			m_iEquipID [(int)EQUIP.eSubWeapon] = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [8];
		}
	}

	public int GetEquipCurrentWeapon ()
	{
		return m_iCurrentWeapon;
	}

	/// <summary>
	/// Returns whichever weapon slot is not in hand; if the weapon in hand matches neither, the
	/// main weapon id is returned.
	/// </summary>
	public int GetSubWeapon ()
	{
		if (m_iCurrentWeapon == m_iEquipID [(int)EQUIP.eMainWeapon])
			return m_iEquipID [(int)EQUIP.eSubWeapon];
		return m_iEquipID [(int)EQUIP.eMainWeapon];
	}

	/// <summary>
	/// Only indices in the EQUIP range eBody to eBack inclusive are read; any other index returns
	/// 0.
	/// </summary>
	public int GetEquipArmor (int part_id)
	{
		if (part_id >= (int)EQUIP.eBody && part_id <= (int)EQUIP.eBack)
			return m_iEquipID [part_id];

		return 0;
	}
	public int GetEquipHorse ()
	{
		return m_iEquipID [(int)EQUIP.eHorse];
	}
	/// <summary>
	/// Checks all eight slots including the horse; an id of 0 matches any slot still holding 0.
	/// </summary>
	public bool IsEquiped (int item_id)
	{
		foreach (int equiped in m_iEquipID) {
			if (item_id == equiped)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Toggles between main and sub weapon; a weapon in hand that matches neither goes to the main
	/// slot. The sound plays on the active model, then the weapon is loaded and combined and
	/// attributes are recomputed, since only the held weapon counts.
	/// </summary>
	public void ChangeWeapon ()
	{
		if (m_iCurrentWeapon == m_iEquipID [(int)EQUIP.eMainWeapon])
			m_iCurrentWeapon = m_iEquipID [(int)EQUIP.eSubWeapon];
		else
			m_iCurrentWeapon = m_iEquipID [(int)EQUIP.eMainWeapon];

		if (IsKnightMode) {
			SuperCharAnimationOnlyHorse hsa = m_pHorse.GetComponent<SuperCharAnimationOnlyHorse> ();
			if (hsa)
				hsa.PlayMySound ("effect_changeW_01");
		} else {
			SuperCharAnimation sa = m_pCharacter.GetComponent<SuperCharAnimation> ();
			if (sa)
				sa.PlayMySound ("effect_changeW_01");
		}

		_EquipWeapon (m_iCurrentWeapon, true);

		_CalculateAttr ();
	}
	/// <summary>
	/// With check_model, reloads the slot holding the weapon in hand when its loaded item differs,
	/// before recombining.
	/// </summary>
	protected void _EquipWeapon (int weapon_id, bool check_model)
	{
		if (check_model) {
			if (m_iCurrentWeapon == m_iEquipID [(int)EQUIP.eMainWeapon]) {
				if (m_vParts [(int)EQUIP.eMainWeapon].m_iItemID != m_iCurrentWeapon)
					_LoadPart ((int)EQUIP.eMainWeapon, m_iCurrentWeapon, false);
			} else {
				if (m_vParts [(int)EQUIP.eSubWeapon].m_iItemID != m_iCurrentWeapon)
					_LoadPart ((int)EQUIP.eSubWeapon, m_iCurrentWeapon, false);
			}
		}

		_EquipWeapon (weapon_id);
	}
	/// <summary>
	/// Recombining picks the weapon slot from m_iCurrentWeapon, not from weapon_id, so callers keep
	/// the two equal; the item lookup is unguarded.
	/// </summary>
	private void _EquipWeapon (int weapon_id)
	{
		_CombineCharacterModel ();
		_BindDragSFX (weapon_id);

		ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry [weapon_id];

		// Mounted, both the horse and rider animators get the weapon part id; on foot the single
		// animator also gets the weapon's skill.
		if (IsKnightMode) {
			SuperCharAnimationOnlyHorse hsa = m_pHorse.GetComponent<SuperCharAnimationOnlyHorse> ();
			SuperCharAnimationOnlyHuman psa = m_pCharacter.GetComponent<SuperCharAnimationOnlyHuman> ();
			if (hsa) {
				hsa.ChangeWeaponType (entry.m_iPartID);
			}
			if (psa) {
				psa.ChangeWeaponType (entry.m_iPartID);
			}
		} else {
			SuperCharAnimation sa = m_pCharacter.GetComponent<SuperCharAnimation> ();
			if (sa) {
				sa.ChangeWeapon (entry.m_iPartID, GetWeaponSkill (weapon_id));
			}
		}
	}

	/// <summary>
	/// Unknown ids bind nothing; known ones try all six effect names.
	/// </summary>
	private void _BindEquipSFX (int equip_id, GameObject target)
	{
		ItemTableEntry entry = null;
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (equip_id))
			entry = CommonData.m_pItemTable.m_mapEntry [equip_id];
		else
			return;

		_BindEquipSFX (entry.m_sSFX1, target);
		_BindEquipSFX (entry.m_sSFX2, target);
		_BindEquipSFX (entry.m_sSFX3, target);
		_BindEquipSFX (entry.m_sSFX4, target);
		_BindEquipSFX (entry.m_sSFX5, target);
		_BindEquipSFX (entry.m_sSFX6, target);
	}

	/// <summary>
	/// Empty names and names PlaySFX cannot resolve are skipped; each other name creates a new
	/// instance attached to target.
	/// </summary>
	private void _BindEquipSFX (string sfx, GameObject target)
	{
		if (string.IsNullOrEmpty (sfx))
			return;

		Object objSFX = PlaySFX.GetSFX (sfx);
		if (objSFX == null)
			return;

		GameObject gSFX = Instantiate (objSFX) as GameObject;
		// Each call adds a new effect instance to the target; the next combine removes it.
		m_vEquipSFX.Add (gSFX);
		AttachBonePosition.AttackOn (target, gSFX);
	}

	/// <summary>
	/// Unknown weapon ids fall back to the item named by misc entry 11001 parameter 6, which must
	/// exist. Mounted, the horse gets effect names 2, 4 and 6 for any weapon; on foot part id 6
	/// uses 2, 4 and 6 with the female binder and other weapons use 1, 3 and 5.
	/// </summary>
	private void _BindDragSFX (int weapon_id)
	{
		ItemTableEntry entry = null;
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (weapon_id))
			entry = CommonData.m_pItemTable.m_mapEntry [weapon_id];
		else {
			weapon_id = CommonData.m_pMiscTable.m_mapEntry [11001].m_Params [6];
			entry = CommonData.m_pItemTable.m_mapEntry [weapon_id];
		}

		if (IsKnightMode) {
			SuperCharAnimationOnlyHorse hsa = m_pHorse.GetComponent<SuperCharAnimationOnlyHorse> ();
			if (hsa) {
				if (entry.m_iPartID == 6)
					hsa.BindFemaleDragSFX (entry.m_sSFX2, entry.m_sSFX4, entry.m_sSFX6);
				else
					hsa.BindDragSFX (entry.m_sSFX2, entry.m_sSFX4, entry.m_sSFX6);
			}

			SuperCharAnimationOnlyHuman psa = m_pCharacter.GetComponent<SuperCharAnimationOnlyHuman> ();
			if (psa) {
				psa.ChangeWeaponType (entry.m_iPartID);
			}
		} else {
			SuperCharAnimation sa = m_pCharacter.GetComponent<SuperCharAnimation> ();
			if (sa) {
				if (entry.m_iPartID == 6)
					sa.BindFemaleDragSFX (entry.m_sSFX2, entry.m_sSFX4, entry.m_sSFX6);
				else
					sa.BindDragSFX (entry.m_sSFX1, entry.m_sSFX3, entry.m_sSFX5);
				
			}
		}
	}

	public bool IsMainWeaponByCurrentWeapon ()
	{
		if (m_iCurrentWeapon == m_iEquipID [(int)EQUIP.eMainWeapon])
			return true;
		return false;
	}

	/// <summary>
	/// Unknown weapons report part id 1.
	/// </summary>
	public int GetCurrentWeaponType ()
	{
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (m_iCurrentWeapon)) {
			ItemTableEntry i = CommonData.m_pItemTable.m_mapEntry [m_iCurrentWeapon];
			return i.m_iPartID;
		}
		return 1;
	}

	/// <summary>
	/// Null when the weapon or its skill id is missing from its table.
	/// </summary>
	public SkillEntry GetCurrentWeaponSkill ()
	{
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (m_iCurrentWeapon)) {
			ItemTableEntry i = CommonData.m_pItemTable.m_mapEntry [m_iCurrentWeapon];
			if (CommonData.m_pSkillTable.m_mapEntry.ContainsKey (i.m_iMusoSkillID))
				return CommonData.m_pSkillTable.m_mapEntry [i.m_iMusoSkillID];
		}
		return null;
	}

	public SkillEntry GetWeaponSkill (int weapon_id)
	{
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (weapon_id)) {
			ItemTableEntry i = CommonData.m_pItemTable.m_mapEntry [weapon_id];
			if (CommonData.m_pSkillTable.m_mapEntry.ContainsKey (i.m_iMusoSkillID))
				return CommonData.m_pSkillTable.m_mapEntry [i.m_iMusoSkillID];
		}
		return null;
	}

	/// <summary>
	/// The horse item id serves directly as the horse skill table key.
	/// </summary>
	public HorseSkillEntry GetKnightSkill ()
	{
		int horse_id = m_iEquipID [(int)EQUIP.eHorse];
		if (CommonData.m_pHorseSkillTable.m_mapEntry.ContainsKey (horse_id))
			return CommonData.m_pHorseSkillTable.m_mapEntry [horse_id];
		return null;
	}

	public string GetKnightSkillIcon ()
	{
		int horse_id = m_iEquipID [(int)EQUIP.eHorse];
		if (CommonData.m_pItemTable.m_mapEntry.ContainsKey (horse_id))
			return CommonData.m_pItemTable.m_mapEntry [horse_id].m_sIcon;

		return string.Empty;
	}
	#endregion

	#region Get Attr
	/// <summary>
	/// 數值 - LV
	/// </summary>
	public int LV {
		get { return (m_Attr [(int)CHAR_ATTR.eLev]); }
	}
	/// <summary>
	/// 數值 - HP
	/// </summary>
	public int HP {
		get { return m_Attr [(int)CHAR_ATTR.eCurrHp]; }
	}
	/// <summary>
	/// 數值 - MaxHP
	/// </summary>
	public int MaxHP {
		get { return m_Attr [(int)CHAR_ATTR.eMaxHP]; }
	}
	/// <summary>
	/// 數值 - Exp
	/// </summary>
	public long lExp {
		get { return m_lExp; }
	}
	/// <summary>
	/// 數值 - AngerGauge
	/// </summary>
	public int AngerGauge {
		get { return m_Attr [(int)CHAR_ATTR.eAngleGauge]; }
	}
	/// <summary>
	/// 數值 - AngerGaugeMax
	/// </summary>
	public int AngerGaugeMax {
		// Read from the misc table on every access; the knight maximum below works the same way
		// with entry 10001.
		get { return CommonData.m_pMiscTable.m_mapEntry [10000].m_Params [1]; }
	}
	/// <summary>
	/// 數值 - AngerGaugeChargeSpeed
	/// </summary>
	public float AngerGaugeChargeSpeed {
		get { return m_fAngreGaugeChargeSpeed; }
	}
	/// <summary>
	/// 數值 - AngerGaugeSuperSkillCost
	/// </summary>
	public float AngerGaugeSuperSkillCost {
		get { return m_fAngreGaugeSuperSkillCost; }
	}
	/// <summary>
	/// 數值 - KnightGauge
	/// </summary>
	public int KnightGauge {
		get { return m_Attr [(int)CHAR_ATTR.eKnightGauge]; }
	}
	/// <summary>
	/// 數值 - KnightGaugeMax
	/// </summary>
	public int KnightGaugeMax {
		get { return CommonData.m_pMiscTable.m_mapEntry [10001].m_Params [1]; }
	}
	/// <summary>
	/// 數值 - KnightGaugeChargeSpeed
	/// </summary>
	public float KnightGaugeChargeSpeed {
		get { return m_fKnightGaugeChargeSpeed; }
	}
	/// <summary>
	/// 數值 - KnightGaugeDeclineSpeed
	/// </summary>
	public float KnightGaugeDeclineSpeed {
		get { return m_fKnightGaugeDeclineSpeed; }
	}
	/// <summary>
	/// 獲得升級需要經驗
	/// </summary>
	public long GetLvUpExp ()
	{
		// Returns -1 at level 200 and above or when the level is not in the table; otherwise the
		// experience stored on the current level's row.
		int level = m_Attr [(int)CHAR_ATTR.eLev];
		if ((level < 200) && (CommonData.m_pPlayerLevelTable.m_mapEntry.ContainsKey (level))) {
			CPlayerLevelEntry entry = CommonData.m_pPlayerLevelTable.m_mapEntry [level];
			return entry.m_lExp;
		}
		return -1;
	}

	public virtual void SetHP (int values)
	{
		// Clamped to 0..MaxHP, so this is the one setter that can bring HP to 0.
		m_Attr [(int)CHAR_ATTR.eCurrHp] = Mathf.Clamp (values, 0, MaxHP);
	}
	public virtual void AddHP (int values)
	{
		// Adding never takes HP below 1: at 30 HP, AddHP(-50) gives 1.
		int newvalues = m_Attr [(int)CHAR_ATTR.eCurrHp] + values;
		newvalues = Mathf.Clamp (newvalues, 1, MaxHP);
		m_Attr [(int)CHAR_ATTR.eCurrHp] = newvalues;
	}
	public virtual bool AddExp (int values)
	{
		return false;
	}
	public void SetAngreGauge (float values)
	{
		// Unlike AddAngreeGauge this leaves m_Attr untouched, so AngerGauge keeps its old value
		// until the next add.
		m_fAngreGauge = Mathf.Clamp (values, 0, AngerGaugeMax);
	}
	public void AddAngreeGauge (float values)
	{
		m_fAngreGauge += values;
		m_fAngreGauge = Mathf.Clamp (m_fAngreGauge, 0, AngerGaugeMax);
		// The int copy truncates: a float gauge of 12.7 stores 12, while the float keeps the
		// fraction for later adds.
		m_Attr [(int)CHAR_ATTR.eAngleGauge] = (int)m_fAngreGauge;
	}
	public void SetKnightGauge (float values)
	{
		// Like SetAngreGauge, this leaves the int gauge in m_Attr unchanged.
		m_fKnightGauge = Mathf.Clamp (values, 0, KnightGaugeMax);
	}
	public void AddKnightGauge (float values)
	{
		m_fKnightGauge += values;
		m_fKnightGauge = Mathf.Clamp (m_fKnightGauge, 0, KnightGaugeMax);
		m_Attr [(int)CHAR_ATTR.eKnightGauge] = (int)m_fKnightGauge;
	}
	public void SetInvincible (float time)
	{
		SuperCharController controller = null;

		// The controller is looked up on the horse when mounted, else on the character; a model
		// without one ignores the call. The two methods below choose the same way.
		if (IsKnightMode) {
			controller = KnightModel.GetComponent<SuperCharController> ();
		} else {
			controller = PCModel.GetComponent<SuperCharController> ();
		}

		if (controller)
			controller.SetInvincibleTime (time);
	}

	public void SetArmorBreak (float time)
	{
		SuperCharController controller = null;

		if (IsKnightMode) {
			controller = KnightModel.GetComponent<SuperCharController> ();
		} else {
			controller = PCModel.GetComponent<SuperCharController> ();
		}

		if (controller)
			controller.SetArmorBreak (time);
	}

	public void SetSuperArmor (float time)
	{
		SuperCharController controller = null;

		if (IsKnightMode) {
			controller = KnightModel.GetComponent<SuperCharController> ();
		} else {
			controller = PCModel.GetComponent<SuperCharController> ();
		}

		if (controller)
			controller.SetSuperArmor (time);
	}

	public List<InfluenceUnit> vInfluenceManager {
		get { return m_vInfluenceManager; }
	}

	public void SetCharacterType (int type)
	{
		// Values outside the TYPE_CHARACTER range ATK to STM are ignored.
		if (type >= (int)TYPE_CHARACTER.ATK && type <= (int)TYPE_CHARACTER.STM) {
			m_Attr [(int)CHAR_ATTR.eCharacterType] = type;
		}
	}
	#endregion

	#region PC Transform
	/// <summary>
	/// Position
	/// </summary>
	public Vector3 Position {
		get {
			// Mounted, the horse carries the position; in every other mode the character does.
			if (m_iMode == 2)
				return m_pHorse.transform.position;
			else
				return m_pCharacter.transform.position;
		}
	}
	/// <summary>
	/// AP Control Position
	/// </summary>
	public Vector3 APPosition {
		get {
			if (m_iMode == 2)
				return m_pHorse.transform.position;
            else{
                // On foot this reads the APControl transform of SuperCharAnimation, which the
                // character must carry.
                return m_pCharacter.GetComponent<SuperCharAnimation>().APControl.position;
            }

		}
	}
	/// <summary>
	/// Forward
	/// </summary>
	public Vector3 Forward {
		get {
			if (m_iMode == 2)
				return m_pHorse.transform.forward;
			else
				return m_pCharacter.transform.forward;
		}
	}
	/// <summary>
	/// Direction
	/// </summary>
	public Vector3 FaceDegree {
		get {
			if (m_iMode == 2)
				return m_pHorse.transform.eulerAngles;
			else
				return m_pCharacter.transform.eulerAngles;
		}
	}
	/// <summary>
	/// SetPosition
	/// </summary>
	public void SetPosition (Vector3 position)
	{
		if (m_iMode == 2)
			m_pHorse.transform.position = position;
		else
			m_pCharacter.transform.position = position;
	}
	/// <summary>
	/// Rotate
	/// </summary>
	public void Rotate (float angle)
	{
		// Transform.Rotate with an axis defaults to local space, so this turns the active model
		// around its own up axis by angle degrees.
		if (m_iMode == 2)
			m_pHorse.transform.Rotate (Vector3.up, angle);
		else
			m_pCharacter.transform.Rotate (Vector3.up, angle);
	}
	#endregion

	#region Get Model

	public GameObject PCModel {
		get { return m_pCharacter; }
	}
	public GameObject KnightModel {
		get { return m_pHorse; }
	}

	#endregion
}
