/*
 * Turns a 2D trigger zone into an area that reacts to pawns entering and leaving. On entry it can
 * apply a speed multiplier to user pawns, hide pawns in Hide zones, or, for the local pawn during
 * play, ask the server to join a map. On exit it removes the speed and hiding. The zone's
 * AudioSource plays only while the local pawn is inside, as tracked by activatedSound.
 */
using UnityEngine;

public class MapTrigger : MonoBehaviour
{
	public	TriggerType				triggerType;
	public	float					speedRate;				// 추가 이동속도 배율
	protected	AudioSource				environmentalSound;		// 지역에 들어갔다면 재생할 환경음
	/// <summary>
	/// Set true when a pawn whose mine flag is set enters and false when it leaves;
	/// PlayEnvironmentalSound checks it so the sound starts only while inside.
	/// </summary>
	public	bool					activatedSound { get; protected set; }		// 지역에 들어간 상태면 true
	
	public	int joinMapIndex;

	private void Awake()
	{
	}
	
	private void Start()
	{
		environmentalSound = GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// Each guard returns silently: when outside the zone, with no AudioSource, when already
	/// playing, or when sound is turned off globally.
	/// </summary>
	public void PlayEnvironmentalSound()
	{
		if(!activatedSound)
		{
			return;
		}
		
		if(environmentalSound == null)
		{
			return;
		}
		
		if(environmentalSound.isPlaying)
		{
			return;
		}
		
		if(!SoundManager.soundOn)
		{
			return;
		}
		
		environmentalSound.Play();
	}
	
	public void StopEnvironmentalSound()
	{
		if(environmentalSound == null)
		{
			return;
		}
		
		if(!environmentalSound.isPlaying)
		{
			return;
		}
		
		environmentalSound.Stop();
	}
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		// The PawnFsm is looked up on the collider's parent, so the collider is expected to sit on
		// a child of the pawn's object.
		PawnFsm pawnFsm = collider.transform.parent.GetComponent<PawnFsm>();
		
		if(pawnFsm == null)
		{
			return;
		}
		
		Pawn pawn = pawnFsm.owner;
		
		if(pawn == null)
		{
			return;
		}
		
		// A speedRate of 0 leaves the pawn's current added speed untouched.
		if(pawn.IsUser() && speedRate != 0.0f)
		{
			pawn.SetAddSpeed(speedRate);
		}
		
		switch(triggerType)
		{
		case TriggerType.Hide:
			if(pawn.CanHide())
			{
				pawn.SetHiding(true);
			}
			break;
			
		case TriggerType.JoinMap:
			if(pawn.mine && (SceneGameState)SceneManager.Instance.current.currentState == SceneGameState.Play)
			{
				NetworkManager.Instance.Send_JoinMap(joinMapIndex);
			}
			break;
			
		// Nest zones join the map numbered by the account's league instead of joinMapIndex.
		case TriggerType.Nest:
			if(pawn.mine && (SceneGameState)SceneManager.Instance.current.currentState == SceneGameState.Play)
			{
				NetworkManager.Instance.Send_JoinMap(AccountInfo.pawnInfo.league);
			}
			break;
		}
			
		if(pawn.mine)
		{
			// 환경음을 실행 해준다
			activatedSound = true;
			PlayEnvironmentalSound();
		}
	}

	
	void OnTriggerExit2D(Collider2D collider)
	{
		PawnFsm pawnFsm = collider.transform.parent.GetComponent<PawnFsm>();
		
		if(pawnFsm == null)
		{
			return;
		}
		
		Pawn pawn = pawnFsm.owner;
		
		if(pawn == null)
		{
			return;
		}
		
		// On exit, added speed is reset to 0 only for user pawns whose added run speed is nonzero.
		if(pawn.IsUser() && pawn.parameterBox.addRunSpeed != 0.0f)
		{
			pawn.SetAddSpeed(0.0f);
		}
		
		// Hiding is cleared on any exit from a Hide zone, even for a pawn that could not hide on
		// entry.
		if(triggerType == TriggerType.Hide)
		{
			pawn.SetHiding(false);
		}
		
		if(pawn.mine)
		{
			// 환경음 정지
			activatedSound = false;
			StopEnvironmentalSound();
		}
	}
	
}
