/*
 * Steers a character toward a target object set by ChangeTarget, using a PathFindMachine
 * initialised from the "PathFind" scene object. FixedUpdate replans on a timer or when waypoints
 * run out, walks the points in m_ResList, faces the next one, moves along transform.forward at
 * fCurrentSpeed and reports that speed to SuperCharController. One branch steers monsters and PCs
 * without a SuperCharAnimationOnlyHuman child, another steers PCs with one. Movement stops while
 * paused, frozen, or locked by a playing animation or a pending hit.
 */
using UnityEngine;

class WalkAround : MonoBehaviour 
{
	GameObject objChar;
	/// <summary>
	/// In mode 1, an idle character stays put within 1 unit of the target and otherwise replans
	/// every physics step.
	/// </summary>
	int iWalkMode = 0;

	float fAttackRange = 0.4f;
	public float fCurrentSpeed = 1;
	public float fCurRealSpeed = 0.3f;
	
	CCharacterAttr				pAttr;
	SuperCharAnimation			pCharAnimation;
	SuperCharAnimationOnlyHuman pDriverAnimation;
	SuperCharController			pCharController;
	
	public bool pauseMove = false;
	public bool	bMoving = false;
	public bool bFreezeMove = false;
	
	
	CameraLineMaker cameraLineMaker = null;
	
	
	
	
	public void	SetAttackRange( float range )
	{
		fAttackRange = range;	
	}
	
	public void SetWalkMode( int mode )
	{
		iWalkMode = mode;	
	}
	




	PathFindMachine		pathFindMachine = new PathFindMachine();
	/// <summary>
	/// Replan interval in seconds: 2 for a near target, 5 when the target is over 4 units away or
	/// the search expanded too much.
	/// </summary>
	float					pathFindTimerMax = 2.0f;
	
	float					pathFindTimer = 0.0f;
	

	/// <summary>
	/// Index of the waypoint being walked to; -1 means no path, and a new path starts at 1,
	/// skipping entry 0.
	/// </summary>
	int						pathFindTargetIndex = -1;
	
	bool					isDrawPathFindLine = false;
	bool					isExpandTooMuch = false;
	
	void _InitPathFindMachine( string pathFinderObjectName )
	{
		GameObject objectPathFinder;
		objectPathFinder = GameObject.Find( pathFinderObjectName );
		if( null == objectPathFinder )
		{
			return;	
		}
		
		PathFinder pathFinder;
		pathFinder = objectPathFinder.GetComponent<PathFinder>();
		if( null == pathFinder )
		{
			return;	
		}
		
		pathFinder.InitPathFindMachine(pathFindMachine);
	}
	
	CameraLineMaker _GetCameraLineMaker()
	{
		if( null == cameraLineMaker )
		{
			GameObject objectCamera = GameObject.Find( "Main Camera" );
			if( null == objectCamera )
			{
				return null;	
			}
			
			cameraLineMaker = objectCamera.GetComponent<CameraLineMaker>();
		}
		
		return cameraLineMaker;
	}
	
	void Awake() 
	{
		pAttr		     = GetComponent<CCharacterAttr>();
		// Speed is scaled per character, e.g. 1 × MonsterMoveScale 0.8 = 0.8 units per second.
		if ( null != pAttr ) fCurrentSpeed *= pAttr.MonsterMoveScale;
		
		pCharAnimation   = (SuperCharAnimation)GetComponent(typeof(SuperCharAnimation));
		// The child human animation is only looked up when this object has no SuperCharAnimation,
		// so Awake sets at most one of the two.
		if( pCharAnimation == false)
		{
			pDriverAnimation = gameObject.GetComponentInChildren<SuperCharAnimationOnlyHuman>();
		}
		
		pCharController  = (SuperCharController)GetComponent(typeof(SuperCharController));
		
		
	}
	
	void Start()
	{
		if ( null != pAttr && !pAttr.IsPvpEnemy )
		{
			// Characters that are not PvP enemies start with a random facing.
			transform.Rotate(0,Random.Range(0,360),0);
		}
		
		_InitPathFindMachine( "PathFind" );
	}
	
	void _FindPath( Vector3 target_pos )
	{
		PathFindState res = pathFindMachine.FindPath( transform.position, target_pos );
		
		if( PathFindState.OK == res )
		{
			isExpandTooMuch = true;
			pathFindTargetIndex = 1;
			
			if( ( target_pos - transform.position ).magnitude > 4.0f )
			{
				pathFindTimerMax = 5.0f;
			}
			else
			{
				pathFindTimerMax = 2.0f;
			}
		}
		else
		{
			
			if( PathFindState.ExpandTooMuch == res )
			{
				isExpandTooMuch = true;
				pathFindTimerMax = 5.0f;
			}
			
			pathFindTargetIndex = -1;
		}
		
		// The replan timer restarts after every search, whatever its result.
		pathFindTimer = 0.0f;
	}

	void FixedUpdate()
	{
		if( pauseMove )
		{
			return;	
		}
		
		if ( !objChar || pAttr.HP==0 ) 
		{
			pCharController.SetSpeed(0);
			return;
		}
		
		
		if( iWalkMode == 1 && bMoving == false )
		{
			if( ( objChar.transform.position - transform.position ).magnitude < 1.0f )
			{
				pCharController.SetSpeed( 0 );
				return;		
			}
			else
			{
				_FindPath( objChar.transform.position );
			}
		}
		
		pathFindTimer += Time.fixedDeltaTime;
		if( pathFindTimer >= pathFindTimerMax )
		{
			_FindPath( objChar.transform.position );	
		}
		
		// Recomputed every step; stays false unless a branch below decides to move.
		bMoving = false;
		
		if(!_IsLockMove())
		{
		
			if ( ( pAttr.IsPC && pDriverAnimation == null )
				||( !pAttr.IsPC ) )
			{
				
				Vector3 direct	 = objChar.transform.position - transform.position;
				float sqrRange = fAttackRange * fAttackRange;
				
				// Squared distances avoid a square root; e.g. range 0.4 gives 0.16, so the
				// character stops inside 0.4 units.
				if( direct.sqrMagnitude < sqrRange )
				{
					bMoving = false;
				}
				else
				{			
					direct = Vector3.zero;
					
					if ( pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count )
					{
						direct = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;
						
						// A waypoint counts as reached within 0.05 units; passing the last one
						// triggers a new search.
						if( direct.magnitude < 0.05f )
						{
							pathFindTargetIndex++;
							
							if ( pathFindTargetIndex >= pathFindMachine.m_ResList.Count )
							{
								_FindPath( objChar.transform.position );
							}
						}
					}
					else
					{
						// With no usable path it heads straight at the target and replans unless
						// the last search expanded too much.
						if( !isExpandTooMuch )
						{
							_FindPath( objChar.transform.position );
						}
						
						direct = objChar.transform.position - transform.position;
					}
					
					bMoving = true;
				}
				
				direct.y = 0;
				
				// PCs only turn when moving or attacking; monsters always face the target.
				if(direct!=Vector3.zero &&(  !pAttr.IsPC || bMoving || pCharAnimation.lastAtk != null) ) //朝向目标
				{
					transform.forward = direct;
				}
				
			}
		}
		
		if( false == _IsLockMove() )
		{
			if ( pAttr.IsPC && pDriverAnimation != null )
			{
				Vector3 direct			= objChar.transform.position - transform.position;
				// 0.1 squared is about 0.32 units; inside that the PC stops and sends LockTarget.
				float SqrMagNear		= 0.1f;
				
				bMoving = true;
				if( direct.sqrMagnitude < SqrMagNear )
				{
					bMoving = false;
					SendMessage("LockTarget", SendMessageOptions.DontRequireReceiver);
				}
	
				direct = Vector3.zero;
				if ( pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count )
				{
					direct = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;
	
					if( direct.magnitude < 0.05f )
					{
						pathFindTargetIndex++;
						
						if ( pathFindTargetIndex >= pathFindMachine.m_ResList.Count )
						{
							_FindPath( objChar.transform.position );
						}
					}
				}
				else
				{
					if( !isExpandTooMuch )
					{
						_FindPath( objChar.transform.position );
					}
					
					direct = objChar.transform.position - transform.position;
				}
				
				
				direct.y = 0;
				if(direct!=Vector3.zero && bMoving )
				{
					transform.forward = direct;
				}
			}
		}
		
		if( bMoving )
		{
			// Moves along the facing set above; inside FixedUpdate Time.deltaTime equals the fixed
			// step. Height is pinned to 0.035.
			Vector3 NewPos=transform.position +  transform.forward * (fCurrentSpeed * Time.deltaTime);
			
			NewPos.y = 0.035f;
			
			transform.position = NewPos;
			
			pCharController.SetSpeed(fCurrentSpeed);
		}
		else
		{
			pCharController.SetSpeed(0);	
		}
		
		// A character more than 10 units from the world origin is destroyed.
		if( Vector3.Distance( Vector3.zero, transform.position ) > 10.0f )
		{
			Destroy( gameObject );
			return;
		}
	}

	void Update()
	{
		if( isDrawPathFindLine )
		{
			// Debug drawing of the current path in green through the main camera's line maker.
			pathFindMachine.DrawResultPath(_GetCameraLineMaker(),0.1f,Color.green);
		}
	}
	
	public bool IsMoving() 
	{ 
		return bMoving; 
	}
	
	bool _IsLockMove()
	{
		if( bFreezeMove )
		{
			return true;	
		}
		
		// && binds tighter than ||, so either a playing SuperCharAnimation or a pending hit on the
		// human animation locks movement.
		if( 	null != pCharAnimation && pCharAnimation.IsAnimationPlaying() 
			|| 	null != pDriverAnimation &&  null != pDriverAnimation.lastHit )
			return true;
		
		return false;
	}
	
	public void ChangeTarget( GameObject target, bool face = true ) 
	{
		if( !target )
		{
			return;	
		}
		
		objChar = target;
		
		if( _IsLockMove() )
		{
			// 受击时执行寻路逻辑，但不朝向目标
			return;
		}
		
		if( face )
		{
			Vector3 direct	    = objChar.transform.position - transform.position;
			direct.y = 0;
			if(direct!=Vector3.zero)
			{
				transform.forward = direct;
			}	
		}
	}
	
	public void FayAwayTarget( float distance )
	{
	}
	
	/// <summary>
	/// During an attack, turns toward a living monster target, measured from the attack point
	/// rather than this object's position.
	/// </summary>
	private void UnFreezFace() 
	{
		if ( null != pCharAnimation && null != pCharAnimation.lastAtk && null != objChar )
		{
			CCharacterAttr  pTargetAttr = objChar.GetComponent<CCharacterAttr>();
			if ( null != pTargetAttr && pTargetAttr.IsMonster && pTargetAttr.HP > 0 )
			{
				Vector3 pos = objChar.transform.position - pCharAnimation.APControl.position;
				pos.y = 0;
				if(pos != Vector3.zero)
				{
					transform.rotation = Quaternion.LookRotation(pos);
				}					
			}
		}
	}
	
}
