/*
 * Wraps one character in play: a loaded Spine prefab with its colliders, plus the game state
 * around it, namely table data, a buff per affect type, a skill list, a shield count and weight
 * growth. Create only starts an asynchronous load through Storage. OnCompleted then adds PawnFsm,
 * Rigidbody2D and AIMove, applies the buffs given at creation, replays a move, skill or buff that
 * arrived before loading ended, and only then sets ready. Every coroutine runs on the PawnFsm
 * component, so fsm must exist before one starts, and Destroy stops the stored ones. For the local
 * pawn (mine), moves, bites and stealth removal also send packets through NetworkManager, and
 * weight gains drive friend ranking and tutorial UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

/// <summary>
/// A plain class rather than a component, so Update and LateUpdate run only when some owner calls
/// them.
/// </summary>
public class Pawn
{
    /// <summary>
    /// Stays true for 3 seconds after the boundary clip starts, so the clip cannot restart within
    /// that window even if it is shorter.
    /// </summary>
    bool isPlayingBoundSound;
    /// <summary>
    /// The culling components are added only to pawns that are not mine, so both stay null on the
    /// local pawn.
    /// </summary>
    MnAutoVisible mnAutoVisible;
    MnAutoVisibleChild mnAutoVisibleChild;
    public ParameterBox parameterBox;
    /// <summary>
    /// Handles to coroutines started on fsm, kept so that a new run can stop the old one and
    /// Destroy can stop them all.
    /// </summary>
    Coroutine coroutineCameraScale;
    Coroutine coroutinePawnScale;
    Coroutine coroutineHiding;
    Coroutine coroutineAutoShield;
    public List<SkillEntity> skillList;
    /// <summary>
    /// Holds one BuffEntity per AffectType; a second buff of a type already present goes into the
    /// existing entity instead of a new key.
    /// </summary>
    public Dictionary<AffectType, BuffEntity> buffEntities;
    /// <summary>
    /// Buffs handed over at creation, applied in OnCompleted and then set to null; RemoveBuff can
    /// drop entries from it before ready.
    /// </summary>
    List<BuffInfo> initialBuffInfoList;
    public float distanceFromPlayer;
    /// <summary>
    /// Set only by looping PlayAnimation calls and requeued after each one-shot; null until the
    /// first loop plays.
    /// </summary>
    string lastLoopAnimation;
    /// <summary>
    /// Only the first move info that arrives while the object exists snaps position and rotation;
    /// later ones are handed to aiMove.
    /// </summary>
    bool gotFirstMoveInfo;
    /// <summary>
    /// Only one pending move is kept, so a newer one overwrites an older one before OnCompleted
    /// replays it.
    /// </summary>
    MoveInfo reservedMoveInfo;
    ReservedSkill reservedSkill;
    ReservedBuff reservedBuff;
    GameObject goHud;
    UIPawnHud uiPawnHud;

    /// <summary>
    /// The collections and ParameterBox are built here so that buff and skill queries work before
    /// loading; ParameterBox.Init waits until OnCompleted.
    /// </summary>
    public Pawn()
    {
        reservedSkill = new ReservedSkill();
        reservedBuff = new ReservedBuff();
        skillList = new List<SkillEntity>();
        buffEntities = new Dictionary<AffectType, BuffEntity>();

        parameterBox = new ParameterBox();
    }
    public RscType rscType { get; protected set; }
    public string uniqueID { get; protected set; }
    public string serverID { get; protected set; }
    public string nickname { get; protected set; }
    public PawnInfo pawnInfo { get; protected set; }
    public bool localNpc { get; set; }
    public GameObject gameObject { get; protected set; }
    public Transform transform { get; protected set; }
    public Rigidbody2D rigidbody { get; protected set; }
    public SkeletonAnimation animation { get; protected set; }
    public BoxCollider2D collider { get; protected set; }
    public BoxCollider2D bodyCollider { get; protected set; }
    public BoxCollider2D touchCollider { get; protected set; }
    public Renderer renderer { get; protected set; }    
    public AudioSource boundAudio { get; protected set; }

    public ParticleSystem psTail { get; protected set; }
    
    /// <summary>
    /// Reads and writes go straight to the transform, which stays null until OnCompleted, so these
    /// properties are usable only after loading.
    /// </summary>
    public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    public Vector3 scale { get { return transform.localScale; } }
    public Vector3 origScale { get; protected set; }

    public bool ready { get; protected set; }

    /// <summary>
    /// These forward to pawnInfo, which Create assigns, so they need a successful Create first.
    /// </summary>
    public PawnType pawnType { get { return pawnInfo.pawnType; } }
    public int tableIndex { get { return pawnInfo.tableIndex; } }
    public int level { get { return pawnInfo.level; } }
    public Team team { get { return pawnInfo.team; } }
    public TableChar tblChar { get { return pawnInfo.tblChar; } }

    public SpawnRegion spawnRegion { get; protected set; }
    public PawnFsm fsm { get; protected set; }
    public AIMove aiMove { get; protected set; }
    public float runSpeed { get { return parameterBox.runSpeed; } }
    public long addWeight { get; protected set; }
    /// <summary>
    /// Table weight plus the puff-up bonus: pawnInfo.weight 200 with addWeight 100 gives 300.
    /// </summary>
    public long weight { get { return pawnInfo.weight + addWeight; } }
    public float rewardWeight { get { return tblChar.RewardWeight; } }
    /// <summary>
    /// Starts at tblChar.ShieldCount and drops by one per OnDamage; a bite breaks through once it
    /// goes below zero.
    /// </summary>
    public int shieldCount { get; protected set; }

    public bool mine { get; set; }
    public bool IsUser()
    {
        return pawnType == PawnType.User;
    }
    public bool IsMonster()
    {
        return pawnType == PawnType.Monster;
    }
    public Weak<Pawn> targetPawn { get; set; }
    public bool protection { get; set; }
    public bool serverObject { get; protected set; }   // is server's itemPawn.
    /// <summary>
    /// Returns false without loading when info, pawnInfo or tblChar is null or the Resource name is
    /// empty; otherwise returns what Storage.Load returns, and the rest happens in OnCompleted.
    /// </summary>
    public bool Create(MakePawnInfo info)
    {
        if (info == null)
            return false;
        if (info.pawnInfo == null)
            return false;
        if (info.pawnInfo.tblChar == null)
            return false;

        // These fields are assigned before the Resource check, so a failed Create still leaves
        // them set.
        rscType = info.rscType;
        uniqueID = info.uniqueID;
        serverID = info.serverID;
        nickname = info.nickname;
        pawnInfo = info.pawnInfo;
        serverObject = info.serverObject;
        initialBuffInfoList = info.buffInfoList;

        var resource = info.pawnInfo.tblChar.Resource;
        if (string.IsNullOrEmpty(resource))
            return false;

        spawnRegion = info.spawnRegion;        
        
        // info rides along as custom data so that OnCompleted can read the position, rotation,
        // server scale and completion callback.
        return Storage.Load(RscType.Pawn, RscPathType.Resources, resource, OnCompleted, info);
    }
    /// <summary>
    /// Builds the pawn once the prefab has loaded. The order is fixed: fsm before anything that
    /// starts coroutines or sets state, parameterBox before scaling, aiMove before buffs
    /// (RefreshStat writes its runSpeed), and skills before ready.
    /// </summary>
    void OnCompleted(Storage.Result result)
    {
        var info = result.customData as MakePawnInfo;
        // If creating the object fails, the method returns with ready still false, so Update stays
        // inert and the reserved items are kept.
        gameObject = Storage.Create(info.rscType, result.data.rscName, info.pos, info.rot);
        if (gameObject == null)
            return;
        transform = gameObject.transform;

        animation = gameObject.GetComponent<SkeletonAnimation>();
        collider = gameObject.GetComponent<BoxCollider2D>();
        renderer = gameObject.GetComponent<Renderer>();
        
        var goBodyCollider = Util.FindGameObject(gameObject, "body_collider");
        if (goBodyCollider != null)
            bodyCollider = goBodyCollider.GetComponent<BoxCollider2D>();
        var goTouchColider = Util.FindGameObject(gameObject, "touch_collider");
        if (goTouchColider != null)
            touchCollider = goTouchColider.GetComponent<BoxCollider2D>();

        fsm = gameObject.AddComponent<PawnFsm>();
        fsm.Init(this);
        // mine has to be set before loading finishes to get the Player tag, the tail effect and
        // the boundary audio.
        if (mine)
            gameObject.tag = "Player";

        parameterBox.Init(this);

        transform.position = info.pos;
        transform.rotation = info.rot;
        // The prefab scale is captured before any multiplier: origScale (1,1,1) with
        // parameterBox.scale 1.5 gives (1.5,1.5,1.5).
        origScale = transform.localScale;

        // Users and client-side pawns scale from the parameter box; only server item pawns that
        // are not users take the scale sent with MakePawnInfo.
        if (IsUser() || !serverObject)
            transform.localScale = (origScale * parameterBox.scale);
        else
            transform.localScale = (origScale * info.serverNpcScale);

        shieldCount = tblChar.ShieldCount;

        // Dynamic body with gravity off and rotation frozen, so physics moves it in the plane
        // without spinning it.
        rigidbody = gameObject.AddComponent<Rigidbody2D>();
        rigidbody.gravityScale = 0;
        rigidbody.freezeRotation = true;
        rigidbody.isKinematic = false;

        // Needs renderer, assigned above, and pawnType from pawnInfo.
        SetDefaultRenderOrder();

        fsm.currentState = PawnFsmState.Create;
                
        aiMove = Util.AddComponent<AIMove>(gameObject);
        aiMove.Init(this);

        // +++ tail +++        
        if (mine)
        {
            // The tail effect is attached only to the local pawn; OnCompletedFxTail turns its
            // emission off until SetActiveFxTail enables it.
            var slotTail = Util.FindGameObject(gameObject, "slot_tail");
            if (slotTail != null)
            {
                EffectManager.Play(tblChar.FxTail, Vector3.zero, transform.localScale, slotTail, OnCompletedFxTail);
            }

            boundAudio = gameObject.AddComponent<AudioSource>();
            boundAudio.clip = Resources.Load("Sound/character_boundary_1") as AudioClip;
        }
        // --- tail ---

        if (!mine)
        {
            // Remote users get a 12.0 culling radius and every other remote pawn gets 0.5.
            mnAutoVisible = gameObject.AddComponent<MnAutoVisible>();
            if (mnAutoVisible != null)
            {
                mnAutoVisible.viewCamera = Camera.main;
                if (IsUser())
                    mnAutoVisible.radius = 12.0f;
                else
                    mnAutoVisible.radius = 0.5f;
            }

            mnAutoVisibleChild = gameObject.AddComponent<MnAutoVisibleChild>();
            if (mnAutoVisibleChild != null)
            {
                if (IsUser())
                    mnAutoVisibleChild.radius = 12.0f;
                else
                    mnAutoVisibleChild.radius = 0.5f;
            }

            if (IsUser() && AccountInfo.IsFriend(uniqueID))
            {
                GameObject goSlotCenter = FindSlot("slot_center");
                EffectManager.Play("fx_friend", goSlotCenter, (go) =>
                {
                });
            }
        }

        // Initial buffs are applied while the state is Create, so the Die and AutoRevival guards
        // in AddBuff let them through.
        if (initialBuffInfoList != null)
        {
            for (var index=0; index<initialBuffInfoList.Count; index++)
            {
                AddBuff(initialBuffInfoList[index].buffTblIndex, initialBuffInfoList[index].finishTime);
            }
            initialBuffInfoList = null;
        }

        // The move replay is limited to users; for other pawn types reservedMoveInfo stays set.
        if (IsUser() && reservedMoveInfo != null)
        {
            aiMove.BeginMove(reservedMoveInfo);
            reservedMoveInfo = null;
        }

        // The callback runs before skills are built and before ready is true, so it sees an empty
        // skillList.
        if (info.fnCompleted != null)
            info.fnCompleted(this);

        // Defaults come first, then natural skills with a positive index: three defaults plus both
        // natural skills give five entries.
        for (var index = 0; index < GlobalData.SKILL_DEFAULT_LIST.Count; index++)
        {
            var skillEntity = new SkillEntity();
            skillEntity.Init(GlobalData.SKILL_DEFAULT_LIST[index]);
            skillList.Add(skillEntity);
        }
        if (tblChar.NaturalSkill1 > 0)
        {
            var skillEntity = new SkillEntity();
            skillEntity.Init(tblChar.NaturalSkill1);
            skillList.Add(skillEntity);
        }
        if (tblChar.NaturalSkill2 > 0)
        {
            var skillEntity = new SkillEntity();
            skillEntity.Init(tblChar.NaturalSkill2);
            skillList.Add(skillEntity);
        }
        
        // Set after the skill list is filled, so the reserved skill below can find its
        // SkillEntity.
        ready = true;

        // have is cleared before BeginSkill, so a reserved skill that fails is dropped, not
        // retried.
        if (reservedSkill.have)
        {
            reservedSkill.have = false;
            BeginSkill(reservedSkill.skillIndex);
        }

        if (reservedBuff.have)
        {
            reservedBuff.have = false;
            AddBuff(reservedBuff.buffIndex, reservedBuff.finishTime);
        }
    }    
    /// <summary>
    /// Stops the stored coroutines while fsm still exists, then destroys fsm and the object;
    /// afterwards the fsm-based checks report the pawn as dead.
    /// </summary>
    public void Destroy()
    {
        animation = null;
        
        if (coroutineCameraScale != null)
            fsm.StopCoroutine(coroutineCameraScale);        
        if (coroutinePawnScale != null)
            fsm.StopCoroutine(coroutinePawnScale);
        if (coroutineHiding != null)
            fsm.StopCoroutine(coroutineHiding);
        if (coroutineAutoShield != null)
            fsm.StopCoroutine(coroutineAutoShield);
        
        if (fsm != null)
        {
            fsm.Destroy();
            fsm = null;
        }
        
        targetPawn = null;
                
        aiMove = null;
        
        if (gameObject != null)
            GameObject.Destroy(gameObject);
    }
    
    /// <summary>
    /// The only per-frame work is refreshing the debug HUD text, and only after loading.
    /// </summary>
    public void Update()
    {
        if (!ready)
            return;

        UpdateUI();
    }
    public void LateUpdate()
    {
        if (!ready)
            return;
    }
    
    /// <summary>
    /// Assigns only when the state differs, so requesting the current state again leaves
    /// fsm.currentState untouched.
    /// </summary>
    public void SetCurrentState(PawnFsmState pawnFsmState)
    {
        if (fsm == null)
            return;

        var state = (PawnFsmState)fsm.currentState;
        if (state == pawnFsmState)
            return;

        fsm.currentState = pawnFsmState;
    }
    /// <summary>
    /// A pawn on the same team, or a pawn where either side is Neutral, is not an enemy: team A
    /// against Neutral gives false.
    /// </summary>
    public bool IsEnemy(Team anotherTeam)
    {
        if (anotherTeam == this.team)
            return false;
        if (this.team == Team.Neutral)
            return false;
        if (anotherTeam == Team.Neutral)
            return false;

        return true;
    }

    //Fx
    void OnCompletedFxTail(GameObject go)
    {
        psTail = go.GetComponent<ParticleSystem>();
        if (psTail == null)
            return;
        
        var emission = psTail.emission;
        emission.enabled = false;
    }
    public void SetActiveFxTail(bool active)
    {
        if (psTail == null)
            return;

        var emission = psTail.emission;
        emission.enabled = active;
    }
    public float GetAngle()
    {
        if (transform == null)
            return 0;

        return transform.rotation.eulerAngles.z;
    }
    /// <summary>
    /// Uses the table Scale, not the transform's current scale: a collider width of 2 with Scale
    /// 1.5 gives 3.
    /// </summary>
    public float GetRadius()
    {
        if (bodyCollider == null)
            return 0;

        return bodyCollider.size.x * tblChar.Scale;
    }    

    /// <summary>
    /// Plays only for the local pawn with sound on, and not while the clip or the 3-second lock
    /// from ProcPlaySoundBoundary is active.
    /// </summary>
    public void PlaySound_Boundary()
    {
        if (!mine)
            return;
        if (!SoundManager.soundOn)
            return;
        if (boundAudio == null)
            return;
        if (boundAudio.isPlaying)
            return;
        if (isPlayingBoundSound)
            return;

        fsm.StartCoroutine(ProcPlaySoundBoundary());
    }
    IEnumerator ProcPlaySoundBoundary()
    {
        isPlayingBoundSound = true;

        boundAudio.Play();
        
        yield return new WaitForSeconds(3.0f);

        isPlayingBoundSound = false;
    }

    //fsm
    public bool IsAlert()
    {
        if (fsm == null)
            return false;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Alert;
    }
    public bool IsCreate()
    {
        if (fsm == null)
            return false;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Create;
    }
    /// <summary>
    /// With no fsm, IsDead, IsAutoRevival and IsDisappear return true, while the other state checks
    /// return false, so an unloaded or destroyed pawn is skipped by ProcessAttack and AddBuff.
    /// </summary>
    public bool IsDead()
    {
        if (fsm == null)
            return true;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Die;
    }
    public bool IsAutoRevival()
    {
        if (fsm == null)
            return true;

        if ((PawnFsmState)fsm.currentState == PawnFsmState.AutoRevival)
            return true;

        return false;
    }
    public bool IsDisappear()
    {
        if (fsm == null)
            return true;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Disappear;
    }
    public bool IsIdle()
    {
        if (fsm == null)
            return false;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Idle;
    }
    public bool IsPatrol()
    {
        if (fsm == null)
            return false;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Patrol;
    }
    public bool IsSkill()
    {
        if (fsm == null)
            return false;
        return (PawnFsmState)fsm.currentState == PawnFsmState.Skill;
    }
    public bool IsDash()
    {
        return parameterBox.dash;
    }
    /// <summary>
    /// Stun and stealth are judged only by whether a buff of that type is present, not by its
    /// finish time.
    /// </summary>
    public bool IsStun()
    {
        return buffEntities.ContainsKey(AffectType.Stun);
    }
    public bool IsStealth()
    {
        return buffEntities.ContainsKey(AffectType.Stealth);
    }

    //animation    
    public GameObject FindSlot(string slotName)
    {
        if (string.IsNullOrEmpty(slotName))
            return gameObject;
            
        return Util.FindGameObject(gameObject, slotName);
    }
    /// <summary>
    /// Works on track 0 and returns false when that animation is already current or the skeleton
    /// lacks it. With "idle" looping, PlayAnimation("hit", false) sets hit, then queues idle to
    /// loop again with delay 0.
    /// </summary>
    public bool PlayAnimation(string aniName, bool loop, bool addLastLoopAni = true)
    {
        if (animation == null)
            return false;

        if (IsPlayingAnim(aniName))     // prevent from flickering animation.
            return false;

        if (!HasAnimation(aniName))
            return false;

        animation.state.SetAnimation(0, aniName, loop);

        if (loop)
        {
            lastLoopAnimation = aniName;
        }
        else
        {
            // A one-shot animation is followed by the last looping one, if a loop has played yet.
            if (addLastLoopAni && lastLoopAnimation != null)
                AddAnimation(lastLoopAnimation, true, 0);
        }

        return true;
    }
    public void AddAnimation(string aniName, bool loop, float delay = 0)
    {
        if (animation == null)
            return;

        animation.state.AddAnimation(0, aniName, loop, delay);
    }
    /// <summary>
    /// An inactive object counts as not playing; gameObject itself must be non-null.
    /// </summary>
    public bool IsPlayingAnim(string aniName)
    {
        if (!gameObject.activeSelf)
            return false;

        if (animation == null)
            return false;
        if (animation.state == null)
            return false;

        TrackEntry trackEntry = animation.state.GetCurrent(0);
        if (trackEntry == null)
            return false;
        if (trackEntry.Animation == null)
            return false;

        try
        {
            if (animation.state.GetCurrent(0).Animation.Name != aniName)
                return false;
        }
        catch (Exception)
        {
            return false;
        }
        
        return true;
    }
    public bool HasAnimation(string aniName)
    {
        if (animation == null)
            return false;

        return (animation.skeleton.Data.FindAnimation(aniName) != null);
    }

    public bool hiding { get; protected set; }

    /// <summary>
    /// Only a tapped object carrying a PawnFsm whose owner is another pawn that is alive, not
    /// reviving, not disappearing and not hiding becomes the target; the pawn then runs to it at
    /// its current run speed and plays the picking effect and touch sound.
    /// </summary>
    public void ProcessAttack(GameObject goPicked)
    {
        if (goPicked == null)
            return;

        PawnFsm pawnFsm = goPicked.GetComponent<PawnFsm>();
        if (pawnFsm == null)
            return;
        if (pawnFsm.owner == null)
            return;
        if (pawnFsm.owner.mine)
            return;
        if (pawnFsm.owner.IsDead())
            return;
        if (pawnFsm.owner.IsAutoRevival())
            return;
        if (pawnFsm.owner.IsDisappear())
            return;
        if (pawnFsm.owner.hiding)
            return;

        targetPawn = pawnFsm.owner;        
        MoveToTarget(pawnFsm.owner, parameterBox.runSpeed, GlobalData.END_REACHED_DISTANCE);

        EffectManager.PlayPicking(Vector3.zero, Quaternion.identity, goPicked);

        if (!pawnFsm.owner.mine)
        {
            SoundManager.PlaySound("ui_touch_target_1");
        }
    }
    public Pawn GetTarget()
    {
        if (targetPawn == null)
            return null;

        return targetPawn.target;
    }
    /// <summary>
    /// The move destination is set to the last target position if that target still has a
    /// transform, otherwise to the current position; the target is then cleared and, for the local
    /// pawn, the picking effect is hidden.
    /// </summary>
    public void ResetTarget()
    {
        if (targetPawn != null && targetPawn.target != null && targetPawn.target.transform != null)
        {
            aiMove.moveDest = targetPawn.target.position;
        }
        else
        {
            aiMove.moveDest = position;
        }

        targetPawn = null;

        if (mine)
            EffectManager.DeactivePickingEffect();
    }
    
    /// <summary>
    /// Called on the bitten pawn with the biter. A stealthed attacker loses stealth first, and the
    /// local attacker reports that removal to the server.
    /// </summary>
    public void OnDamage(Pawn attacker)
    {
        if (attacker == null)
            return;

        if (attacker.HasBuff(AffectType.Stealth))
        {
            attacker.RemoveBuff(AffectType.Stealth);
            if (attacker.mine)
                TMnSingleton<NetworkManager>.Instance.Send_RemoveBuff(AffectType.Stealth);
        }

        PlayAnimation("hit", false);

        // The bite effect plays only on the bite that will break through, meaning a shield count
        // of 0 or lower before the decrement.
        if (this.shieldCount <= 0)
        {
            var goBloodParticle = attacker.FindSlot("slot_mouth");
            EffectManager.Play("fx_bite", Vector3.zero, attacker.scale, goBloodParticle);
        }
        
        // With ShieldCount 1, the first bite leaves 0 and does nothing more; the second plays the
        // bite effect, leaves -1 and breaks through.
        this.shieldCount--;

        // Only the local attacker reports a break-through. Server objects are identified by
        // serverID; other pawns are identified by table index, and the attacker also plays the eat
        // sound and sets the victim to Die locally.
        if (this.shieldCount < 0)
        {
            attacker.ResetTarget();
            if (attacker.mine)
            {
                if (serverObject)
                {
                    TMnSingleton<NetworkManager>.Instance.Send_Bump(serverID, attacker.position);
                }
                else
                {
                    TMnSingleton<NetworkManager>.Instance.Send_Bump(tblChar.Index, attacker.position);

                    if (attacker.mine)
                        SoundManager.PlayEatSound();

                    SetCurrentState(PawnFsmState.Die);
                }
            }
        }        
    }

    public bool CanHide()
    {
        return (tblChar.Hiding == 1);
    }
    /// <summary>
    /// Turning hiding on clears every targeting of this pawn in PawnManager and starts the
    /// visibility loop; turning it off only clears the flag, and the loop exits within 0.1 s and
    /// restores visibility.
    /// </summary>
    public void SetHiding(bool hiding)
    {
        this.hiding = hiding;

        if (hiding)
        {
            TSingleton<PawnManager>.Instance.ResetTarget(this);

            coroutineHiding = fsm.StartCoroutine(HidingUpdateProc());
        }
    }    
    IEnumerator HidingUpdateProc()
    {
        // Only remote pawns have the culling components.
        if (mnAutoVisible != null)
        {
            mnAutoVisibleChild.enabled = false;
            mnAutoVisible.enabled = false;
        }

        // Polls every 0.1 s: the renderer is hidden while the fsm is in Alert and shown in any
        // other state.
        while (hiding)
        {
            if ((PawnFsmState)fsm.currentState == PawnFsmState.Alert)
            {
                renderer.enabled = false;
            }
            else
            {
                renderer.enabled = true;
            }            
            
            yield return new WaitForSeconds(0.1f);
        }
        renderer.enabled = true;

        if (mnAutoVisible != null)
        {
            mnAutoVisibleChild.enabled = true;
            mnAutoVisible.enabled = true;
        }
    }

    /// <summary>
    /// Needs a positive Puffup percentage in the table and the Alert state.
    /// </summary>
    public bool CanPuffUp()
    {
        if (tblChar.Puffup <= 0)
            return false;
        if (!IsAlert())
            return false;

        return true;
    }
    public void ApplyPuffUp()
    {
        // Puffup is a percentage of base weight: weight 200 with Puffup 50 gives 200 × 50 × 0.01 =
        // 100 extra weight.
        this.addWeight = Convert.ToInt64(pawnInfo.weight * tblChar.Puffup * 0.01f);
        PlayAnimation("puffup", true);
    }
    /// <summary>
    /// Drops the bonus and goes back to the looping idle animation.
    /// </summary>
    public void ResetPuffUp()
    {
        this.addWeight = 0;
        PlayAnimation("idle", true);
    }

    // buff
    public void ClearBuff()
    {
        foreach (var buffEntity in buffEntities.Values)
        {
            buffEntity.RemoveBuff(this);
        }
        buffEntities.Clear();

        RefreshStat();
    }
    /// <summary>
    /// Ignored when the table has no row, or when the pawn counts as dead or reviving, which
    /// includes having no fsm yet.
    /// </summary>
    public void AddBuff(int buffIndex, DateTime finishTime)
    {
        var tblBuff = TableManager.GetTableBuff(buffIndex);
        if (tblBuff == null)
            return;

        if (IsDead())
            return;
        
        if (IsAutoRevival())
            return;

        var affectType = (AffectType)tblBuff.affectType;
        if (!buffEntities.ContainsKey(affectType))
            buffEntities[affectType] = new BuffEntity();
        buffEntities[affectType].AddBuff(this, tblBuff, finishTime);

        // On a remote pawn, a stealth buff clears the visible effects of all its buffs. Removing
        // stealth later restores them.
        if (!mine && tblBuff.affectType == (int)AffectType.Stealth)
        {
            foreach (var buffEntity in buffEntities.Values)
            {
                buffEntity.ClearEffect();
            }
        }
        
        RefreshStat();
    }
    /// <summary>
    /// Clears pending copies first: before ready, the first initial buff of this type; and the
    /// reserved buff if it has this type. Then the active entity is removed, and stats refresh only
    /// if one existed.
    /// </summary>
    public void RemoveBuff(AffectType affectType)
    {   
        if (!ready && (initialBuffInfoList != null))
        {
            for (var index=0; index<initialBuffInfoList.Count; index++)
            {
                var tblBuff = TableManager.GetTableBuff(initialBuffInfoList[index].buffTblIndex);
                if (tblBuff == null)
                    continue;
                if (tblBuff.affectType != (int)affectType)
                    continue;

                initialBuffInfoList.RemoveAt(index);
                break;
            }
        }
        if (reservedBuff.have)
        {
            var tblBuff = TableManager.GetTableBuff(reservedBuff.buffIndex);
            if (tblBuff != null)
            {
                if (tblBuff.affectType == (int)affectType)
                    reservedBuff.have = false;
            }
        }
        
        if (!buffEntities.ContainsKey(affectType))
            return;

        var buffEntity = buffEntities[affectType];
        if (buffEntity == null)
            return;

        buffEntity.RemoveBuff(this);

        buffEntities.Remove(affectType);

        // insight
        if (!mine && affectType == AffectType.Stealth)
        {
            foreach (var entity in buffEntities.Values)
            {
                entity.RestoreEffect(this);
            }
        }

        RefreshStat();
    }
    public bool HasBuff(AffectType affectType)
    {
        return buffEntities.ContainsKey(affectType);
    }
    public BuffEntity GetBuff(AffectType affectType)
    {
        if (!HasBuff(affectType))
            return null;

        return buffEntities[affectType];
    }

    //move
    public void Move(MoveInfo moveInfo)
    {
        if (gameObject != null && !gotFirstMoveInfo)
        {
            transform.position = moveInfo.pos;
            transform.rotation = moveInfo.rot;
            gotFirstMoveInfo = true;
        }

        if (!ready)
        {
            reservedMoveInfo = moveInfo;
        }
        else
        {
            aiMove.PushMove(moveInfo);
        }
    }
    /// <summary>
    /// Always stores the move as pending, even after ready; only OnCompleted replays pending moves.
    /// </summary>
    public void ReserveMoveInfo(MoveInfo moveInfo)
    {
        if (gameObject != null && !gotFirstMoveInfo)
        {
            transform.position = moveInfo.pos;
            transform.rotation = moveInfo.rot;
            gotFirstMoveInfo = true;
        }

        reservedMoveInfo = moveInfo;
    }

    /// <summary>
    /// Keeps any current pawn target; the local pawn tells the server about the move unless
    /// sendPacket is false.
    /// </summary>
    public void MoveToTarget(Pawn targetPawn, float speed, float endReachedDistance, bool sendPacket = true)
    {
        if (aiMove == null)
            return;
        aiMove.MoveToTarget(targetPawn, speed, endReachedDistance);

        if (mine && sendPacket)
            TMnSingleton<NetworkManager>.Instance.Send_Move();
    }
    /// <summary>
    /// Clears any pawn target through ResetTarget before heading to the fixed point.
    /// </summary>
    public void MoveToTarget(Vector3 dest, float speed, float endReachedDistance = 0f, bool sendPacket = true)
    {
        if (aiMove == null)
            return;

        ResetTarget();

        aiMove.MoveToTarget(dest, speed, endReachedDistance);

        if (mine && sendPacket)
            TMnSingleton<NetworkManager>.Instance.Send_Move();
    }

    public void StopMoving(bool slowDown, bool dontSend = false)
    {
        if (aiMove == null)
            return;
        aiMove.StopMoving(slowDown, dontSend);
    }
    public bool IsRunning()
    {
        if (aiMove == null)
            return false;
        return aiMove.IsRunning();
    }
    public bool targetReached { get { return aiMove.targetReached; } }

    /// <summary>
    /// Leaves auto mode in the fsm and clears the account's moving-to-portal flag.
    /// </summary>
    public void SetLastAutoClearTime(float time)
    {
        fsm.lastAutoClearTime = time;
        fsm.isNowAuto = false;

        AccountInfo.isMovingToPortal = false;
    }

    public void SetColor(Color color)
    {
        if (animation == null)
            return;

        animation.skeleton.SetColor(color);
    }
    /// <summary>
    /// Replaces any tint with white at the given alpha, so a colour set through SetColor is lost.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (animation == null)
            return;

        Color color = Color.white;
        color.a = alpha;        
        animation.skeleton.SetColor(color);
    }
    /// <summary>
    /// Users sort by whether they are mine, monsters use the NPC order, and other pawn types keep
    /// their current order; calling this again undoes SetRushRenderOrder.
    /// </summary>
    public void SetDefaultRenderOrder()
    {
        renderer.sortingLayerName = "Pawn";
        switch (pawnType)
        {
            case PawnType.User:
                if (mine)
                    renderer.sortingOrder = Defines.sortingOrder_Mine;
                else
                    renderer.sortingOrder = Defines.sortingOrder_User;
                break;            
            case PawnType.Monster:
                renderer.sortingOrder = Defines.sortingOrder_Npc;
                break;
        }
    }
    public void SetRushRenderOrder()
    {        
        renderer.sortingOrder = Defines.sortingOrder_Rush;
    }

    //skill
    public SkillEntity FindSkillEntity(int skillIndex)
    {
        return skillList.Find((item) =>
        {
            return (item.skillIndex == skillIndex);
        });
    }
    /// <summary>
    /// There is one slot, so a later reservation overwrites an earlier one; replay uses only
    /// skillIndex.
    /// </summary>
    public void ReserveSkill(Vector3 pos, Quaternion rot, int skillIndex)
    {
        reservedSkill.have = true;
        reservedSkill.pos = pos;
        reservedSkill.rot = rot;
        reservedSkill.skillIndex = skillIndex;
    }
    public void ReserveBuff(int buffIndex, DateTime finishTime)
    {
        reservedBuff.have = true;
        reservedBuff.buffIndex = buffIndex;
        reservedBuff.finishTime = finishTime;
    }

    public bool IsUnbeatable()
    {
        if (protection)
            return true;

        return false;
    }
    /// <summary>
    /// Needs both a table row and an entry in skillList. The local pawn also needs enough gold and
    /// must not already be in Skill. curTblSkill is set before the state change so that the Skill
    /// state can read it.
    /// </summary>
    public bool BeginSkill(int skillIndex)
    {
        var tblSkill = TableManager.GetTableSkill(skillIndex);
        if (tblSkill == null)
            return false;

        var skillEntity = FindSkillEntity(skillIndex);
        if (skillEntity == null)
            return false;

        if (mine)
        {
            if (skillEntity.tblSkill.ConsumeGold > AccountInfo.gold)
                return false;
        
            if (IsSkill())
                return false;
        }

        if (!CanUseSkill(skillEntity))
            return false;

        fsm.curTblSkill = tblSkill;
        SetCurrentState(PawnFsmState.Skill);

        SoundManager.PlaySound(skillEntity.tblSkill.Sound);
        
        return true;
    }    
    /// <summary>
    /// Dead or stunned pawns cannot use skills. Sonar needs the local pawn outside Peace, Nest
    /// needs a battle type other than Peace, GiveBuff needs a buff index above zero, and Portal
    /// works only in Peace; any other affect type passes.
    /// </summary>
    bool CanUseSkill(SkillEntity skillEntity)
    {
        if (IsDead())
            return false;
        if (IsStun())
            return false;
    
        switch(skillEntity.affectType)
        {
            case AffectType.Sonar:
                if (!mine)
                    return false;
                if (AccountInfo.battleType == BattleType.Peace)
                    return false;
                break;
            case AffectType.Nest:
                if (AccountInfo.battleType == BattleType.Peace)
                    return false;
                break;
            case AffectType.GiveBuff:
                if (skillEntity.tblSkill.Buff <= 0)
                    return false;
                break;
            case AffectType.Portal:
                if (AccountInfo.battleType != BattleType.Peace)
                    return false;
                break;
        }

        return true;
    }

    //passive
    public int GetPassiveLevel(int passiveIndex)
    {
        if (!pawnInfo.passives.ContainsKey(passiveIndex))
            return 0;

        return pawnInfo.passives[passiveIndex];
    }
    /// <summary>
    /// The value grows linearly with level: Increase 0.05 at level 3 gives 0.15.
    /// </summary>
    public float GetPassiveValue(int passiveIndex)
    {
        int passiveLevel = GetPassiveLevel(passiveIndex);
        if (passiveLevel == 0)
            return 0;

        var tblPassive = TableManager.GetTablePassive(passiveIndex);
        if (tblPassive == null)
            return 0;

        return tblPassive.Increase * passiveLevel;
    }
    public int GetNatualSkill1()
    {
        return tblChar.NaturalSkill1;
    }
    public int GetNatualSkill2()
    {
        return tblChar.NaturalSkill2;
    }

    /// <summary>
    /// Restarts the timer, so only one pending auto-shield request exists at a time.
    /// </summary>
    public void BeginAutoShield()
    {
        if (coroutineAutoShield != null)
        {
            fsm.StopCoroutine(coroutineAutoShield);
            coroutineAutoShield = null;
        }
        coroutineAutoShield = fsm.StartCoroutine(AutoShieldProc());
    }
    /// <summary>
    /// Waits the cooldown of the auto-shield item's skill, then sends a single use-item request; it
    /// does not repeat.
    /// </summary>
    IEnumerator AutoShieldProc()
    {
        var tblItem = TableManager.GetTableItem(Defines.itemAutoShield);
        if (tblItem == null)
            yield break;
        var tblSkill = TableManager.GetTableSkill(tblItem.SkillIndex);
        if (tblSkill == null)
            yield break;

        yield return new WaitForSeconds(tblSkill.Cooltime);

        TMnSingleton<NetworkManager>.Instance.Send_UseItem(tblItem.Index);
    }

    //weight    
    public void RefreshStat()
    {
        if (parameterBox == null)
            return;
        
        parameterBox.Refresh();

        aiMove.runSpeed = parameterBox.runSpeed;
    }
    /// <summary>
    /// incWeight may be negative; weightMax and weightWeek only ever rise. Stack weight grows only
    /// for positive gains on the local pawn while ranking is Playing, unless ignoreStackWeight is
    /// set.
    /// </summary>
    public void IncWeight(long incWeight, bool ignoreStackWeight = false)
    {
        // Once the weight passes this bound, the call changes nothing.
        if (pawnInfo.weight > 1.7014117e+38f)
            return;

        var beforeWeight = pawnInfo.weight;

        bool isIncreasedWeightStack = false;
        pawnInfo.weight += incWeight;

        if (pawnInfo.weightMax < pawnInfo.weight)
            pawnInfo.weightMax = pawnInfo.weight;
        if (pawnInfo.weightWeek < pawnInfo.weight)
            pawnInfo.weightWeek = pawnInfo.weight;

        if (mine && incWeight > 0)
        {
            if (AccountInfo.rankingState == RankingState.Playing)
            {
                if ((incWeight > 0) && !ignoreStackWeight)
                {
                    pawnInfo.weightStack += incWeight;
                    isIncreasedWeightStack = true;
                    AccountInfo.RefreshFriendRanking(pawnInfo.weightStack);
                }
            }

            // 내 친구 랭킹 casting
            if (isIncreasedWeightStack)
            {
                var playerCurrentRanking = AccountInfo.GetCurrentFriendRanking();
                // A smaller number means a better place. If the stored ranking is 5 and the
                // current one is 3, list entry 3 is shown as passed, with the player at 3 and that
                // friend at 4, and 3 becomes the stored ranking.
                if (AccountInfo.playerFriendRanking > playerCurrentRanking)
                {
                    var upperRanking = (playerCurrentRanking - 1);
                    if (AccountInfo.friendRankings.Count > (upperRanking + 1))
                    {
                        var friendRankingInfo = AccountInfo.friendRankings[upperRanking + 1];

                        var rankingChangeInfo = new UIRankingChangeInfo();
                        rankingChangeInfo.Set(AccountInfo.nickname, AccountInfo.tmpKakaoThumbnailImage, (playerCurrentRanking), friendRankingInfo.nickname, friendRankingInfo.friendInfo.thumbnailImage, (playerCurrentRanking + 1));
                        TSingleton<UIManager>.Instance.rankingUp.Show(rankingChangeInfo);
                    }
                    AccountInfo.playerFriendRanking = playerCurrentRanking;
                }
            }

            // The GotWeight notice takes priority; WeightRecord is checked only when the gain did
            // not add to the stack.
            if (TableManager.CanUseTutorial(TutKind.GotWeight, beforeWeight, this.pawnInfo.weight))
            {
                UIManager.ShowTutorialNotice(TutKind.GotWeight, beforeWeight, this.pawnInfo.weight);
            }
            else
            {
                if (!isIncreasedWeightStack)
                {                    
                    if (TableManager.CanUseTutorial(TutKind.WeightRecord, beforeWeight, this.pawnInfo.weight, this.pawnInfo.weightMax))
                    {
                        UIManager.ShowTutorialNotice(TutKind.WeightRecord, beforeWeight, this.pawnInfo.weight, this.pawnInfo.weightMax);
                    }
                }
            }            
        }

        // A different growth row after the refresh means a growth step. Within the same League the
        // camera and body scale animate and the growth sound plays; across Leagues those are
        // skipped, though the local pawn still drops its target.
        var tblGrowth = this.parameterBox.tblGrowth;
        
        parameterBox.Refresh();

        if (parameterBox.tblGrowth != tblGrowth)
        {
            if (mine)
            {
                if (parameterBox.tblGrowth.League == tblGrowth.League)
                    BeginGrowthMapScale();

                ResetTarget();
            }

            if (parameterBox.tblGrowth.League == tblGrowth.League)
            {
                BeginGrowthScale();

                SoundManager.PlaySound("character_growth_1");
            }
        }
    }
    /// <summary>
    /// The camera target is the growth camera size plus the Insight buff's Param1, capped at
    /// Param2: 10 + 3 with a cap of 12 gives 12.
    /// </summary>
    public void BeginGrowthMapScale()
    {
        if (coroutineCameraScale != null)
        {
            fsm.StopCoroutine(coroutineCameraScale);
        }

        float nextCameraScale = parameterBox.tblGrowth.Camera;
        var buffEntity = this.GetBuff(AffectType.Insight);
        if (buffEntity != null)
        {
            nextCameraScale += buffEntity.tblBuff.Param1;
            nextCameraScale = Mathf.Min(nextCameraScale, buffEntity.tblBuff.Param2);
        }

        coroutineCameraScale = fsm.StartCoroutine(UpdateCameraSizeProc(nextCameraScale));
    }
    /// <summary>
    /// Animates only when the x scale differs from the parameter box scale; a running scale
    /// animation is replaced.
    /// </summary>
    public void BeginGrowthScale()
    {
        if (transform.localScale.x != parameterBox.scale)
        {
            if (coroutinePawnScale != null)
            {
                fsm.StopCoroutine(coroutinePawnScale);
            }

            coroutinePawnScale = fsm.StartCoroutine(UpdatePawnScaleProc(parameterBox.scale));
        }
    }
    /// <summary>
    /// Lerps for one second to a uniform scale that ignores origScale: from 1 to 2, half a second
    /// in gives 1.5. Afterwards every buff effect is cleared and restored so that it is rebuilt
    /// after the resize.
    /// </summary>
    IEnumerator UpdatePawnScaleProc(float nextScale)
    {
        float t = 0;
        float tDuration = 1f;
        float startScale = transform.localScale.x;
        while (t < tDuration)
        {
            t = Mathf.Min(t + Time.deltaTime / tDuration, tDuration);

            transform.localScale = Vector3.one * Mathf.Lerp(startScale, nextScale, t);

            yield return null;
        }

        foreach (var buffEntity in buffEntities.Values)
        {
            buffEntity.ClearEffect();
        }
        foreach (var buffEntity in buffEntities.Values)
        {
            buffEntity.RestoreEffect(this);
        }
    }
    /// <summary>
    /// Each frame closes a deltaTime fraction of the remaining gap: size 8 toward 10 at deltaTime
    /// 0.02 becomes 8.04. The loop ends only when the size reaches or passes the target.
    /// </summary>
    IEnumerator UpdateCameraSizeProc(float nextCameraScale)
    {
        if (Camera.main.orthographicSize < nextCameraScale)
        {
            while (Camera.main.orthographicSize < nextCameraScale)
            {
                Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, nextCameraScale, Time.deltaTime * 1.0f);
                yield return null;
            }
        }
        else
        {
            while (Camera.main.orthographicSize > nextCameraScale)
            {
                Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, nextCameraScale, Time.deltaTime * 1.0f);
                yield return null;
            }
        }
    }

    // rusher
    public void SetAddSpeed(float speedRate)
    {
        // Stored in the parameter box and applied through the stat refresh; the HUD shows it while
        // it is nonzero.
        parameterBox.addRunSpeed = speedRate;
        RefreshStat();
    }

    public void SetPassiveStat(int passiveIndex, int passiveLevel)
    {
        // Adds a passive or overwrites its level, then recomputes stats.
        pawnInfo.passives[passiveIndex] = passiveLevel;
        RefreshStat();
    }

    // hud
    public void CreateHud()
    {        
        // A HUD is loaded only when none is attached; loading is asynchronous and finishes in
        // OnHudCompleted.
        if (goHud != null && uiPawnHud != null)
            return;

        Storage.Load(RscType.UI, RscPathType.Resources, "ui_pawn_hud", this.OnHudCompleted);
    }
    public void ClearHud()
    {
        // Dropping uiPawnHud lets CreateHud load a fresh HUD and stops UpdateUI from writing to
        // it.
        GameObject.Destroy(goHud);
        uiPawnHud = null;
    }
    void OnHudCompleted(Storage.Result result)
    {
        goHud = Storage.Create(result.data.pathFilename);
        // A pawn destroyed or never spawned before the HUD loads takes the HUD with it.
        if (gameObject == null)
        {
            GameObject.Destroy(goHud);
            return;
        }

        Util.AttachTo(TSingleton<UIManager>.Instance.goRoot, goHud);

        uiPawnHud = goHud.GetComponent<UIPawnHud>();
        uiPawnHud.followTarget = gameObject;

        // The vertical offset is taken from the scale at attach time and is not updated by later
        // growth.
        uiPawnHud.offsetY = scale.y;

        uiPawnHud.SetText(tblChar.Index.ToString());
    }
    void UpdateUI()
    {
        if (uiPawnHud == null)
            return;

        // Fields are joined with colons: index 101 at scale 1.5 in Alert while hiding gives
        // "101:1.5:Alert:Hiding", followed by ":ShieldCount[0:2]" when the table shield count is
        // 2.
        var text = string.Format("{0}:{1}", tblChar.Index, scale.x);
        if (!IsIdle())
            text = string.Format("{0}:{1}", text, fsm.currentState.ToString());

        if (hiding)
            text = string.Format("{0}:{1}", text, "Hiding");

        if (parameterBox.addRunSpeed != 0)
            text = string.Format("{0}:SpeedUp {1}", text, parameterBox.addRunSpeed);

        if (tblChar.ShieldCount > 0)
            text = string.Format("{0}:ShieldCount[{1}:{2}]", text, shieldCount, tblChar.ShieldCount);

        uiPawnHud.SetText(text);        
    }

    #region Data
    /// <summary>
    /// Holds a skill requested before ready; pos and rot are stored, but replay uses only
    /// skillIndex.
    /// </summary>
    class ReservedSkill
    {
        public bool have;
        public Vector3 pos;
        public Quaternion rot;
        public int skillIndex;
    }
    /// <summary>
    /// Holds a buff requested before ready; RemoveBuff clears it if its type is removed first.
    /// </summary>
    class ReservedBuff
    {
        public bool have;
        public int buffIndex;
        public DateTime finishTime;
    }
    #endregion
}
