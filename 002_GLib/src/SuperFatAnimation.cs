/*
 * Animates the player character and sequences its attacks. Each frame it picks a move or idle loop
 * from SuperFatController's speed and uses lastAtk to send FreezMove, UnFreezMove, FreezFace and
 * UnFreezFace back to the controller. Fire presses (DidFire) raise a combo count up to three.
 * Events placed in the attack clips in Start then chain the next attack, request rushes and
 * trigger the controller's OnFireAll, OnFireLastAll and OnFireSkillAll hit checks. The skill
 * attack (DidAttakSkill) runs only when no attack state is active.
 */
using UnityEngine;

internal class SuperFatAnimation : MonoBehaviour {

    /// <summary>
    /// Paused by Update past landBounceTime while jumping and resumed by DidLand.
    /// </summary>
    public AnimationState lastJump;
	public bool bAtk = false;
	/// <summary>
	/// State of the current attack or skill. It tests true only while the queued state still
	/// exists, which is what ends the freeze in Update.
	/// </summary>
	public AnimationState lastAtk;
	public bool bAtkSkill =false;
	
	/// <summary>
	/// Not read or written by any code in this class.
	/// </summary>
	public string queuedAtk = string.Empty;
	
	/// <summary>
	/// True from the start of the third combo attack until lastAtk is gone.
	/// </summary>
	public bool bAtkLast=false;
	public bool bAtkOff=false;
	
	/// <summary>
	/// Number of attacks requested in the current combo, from 0 to atkSeqMax.
	/// </summary>
	public int atkSeqNow = 0;
	/// <summary>
	/// Matches the three combo cases handled by PlayAttack.
	/// </summary>
	public int atkSeqMax = 3;
	
	/// <summary>
	/// Index of the combo attack now playing; 0 when idle.
	/// </summary>
	public int atkSeq = 0;
	public float landBounceTime = 0.6f;
	
	/// <summary>
	/// Index 0 is the skill clip and indices 1 to 3 are the combo clips in order, so PlayAttack(id)
	/// plays anim_name[id].
	/// </summary>
	public string[] anim_name = new string[]{
		string.Empty,string.Empty,string.Empty,string.Empty
	};
	
	public GameObject lastHitPrefab;
	public GameObject lastHitSFX;
	
	// Use this for initialization
	void Start () {


		anim_name[0]= "mon_skill_000_all";
		anim_name[1]= "mon_atk_000";
		anim_name[2]= "mon_atk_001";
		anim_name[3]= "mon_atk_002";
		
		// Two events on the skill clip, at 0.6 s and 1.2 s, give two area hits per skill.
		AnimationEvent newEventAtkSkill= new AnimationEvent();
		newEventAtkSkill.time = 0.6f;
		newEventAtkSkill.functionName = "OnEventAttackSkill";
		
		AnimationEvent newEventAtkSkill1 = new AnimationEvent();
		newEventAtkSkill1.time = 1.2f;
		newEventAtkSkill1.functionName = "OnEventAttackSkill";
		
		GetComponent<Animation>()[anim_name[0]].clip.AddEvent(newEventAtkSkill);
		GetComponent<Animation>()[anim_name[0]].clip.AddEvent(newEventAtkSkill1);
		
		
		// In each combo clip the hit event comes before the OnEventAttackNext event that chains
		// the following attack: 0.8/1.0, 0.4/0.6 and 0.8/1.0.
		AnimationEvent newEvent = new AnimationEvent();
		
		newEvent.time = 0.8f;
		newEvent.functionName = "OnEventAttack";
		AnimationEvent newEventNext1 = new AnimationEvent();
		newEventNext1.time = 1.0f;
		newEventNext1.functionName = "OnEventAttackNext";
		
		GetComponent<Animation>()[anim_name[1]].clip.AddEvent(newEvent);
		GetComponent<Animation>()[anim_name[1]].clip.AddEvent(newEventNext1);
		newEvent = new AnimationEvent();
		newEvent.time = 0.4f;
		newEvent.functionName = "OnEventAttack";
		AnimationEvent newEventNext2 = new AnimationEvent();
		newEventNext2.time = 0.6f;
		newEventNext2.functionName = "OnEventAttackNext";
		
		GetComponent<Animation>()[anim_name[2]].clip.AddEvent(newEvent);
		GetComponent<Animation>()[anim_name[2]].clip.AddEvent(newEventNext2);

		newEvent = new AnimationEvent();
		newEvent.time = 0.8f;
		newEvent.functionName = "OnEventAttackLast";
		AnimationEvent newEventNext3 = new AnimationEvent();
		newEventNext3.time = 1.0f;
		newEventNext3.functionName = "OnEventAttackNext";
		// The effect event at 0.7 s fires before the final hit at 0.8 s.
		AnimationEvent newEventNextSFX3 = new AnimationEvent();
		newEventNextSFX3.time = 0.7f;
		newEventNextSFX3.functionName = "OnEventAttackLastSFX";

		GetComponent<Animation>()[anim_name[3]].clip.AddEvent(newEvent);
		GetComponent<Animation>()[anim_name[3]].clip.AddEvent(newEventNext3);
		GetComponent<Animation>()[anim_name[3]].clip.AddEvent(newEventNextSFX3);


		GetComponent<Animation>().wrapMode = WrapMode.Loop;

		
		//mon_skill_000_all
		AnimationState animSkill_000_all = GetComponent<Animation>()[anim_name[0]];
        // Layer 1 lets these one-shots override the move and idle loops crossfaded on the base
        // layer in Update.
        animSkill_000_all.layer = 1;
        animSkill_000_all.enabled = false;
		animSkill_000_all.wrapMode = WrapMode.Once;
		
	
		AnimationState animAtk000 = GetComponent<Animation>()[anim_name[1]];
        animAtk000.layer = 1;
        animAtk000.enabled = false;
		animAtk000.wrapMode = WrapMode.Once;
		
		
		AnimationState animAtk001 = GetComponent<Animation>()[anim_name[2]];
        animAtk001.layer = 1;
        animAtk001.enabled = false;
		animAtk001.wrapMode = WrapMode.Once;
		
		
		AnimationState animAtk002 = GetComponent<Animation>()[anim_name[3]];
        animAtk002.layer = 1;
        animAtk002.enabled = false;
		animAtk002.wrapMode = WrapMode.Once;
	}
	
	// Update is called once per frame
	void Update () {
		
		SuperFatController controller = GetComponent<SuperFatController>();
		
		float speed = controller.GetSpeed();

		// A speed threshold of 0.1 keeps the slowly decaying lerped speed from holding the move
		// loop.
		if(speed > 0.1f)
		{
			GetComponent<Animation>().CrossFade("mon_bmove_000");
		}
		else
		{
			GetComponent<Animation>().CrossFade("mon_bwait_000");
		}
		
		if (controller.IsJumping() && lastJump.time > landBounceTime)
		{
			lastJump.speed = 0;
		}
		
		// On the first frame of any attack, movement is frozen unless it is the skill. During the
		// third combo attack, facing is frozen again every frame.
		if(lastAtk)
		{
			if(bAtk == false)
			{
				bAtk = true;
				
				
				
				if(bAtkSkill == false)
				{
					SendMessage("FreezMove",SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if(bAtkLast == true)
			{
				SendMessage("FreezFace",SendMessageOptions.DontRequireReceiver);
			}
			
		}else
		{
			// Once the attack state is gone, every flag is cleared and the matching unfreeze
			// messages are sent once.
			if(bAtkSkill)
			{
				bAtkSkill = false;
			}
			
			if(bAtk == true)
			{
				bAtk = false;
				SendMessage("UnFreezMove",SendMessageOptions.DontRequireReceiver);
			}
			
			if(bAtkLast == true)
			{
				bAtkLast = false;
				SendMessage("UnFreezFace",SendMessageOptions.DontRequireReceiver);
			}

		}
	}
	
	void DidJump()
	{
        lastJump = GetComponent<Animation>().CrossFadeQueued (anim_name[0], 0.3f, QueueMode.PlayNow);

	}
	
	
	/// <summary>
	/// Queued with CompleteOthers, so the skill starts after the animations already playing finish.
	/// </summary>
	void DidAttakSkill()
	{
		if(!lastAtk)
        {
			lastAtk = GetComponent<Animation>().CrossFadeQueued (anim_name[0], 0.3f, QueueMode.CompleteOthers);
			bAtkSkill= true;
		}
		
	}
	
	
	/// <summary>
	/// Worked case: three quick presses make atkSeqNow 3. OnEventAttackNext then plays attack 2 and
	/// then 3, and a fourth Next resets both counters. A single press stops after attack 1.
	/// </summary>
	void DidFire()
	{
		
		atkSeqNow ++;
		
		// Extra presses beyond three are absorbed.
		if(atkSeqNow > atkSeqMax)
			atkSeqNow = atkSeqMax;
		
        if (atkSeqNow == 1)
        {
			// A first press while another attack or the skill is still alive is dropped and the
			// counters reset.
			if(lastAtk )
			{
				atkSeq = 0;	
				atkSeqNow = 0;
				return;
			}
			else
			{
				atkSeq = 1;	
				PlayAttack(atkSeq);
			}
					

        }
		
	}
	
	/// <summary>
	/// Undoes the speed-0 freeze that Update applies to the jump clip.
	/// </summary>
	void DidLand()
	{
		lastJump.speed = 1;
	}
	
	
	void OnEventAttackSkill()
	{
		// The jump reuses this clip, so its events only hit while the skill is active.
		if(bAtkSkill)
			SendMessage("OnFireSkillAll",SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEventAttackLast()
	{
		SendMessage("OnFireLastAll",SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttack()
	{
		SendMessage("OnFireAll",SendMessageOptions.DontRequireReceiver);
	}
	
	
	/// <summary>
	/// Spawns the effect only if none exists; it is destroyed after 0.5 s. It is placed 2 units
	/// ahead of the character and 0.2 units up.
	/// </summary>
	void OnEventAttackLastSFX()
	{
		if(lastHitPrefab && !lastHitSFX)
		{
			lastHitSFX = (GameObject)Instantiate( lastHitPrefab );	
			Destroy(lastHitSFX,0.5f );
		}
		
		if(lastHitSFX)
		{
			lastHitSFX.transform.position =this.transform.position;
			lastHitSFX.transform.position += this.transform.forward * 2;
			lastHitSFX.transform.position += new Vector3(0,0.2f,0);
		}
	}
	
	void OnEventAttackNext()
	{
		atkSeq ++;
		
		// Continues the combo only if presses have reached this attack number; otherwise the combo
		// ends.
		if(atkSeq <= atkSeqNow)
		{
			PlayAttack(atkSeq);
			
		}else
		{
			atkSeq = 0;
			atkSeqNow = 0;

		}
		
	}
	
	/// <summary>
	/// Ids outside 1 to 3 do nothing. Cases 1 and 2 request a short rush, and case 3 requests the
	/// faster last rush and marks the last attack.
	/// </summary>
	void PlayAttack(int id)
	{
		
        switch (id)
        {
            case 1:
                lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_name[1], 0.3f, QueueMode.PlayNow);
			   	SendMessage("DoRush",SendMessageOptions.DontRequireReceiver);
                break;
            case 2:
                lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_name[2], 0.3f, QueueMode.PlayNow);
			   	SendMessage("DoRush",SendMessageOptions.DontRequireReceiver);
                break;
            case 3:
                lastAtk = GetComponent<Animation>().CrossFadeQueued(anim_name[3], 0.3f, QueueMode.PlayNow);
			   	SendMessage("DoRushLast",SendMessageOptions.DontRequireReceiver);
				bAtkLast = true;
                break;
			
            default:
                break;
        }
	
	}
}
