/*
 * Moves an NPC in FixedUpdate, in priority order: paused does nothing, then knockback, then
 * walking back to a retreat point, then chasing the target set by ChangeTarget. Chasing follows
 * waypoints from a PathFindMachine, refreshed every 2 or 5 s, and walks straight at the target
 * when no path exists. The chase stops while NPCAnimation reports death, an attack or an entrance.
 * Each step recomputes bMoving, and IsMoving reports it unless locked or paused, which is how
 * NPCAnimation chooses its move loop. The movement and facing locks are toggled by messages from
 * animation events.
 */
using UnityEngine;

class NPCWalkAround : MonoBehaviour {
	/// <summary>
	/// Multiplied by the fixed step, so it acts as a speed: over hitBackTime of 0.25 s the push
	/// totals about 0.2 × 0.25 = 0.05 units.
	/// </summary>
	public float hitBackDistance	= 0.2f;	// 受到击飞现在击退方向
	public float hitBackTime		= 0.25f;  
	public float fCurrentSpeed		= 0.3f;	// 初始奔跑速度
	/// <summary>
	/// Set by UpdateRealSpeed as fCurrentSpeed times the rate, for example 0.3 × 1.5 = 0.45 units
	/// per second.
	/// </summary>
	public float fCurRealSpeed		= 0.3f;	// 当前真实奔跑速度，编辑器内不可见
	private	GameObject			objChar;
	private NPCAnimation		pNpcAnimation;
	private CharacterController pCharController;
	private Vector3				hitBackDir;					// 击退方向
	private float				hitBackTimePass				= 0;
	private bool				isHitBack					= false;
	private bool				bLockMove					= false;
	private bool				bLockFace					= false;
	private bool				bMoving						= false;
	/// <summary>
	/// When set, FixedUpdate returns at once and IsMoving reports false.
	/// </summary>
	private bool				bPauseMove					= false;	// 彻底停止移动(死亡，扔到天空)
	/// <summary>
	/// Compared squared against the target distance in _MoveToTarget.
	/// </summary>
	private float				fAttackRange				= 0.4f;
	private float				fRealAtkSpeed				= 1f;
	
	// pathfind
	private PathFindMachine pathFindMachine		= new PathFindMachine();
	private	bool			bBackToPosition		= false;
	private Vector3			BackPostion;							// 距离敌方这个位置后退一段距离记录到成员

	private	float			pathFindTimer		= 0f;
	private float			pathFindTimerMax	= 2f;
	/// <summary>
	/// Index of the next waypoint in m_ResList, or -1 for no usable path. A found path starts at 1,
	/// skipping entry 0.
	/// </summary>
	private	int				pathFindTargetIndex = -1;
	private CameraLineMaker cameraLineMaker;
	private bool			isDrawPathFindLine	= false;
	/// <summary>
	/// Once set, a failed path no longer triggers a new search every step, only on the timer.
	/// </summary>
	private	bool			isExpandTooMuch		= false;			// 一次寻路中是否进行过延伸

	public	void SetAttackRange(float range) {
		fAttackRange = range;
	}
	public	void SetPauseMove(bool pause) { bPauseMove = pause; }

	// 初始化路径机器
	private void _InitPathFindMachine(string pathFinderObjectName) {
		// A missing object or component leaves the machine uninitialised without error.
		GameObject pPathFinderObject = GameObject.Find(pathFinderObjectName);
		if (pPathFinderObject == null) {
			return;
		}
		PathFinder pPathFinder = pPathFinderObject.GetComponent<PathFinder>();
		if (pPathFinder == null) {
			return;
		}
		pPathFinder.InitPathFindMachine(pathFindMachine);
	}

	// 获得线条绘制器,寻路过程可视化
	private CameraLineMaker	_GetCameraLineMaker() {
		if (cameraLineMaker == null) {
			GameObject	pCamera = GameObject.Find("Main Camera");
			if(pCamera == null) {
				return null;
			}
			cameraLineMaker = pCamera.GetComponent<CameraLineMaker>();
		}
		return cameraLineMaker;
	}

	void Start() {
		pNpcAnimation		= GetComponent<NPCAnimation>();

		CCharacterAttr attr = GetComponent<CCharacterAttr>();
		if (attr != null) {
			UpdateRealSpeed(attr.MonsterMoveScale);
		}
		_InitPathFindMachine("PathFind");
	}
	private void _FindPath(Vector3 target_pos) {
		// 到达一个有效位置
		PathFindState result = pathFindMachine.FindPath(transform.position, target_pos);
		if (result == PathFindState.OK) {
            // A far target (over 4 units) is re-searched every 5 s instead of every 2 s.
            isExpandTooMuch = true;
            pathFindTargetIndex = 1;
			// 如果目标位置很远，增大计时间隔
			if ((target_pos - transform.position).magnitude > 4.0f) {
                pathFindTimerMax = 5.0f;
			} else {
                pathFindTimerMax = 2.0f;
			}
		} else {
			if (result == PathFindState.ExpandTooMuch) {
                isExpandTooMuch = true;
                pathFindTimerMax = 5.0f;
            }
			// Any failure clears the waypoint index, so the chase falls back to a straight line.
			pathFindTargetIndex = -1;
		}


		// Reset after every search, whatever the result.
		pathFindTimer		= 0f;
	}
	void FixedUpdate() {
		if(bPauseMove) {
			return;
		}

		// Cleared each step so only the branch taken this step decides movement.
		bMoving = false;
		if(isHitBack) {
			float deltaTime = Time.fixedDeltaTime;
			hitBackTimePass += deltaTime;

			// The push lasts hitBackTime, but isHitBack stays set until NPCAnimation's hit state
			// ends, which holds off chasing meanwhile.
			if (hitBackTimePass <= hitBackTime) {
				_ExecuteMove(true, deltaTime * hitBackDistance);
            }
			if (!pNpcAnimation.lastHit) {
				isHitBack = false;
			}
		} else if (bBackToPosition) {
			_BackToPosition();
		} else {
			_MoveToTarget();
		}
		// 执行移动
		if (bMoving && !bLockMove) {
			if (bBackToPosition) {
				// The retreat walks straight at BackPostion on the horizontal plane, not along
				// waypoints.
				Vector3 backDir = BackPostion - transform.position;
				backDir.y = 0.0f;
				Vector3 backMove = backDir.normalized * (fCurRealSpeed * Time.deltaTime);
				if (pCharController) {
					pCharController.Move(backMove);
				} else {
					transform.position += backMove;
				}
			} else {
				_ExecuteMove(false, fCurRealSpeed * Time.deltaTime);
			}
        }

		// 不在动作范围中
		if(Vector3.Distance(Vector3.zero, transform.position) > 10f) {
			Object.Destroy(gameObject);
		}
	}

	private void _ExecuteMove(bool isback, float distance) {
		if(pCharController) {
			CollisionFlags collisionFlags;
			if (isback) {
				collisionFlags = pCharController.Move(hitBackDir * distance);
			} else {
				Vector3 forward_dir = transform.forward.normalized;
				Vector3		moveVec	= forward_dir * distance;
				collisionFlags		= pCharController.Move(moveVec);
			}
			// If the controller hits something above, the height is forced to 0.03.
			if((collisionFlags & CollisionFlags.Above) != 0) {
				Vector3	pos = transform.position;
				pos.y = 0.03f;
				transform.position = pos;
			}
		} else {
			// 改直接操作position是因为crossfade首帧根本设置不到transform前后关系(不知原因)
			// 结果位移马上变形... 我靠，这成何体统
			// hitBackDistance为击退距离

			if(isback) {
				// Without a CharacterController, knockback subtracts the direction while forward
				// motion adds it, both with y removed.
				Vector3 dis = hitBackDir * distance;
				dis.y = 0.0f;
				transform.position -= dis;
			} else {
				Vector3 dis = transform.forward * distance;
				dis.y = 0.0f;
				transform.position += dis;
			}
		}
	}
	private void _MoveToTarget() {
		// 存在一些应该放在对象类中的通用数据，我们RD暂时放在状态类中通过持有指针访问。
		// 这样会导致大量不属于状态类的代码加到状态类里，后续应该整理。

		// 2s或者5s寻路一次
		pathFindTimer += Time.deltaTime;
		// Re-searches once the timer reaches 2 or 5 s, and only when there is a target.
		if (pathFindTimer >= pathFindTimerMax) {
			if(objChar) {
				_FindPath(objChar.transform.position);
			}
		}

		// guaji有BUG，容易导致move状态角色根本不移动
		if(objChar && !pNpcAnimation.Dead && !pNpcAnimation.lastAtk && !pNpcAnimation.lastOnstage) {
			Vector3 dis = objChar.transform.position - transform.position;
			float ssr = fAttackRange * fAttackRange;
			// With range 0.4 the square is 0.16, so the NPC stops when closer than 0.4 units.
			if( dis.sqrMagnitude < ssr ) {
				// 停止行走
				bMoving = false;
			} else {
				dis = Vector3.zero;
				if (pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count) {

					// 朝路线上一个点走
					dis = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;
					// 如果足够靠近目标结果路径点，更新下一个结果路径点
					if (dis.magnitude < fCurRealSpeed * 0.2f) {
						pathFindTargetIndex++;
						// Passing the last waypoint triggers a new search toward the target's
						// current position.
						if (pathFindTargetIndex >= pathFindMachine.m_ResList.Count) {
							_FindPath(objChar.transform.position);
						}
					}
				} else {
					// 如果路径寻找失败，并且没进行延伸，进行一次径寻找。
					if(!isExpandTooMuch) {
						_FindPath(objChar.transform.position);
					}
					// Used whether or not that search succeeded; the next step picks up any new
					// waypoints.
					dis = objChar.transform.position - transform.position;	// 不寻路了，直线前往
				}

				// 继续行走
				bMoving = true;
			}

			// When in range, dis is still the direction to the target, so the NPC keeps facing it
			// while standing.
			if(!bLockFace) {
				// 不觉得水平方向自然是0么
				dis.y = 0.0f;
				if( dis != Vector3.zero )
					transform.forward = dis;
			}
		}
	}

	private void _BackToPosition() {
		bMoving = false;	// 先不管寻路，直接到NPC在地图上初始位置

		// KO的，这个竟然没判断！！
		if(!pNpcAnimation.Dead && !pNpcAnimation.lastAtk && !pNpcAnimation.lastOnstage && !pNpcAnimation.lastOnstage) {
			// 0.025 squared distance is about 0.16 units; movement is still flagged for this one
			// step.
			if( (BackPostion - transform.position).sqrMagnitude < 0.025f) {
				// 已经中断走到原先位置，不再移动
				bBackToPosition = false;
			}

			// 继续行走
			bMoving = true;
		}
	}

	public bool IsMoving() {
		// 防止定身还被打断
		if(bMoving && !bLockMove && !bPauseMove) {
			return true;
		} else {
			return false;
		}
	}

	// 击退
	public void DoHitBack(Vector3 hitback_dir) {
		isHitBack		= true;
		// Each new hit restarts the push with the new direction.
		hitBackTimePass = 0.0f;
		hitBackDir		= hitback_dir;
	}
	public void ChangeTarget(GameObject target) {
		if(target) {
			objChar = target;
			if(!bLockFace) {
				// 转向敌方
				Vector3 dis = objChar.transform.position - transform.position;
				dis.y = 0.0f;
				if( dis != Vector3.zero ) {
					transform.forward = dis;
				}
			}

			// 如果在后退到原始位置状态，寻路处理
			if (bBackToPosition) {
				// A new target cancels any retreat and searches a path to it at once.
				bBackToPosition = false;
				_FindPath(objChar.transform.position);
			}
		}
	}
	// 远离目标
	public void FayAwayTarget(float distance) {
		if(!objChar) {
			return;
		}

		Vector3 dis = objChar.transform.position - transform.position;

		// 保持原始位置在自己和敌人之间
		BackPostion = dis * (-distance / dis.magnitude) + objChar.transform.position;

		// 寻路，获得路线
		_FindPath(BackPostion);

		// 如果找到路，设置寻路状态
		if (pathFindTargetIndex != -1) {
			// The retreat starts only if a path was found; otherwise the chase carries on.
			bBackToPosition = true;
			
			// 转向敌方
			dis.y = 0.0f;
			if( dis != Vector3.zero ) {
				transform.forward = dis;
			}
		}
	}

	// 调整角色移动速度
	public void UpdateRealSpeed(float rate) {
		fCurRealSpeed = fCurrentSpeed * rate;
		// The move clip is sped up by the same rate, when the model has one.
		if (GetComponent<Animation>()[pNpcAnimation.MovePoseName]) {
			GetComponent<Animation>()[pNpcAnimation.MovePoseName].speed = rate;
		}
	}

	// 事件接口
	public void FreezMove() {
		bLockMove = true;
	}
	public void UnFreezMove() {
		bLockMove = false;
	}
	public void FreezFace() {
		bLockFace = true;
	}
	public void UnFreezFace() {
		bLockFace = false;
	}

    void Update() {
        // Debug drawing of the current path in green through the camera's line maker.
        if (isDrawPathFindLine) {
            pathFindMachine.DrawResultPath(_GetCameraLineMaker(), 0.1f, Color.green);
        }
    }
}
